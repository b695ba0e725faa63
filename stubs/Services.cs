// Stand-ins for the outside services the game talks to, none of which can be had here:
// Unity Analytics and Fabric Answers (each event is written as a line), the Admost ad service
// and the store's billing through Unity Purchasing (not rebuilt: the store always answers unpaid).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        public static void LevelComplete(string levelName, IDictionary<string, object> eventData) => Debug.Log("AnalyticsEvent LevelComplete " + levelName);
        public static void ScreenVisit(string screenName, IDictionary<string, object> eventData) => Debug.Log("AnalyticsEvent ScreenVisit " + screenName);
    }
}

namespace Fabric.Answers
{
    public static class Answers
    {
        public static void LogCustom(string eventName) => Debug.Log("Answers " + eventName);
    }
}

namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public decimal localizedPrice;
        public string isoCurrencyCode;
    }

    public class Product
    {
        public ProductMetadata metadata = new ProductMetadata();
    }
}

/// <summary>Stand-in for the Admost ad network (not rebuilt): always ready; a shown video counts as watched.</summary>
public class AdmostController : MonoBehaviour
{
    public static AdmostController instance;
    public UnityEvent onRewarded = new UnityEvent();

    void Awake()
    {
        if (instance == null) instance = this;
    }

    public bool isReady(bool rewarded) => true;

    public void ShowInterstitial() => Debug.Log("Admost: interstitial shown");

    public void ShowRewardedVideo()
    {
        Debug.Log("Admost: rewarded video shown");
        onRewarded.Invoke();
    }
}

/// <summary>Stand-in for the store's billing (not rebuilt): it lists the catalogue the scene gives it and refuses every purchase.</summary>
public class InAppPurchaseController : MonoBehaviour
{
    public static InAppPurchaseController instance;
    public static bool storeInitialized;
    public bool isInitialized;
    public string[] productIds;
    public decimal[] prices;
    public string currencyCode;
    public List<Product> productList = new List<Product>();

    void Awake()
    {
        instance = this;
        productList.Clear();
        for (int i = 0; i < productIds.Length; i++)
            productList.Add(new Product { metadata = { localizedPrice = prices[i], isoCurrencyCode = currencyCode } });
        isInitialized = storeInitialized = true;
    }

    public void BuyInAppProduct(int index) => Debug.Log("Purchase of product " + index + " (" + productIds[index] + ") refused: not paid");
}
