/*
 * Shows a rating panel with a star selector and acts on the chosen star count. RateUsEvent opens
 * the panel at most once per run, because hiding the panel or rating sets a static flag, and not
 * at all once a rating is stored in preferences.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Fabric.Answers;

public class RateUsController : MonoBehaviour
{

    public Transform rateUsPanel, stars;
    public Image mask;

    public int rateIndex;
    public static bool rateUsFlag;

    void Awake()
    {
        
    }

    void Start()
    {
        SetRateUsPanel(5);
    }

    public void RateUsEvent()
    {
        if (!rateUsFlag && PlayerPrefs.GetInt(Constants.rateUs) == 0)
        {
            SetRateUsPanelState(true);
        }
    }

    /// <summary>
    /// Fills the first starIndex stars: with 5 stars and starIndex 3, children 0 to 2 show their
    /// fill and children 3 and 4 hide it.
    /// </summary>
    public void SetRateUsPanel(int starIndex)
    {
        rateIndex = starIndex;
        for (int i = 0; i < stars.childCount; i++)
        {
            if (i <= rateIndex - 1)
            {
                stars.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                stars.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
        }
    }


    public void SetRateUsPanelState(bool isActive)
    {
        if (isActive)
        {
            rateUsPanel.gameObject.SetActive(true);
            mask.DOKill();
            mask.DOFade(0.7f, 0.3f);
            mask.raycastTarget = true;
            // Grows the width to match the panel's current height scale.
            rateUsPanel.DOScaleX(rateUsPanel.localScale.y, 0.15f);
        }
        else
        {
            mask.DOKill();
            mask.DOFade(0f, 0.2f);
            mask.raycastTarget = false;
            rateUsFlag = true;
            // Only the width shrinks to 0; the panel object stays active.
            rateUsPanel.DOScaleX(0, 0.15f);
        }
    }

    public void Rate()
    {
        rateUsFlag = true;
        // Only 4 or 5 stars log an event and open the store page; every rating stores the
        // preference and grants 100 gems.
        if (rateIndex > 3)
        {
            Answers.LogCustom("Rate us clicked." + rateIndex);
            string url = "market://details?id=com.torvidex.roadhero";
            Application.OpenURL(url);
        }

        PlayerPrefs.SetInt(Constants.rateUs, 1);
        SetRateUsPanelState(false);

        if (GameObject.FindWithTag("MainCamera").GetComponent<GameController>())
        {
            GameObject.FindWithTag("MainCamera").GetComponent<GameController>().AddGem(100, 0);
        }

    }
}
