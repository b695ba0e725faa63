/*
 * Fills the store's price labels from InAppPurchaseController's product list and wires each buy
 * button to purchase the product at the button's own index. A static instance field points at the
 * first controller that woke.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;

public class StoreController : MonoBehaviour
{
    public static StoreController instance;

    public InAppPurchaseController inAppPurchaseController;

    public Button[] buyButtons;
    public Text[] itemPrizes;
    public bool isInitialized;


    /// <summary>
    /// A duplicate removes only this component, not its GameObject. Every instance looks up the
    /// purchase controller on the object named "InAppOperations".
    /// </summary>
    private void Awake() {
        if (instance == null) {
            instance = this;
        } else {
            Destroy(this);
        }

        inAppPurchaseController = GameObject.Find("InAppOperations").GetComponent<InAppPurchaseController>();
    }

    private void Start()
    { 
        // Fills prices here only if the store is already initialized; otherwise Start does
        // nothing.
        if(InAppPurchaseController.storeInitialized && !isInitialized) {
            SetItemPrizes();
        }
    }

    /// <summary>
    /// Label i is paired with productList[i] and reads "price currencyCode". If the instance is not
    /// initialized, the labels are left unchanged but isInitialized still becomes true. An
    /// exception, such as from a product list shorter than itemPrizes, is logged and leaves
    /// isInitialized false. Button events are wired in either case.
    /// </summary>
    public void SetItemPrizes()
    {
        if (isInitialized) {
            return;
        }

        Debug.Log("SetItemPrizes");

        try
        {
            List<Product> productList = inAppPurchaseController.productList;
            if (InAppPurchaseController.instance.isInitialized)
            {
                Debug.Log("PAKET SAYISI: " + InAppPurchaseController.instance.productList.Count);
                for (int i = 0; i < itemPrizes.Length; i++)
                {
                    itemPrizes[i].text = productList[i].metadata.localizedPrice + " " + productList[i].metadata.isoCurrencyCode;
                }
                Debug.Log("SUCCESS");
            }
            else
            {
                Debug.Log("YÜKLENEMEDİ");
            }

            isInitialized = true;
        }
        catch (Exception)
        {
            Debug.Log("PAKET YÜKLEME HATASI");
        }  

        SetButtonEvents();
    }

    public void SetButtonEvents()
    {
        for (int i = 0; i < buyButtons.Length; i++)
        {
            AddClickEvent(buyButtons[i], i);
        }
    }

    /// <summary>
    /// Passing index as a parameter gives each listener its own copy, so button i buys product i
    /// rather than the loop's final value.
    /// </summary>
    public void AddClickEvent(Button b, int index)
    {
        b.onClick.AddListener(() => BuyClickEvent(b, index));
    }

    private void BuyClickEvent(Button b, int index)
    {
        inAppPurchaseController.BuyInAppProduct(index);
        
        Debug.Log("Click " + b.name + " Index: " + index);
    }

}
