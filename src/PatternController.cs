/*
 * Loads levels by index from GridDataCollection, lays each one out on a pooled grid and moves play
 * on to the next level. StartGame takes the pooled grid whose cell count equals rows times
 * columns, puts it under map and initialises PatternScript. LevelFinish advances the saved level,
 * or draws a random index in random mode, and may show a rate prompt or an interstitial ad. It
 * then builds the next level under nextMap just above the current one. LoadNewLevel slides both
 * down, fades the old pieces back into their pools and swaps map with nextMap.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class PatternController : MonoBehaviour
{
    private PatternScript patternScript;
    [Header("Ui Objects")]
    public Text levelIndexText,levelTextTitle;
    public Transform comboObject;
    [Header("Storage Grids")]
    public Transform map;
    /// <summary>
    /// Each grid is kept as child 0 of its map by SetSiblingIndex(0). ResetRoadParts, LoadNewLevel
    /// and ResetBackGroundObjects rely on that index and treat later children as background.
    /// </summary>
    public Transform nextMap, gridPool, selectedGrid, secondGrid;
    private int mapIndex;
    public int lastSubmittedLevel;

    [Header("Level Values")]
    public GridData currentGridData;
    public static bool gamePlay;
    /// <summary>
    /// A nonzero value switches to random levels: the index replaces the saved level and is redrawn
    /// on each finish without being saved.
    /// </summary>
    public static int randomLevelIndex;
    [Header("Ad System")]
    public float adTimer;
    public bool showInterstitialAd;

    void Start()
    {
        SetAdTimer();
    }

    /// <summary>
    /// Also reloads lastSubmittedLevel from PlayerPrefs, replacing whatever the field held. Levels
    /// up to 80 get 120 s between timer-driven ads, later levels 90 s.
    /// </summary>
    void SetAdTimer()
    {
        showInterstitialAd = false;
        lastSubmittedLevel = PlayerPrefs.GetInt(Constants.lastSubmittedLevel);

        if (lastSubmittedLevel <= 80)
        {
            adTimer = 120;//saniye
        }
        else
        {
            adTimer = 90;//saniye
        }
    }

    /// <summary>
    /// Counts adTimer down and raises showInterstitialAd once it reaches zero. The flag stays set
    /// until SetAdTimer clears it.
    /// </summary>
    private void FixedUpdate()
    {
        if (adTimer > 0)
        {
            adTimer -= Time.deltaTime;
        }
        else
        {
            if (!showInterstitialAd)
            {
                showInterstitialAd = true;
            }
        }
    }

    /// <summary>
    /// Shows an ad only when one is ready and the level qualifies. Level 20 always qualifies; 21 to
    /// 79 qualify on multiples of 10, 80 to 159 on multiples of 7, and 160 and above on multiples
    /// of 5. From 21 on, an expired timer also qualifies, while levels below 20 never do. For
    /// example, level 84 qualifies as 12 × 7, but 85 only once the timer has run out.
    /// </summary>
    public void CheckInterstitialAd()
    {
        bool isReady = AdmostController.instance.isReady(false);
        bool showAds = false;

        if (isReady)
        {
            if (lastSubmittedLevel == 20)
            {
                showAds = true;
            }
            else if (lastSubmittedLevel > 20 && lastSubmittedLevel < 80 && (lastSubmittedLevel % 10 == 0 || showInterstitialAd == true))
            {
                showAds = true;
            }

            else if (lastSubmittedLevel >= 80 && lastSubmittedLevel < 160 && (lastSubmittedLevel % 7 == 0 || showInterstitialAd == true))
            {
                showAds = true;
            }
            else if (lastSubmittedLevel >= 160 && (lastSubmittedLevel % 5 == 0 || showInterstitialAd == true))
            {
                showAds = true;
            }

            if (showAds)
            {
                AdmostController.instance.ShowInterstitial();
                SetAdTimer();
            }
        }
        
    }


    public void StartGame()
    {
        gamePlay = true;

        Debug.Log("Last Submitted Level: " + PlayerPrefs.GetInt(Constants.lastSubmittedLevel));

        lastSubmittedLevel = PlayerPrefs.GetInt(Constants.lastSubmittedLevel);

        if (randomLevelIndex != 0)
        {           
            lastSubmittedLevel = randomLevelIndex;
        }


        // The last list entry counts as the end: with 300 entries, a saved level of 299 or more
        // opens the finish panel instead of loading a grid.
        if (randomLevelIndex == 0 && lastSubmittedLevel >= GridDataCollection.instance.gridDataList.Count - 1)
        {            
            GetComponent<UIController>().SetGameFinishPanelState(true);
            return;
        }

        patternScript = GetComponent<PatternScript>();
        GetGridData();
        selectedGrid = SelectGridFromGridPool(currentGridData.rowCount * currentGridData.columnCount);
        selectedGrid.SetParent(map);
        selectedGrid.SetSiblingIndex(0);
        selectedGrid.localPosition = Vector2.zero;
        selectedGrid.gameObject.SetActive(true);

        patternScript.Init(map, lastSubmittedLevel);    

    }

    /// <summary>
    /// In random mode the number is only faded out. Otherwise it fades out in 0.1 s, is replaced,
    /// and fades back in over 1.5 s after a 0.2 s delay.
    /// </summary>
    public void RefreshLevelText()
    {
        if (randomLevelIndex == 0)
        {
            levelIndexText.DOKill();
            levelIndexText.DOFade(0, 0.1f);
            levelTextTitle.DOKill();
            levelTextTitle.DOFade(0, 0.1f);
            levelIndexText.text = lastSubmittedLevel.ToString();

            levelIndexText.DOFade(1, 1.5f).SetDelay(0.2f);
            levelTextTitle.DOFade(1, 1.5f).SetDelay(0.2f);
        }
        else
        {
            levelIndexText.DOKill();
            levelIndexText.DOFade(0, 0.1f);
            levelTextTitle.DOKill();
            levelTextTitle.DOFade(0, 0.1f);
        }
    }

    public void SlideComboObject()
    {
        comboObject.GetComponent<ComboSlide>().Slide();
    }

    public void GetGridData()
    {
        currentGridData = GridDataCollection.instance.gridDataList[lastSubmittedLevel];

        RefreshLevelText();
    }


    /// <summary>
    /// Returns the first pool child with exactly cellCount children, or null if none has that many.
    /// The default of 16 applies only when no argument is passed.
    /// </summary>
    private Transform SelectGridFromGridPool(int cellCount = 16)
    {
        Transform selectedTransform = null;
        for (int i = 0; i < gridPool.childCount; i++)
        {
            if (gridPool.GetChild(i).childCount == cellCount)
            {
                selectedTransform = gridPool.GetChild(i);
                break;
            }
        }
        return selectedTransform;
    }

    public void LevelFinish()
    {
        if (randomLevelIndex != 0)
        {
            // Next(200, 310) returns a value from 200 to 309, and the random index is never saved.
            System.Random rnd = new System.Random();
            randomLevelIndex = rnd.Next(200, 310);            
            lastSubmittedLevel = randomLevelIndex;
        }
        else
        {
            AnalyticsEvent.LevelComplete("Level: " + lastSubmittedLevel, null);
            AnalyticsEvent.ScreenVisit("Level Finished: " + lastSubmittedLevel, null);
            lastSubmittedLevel++;
            PlayerPrefs.SetInt(Constants.lastSubmittedLevel, lastSubmittedLevel);
            
            if (lastSubmittedLevel > PlayerPrefs.GetInt(Constants.lastSavedRecord))
            {
                PlayerPrefs.SetInt(Constants.lastSavedRecord, lastSubmittedLevel);
                if (lastSubmittedLevel >= GridDataCollection.instance.gridDataList.Count - 1)
                {
                    Fabric.Answers.Answers.LogCustom("Oyun tamamlandı. (" + lastSubmittedLevel + ")");
                }
            }    
            
        }

      
        
        //game finish condition check
        if (randomLevelIndex == 0 && lastSubmittedLevel >= GridDataCollection.instance.gridDataList.Count - 1)
        {
           
            GetComponent<UIController>().SetGameFinishPanelState(true);
            return;
        }

        // Shows the rate prompt at 15, then every 30 levels below 100 (45, 75), then on multiples
        // of 50 above 100 (150, 200). Level 100 itself matches no rule. A prompt replaces the ad
        // check for that level.
        if (lastSubmittedLevel > 0)
        {
            bool rateUsControl = false;
            if(lastSubmittedLevel == 15)
            {
                rateUsControl = true;
            }else if(lastSubmittedLevel > 15 && lastSubmittedLevel < 100 && (lastSubmittedLevel - 15) % 30 == 0)
            {
                rateUsControl = true;
            }else if(lastSubmittedLevel > 100 && lastSubmittedLevel % 50 == 0)
            {
                rateUsControl = true;
            }
        
            if (rateUsControl)
            {
                GameObject.Find("RateUsPanel").GetComponent<RateUsController>().RateUsEvent();
            }
            else
            {
                CheckInterstitialAd();
            }
        }
      
        GetGridData();
        patternScript = GetComponent<PatternScript>();
        
        
        secondGrid = SelectGridFromGridPool(currentGridData.rowCount * currentGridData.columnCount);
        
        // Places the next grid above the current one. downPosition is the current grid's first
        // cell y minus the next grid's last cell y, and upPosition is the last positive y drop
        // between consecutive current cells. For example, a first cell at y 2, a next-grid last
        // cell at y -2 and a drop of 1 put nextMap at y 5, which lifts that last cell to y 3.
        float downPosition = selectedGrid.GetChild(0).position.y - secondGrid.GetChild(secondGrid.childCount - 1).position.y;
        float upPosition= 0;
        for(int i=0;i<selectedGrid.childCount-1;i++)
        {
            if (selectedGrid.GetChild(i).position.y > selectedGrid.GetChild(i + 1).position.y)
            { 
                upPosition = selectedGrid.GetChild(i).position.y - selectedGrid.GetChild(i + 1).position.y;
            }
        }
        secondGrid.SetParent(nextMap);
        nextMap.position = Vector2.up * (downPosition + upPosition);
        secondGrid.SetSiblingIndex(0);
        secondGrid.localPosition = Vector2.zero;
        secondGrid.gameObject.SetActive(true);
        patternScript.Init(nextMap, lastSubmittedLevel);
        StartCoroutine(LoadNewLevel(0.2f));
    }
    /// <summary>
    /// Slides both maps down by nextMap's y over 1 s, so the new grid ends at y 0, while the old
    /// pieces fade for 1.2 s. The 1.5 s wait outlasts both before the old grid returns to the pool
    /// and Swap exchanges roles.
    /// </summary>
    private IEnumerator LoadNewLevel(float delay = 0.2f)
    {
        yield return new WaitForSeconds(delay);
        var slidePositionY = nextMap.position.y;
        map.DOMoveY(-slidePositionY, 1f, false).SetEase(Ease.Linear).SetRelative();
        nextMap.DOMoveY(-slidePositionY, 1f, false).SetEase(Ease.Linear).SetRelative()
            .OnComplete(() =>
            {
                Transform tempGridTransform = nextMap.GetChild(0);
                for (int i = 0; i < tempGridTransform.childCount; i++)
                {
                    tempGridTransform.GetChild(i).GetComponent<CellObject>().RefreshTargetPosition();
                }
            });

        ResetMap(map);        
        yield return new WaitForSeconds(1.5f);
        Transform currentGridObject = map.GetChild(0);
        currentGridObject.GetComponent<GridObject>().isActive = false;
        currentGridObject.SetParent(gridPool);
        currentGridObject.localPosition = Vector2.zero;
        Swap();
    }
    private void ResetMap(Transform mapObject)
    {
        ResetRoadParts(mapObject);
        ResetBackGroundObjects(mapObject);
    }

    /// <summary>
    /// Each Road child fades out, then returns to RoadPool with its rotation and colour reset so
    /// the pooled piece starts clean.
    /// </summary>
    private void ClearInnerArrows(Transform innerCellObject)
    {
        for (int i = 0; i < innerCellObject.childCount; i++)
        {
            if (innerCellObject.GetChild(i).CompareTag("Road"))
            {
                Transform innerArrow = innerCellObject.GetChild(i);
                innerArrow.GetComponent<SpriteRenderer>().DOFade(0, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    RoadPool.instance.AddRoadPartToPool(innerArrow.gameObject);
                    innerArrow.eulerAngles = Vector3.zero;
                    innerArrow.GetComponent<SpriteRenderer>().color = Color.white;
                });
            }
        }
    }

    /// <summary>
    /// For every cell, clears the arrows and fades the Ground. Any Ground children are returned
    /// through the static or dynamic path chosen by isStaticPart, and then the CellObject is reset.
    /// </summary>
    private void ResetRoadParts(Transform mapObject)
    {
        var map = mapObject.GetChild(0);
        for (int i = 0; i < map.childCount; i++)
        {
            ClearInnerArrows(map.GetChild(i));
            var groundObject = map.GetChild(i).Find("Ground");
            groundObject.GetComponent<SpriteRenderer>().DOFade(0, 1.2f);
            if (groundObject.childCount > 0)
            {
                if (map.GetChild(i).GetComponent<CellObject>().isStaticPart)
                {
                    ResetStaticParts(groundObject);
                }
                else
                {
                    ResetDynamicParts(groundObject);
                }
            }
          
            map.GetChild(i).GetComponent<CellObject>().Reset();
        }
    }

    private void ResetDynamicParts(Transform groundObject)
    {
        for (int i = 0; i < groundObject.childCount; i++)
        {
            Transform tempDynamicObject = groundObject.GetChild(i);
            tempDynamicObject.GetComponent<SpriteRenderer>().DOFade(0, 1.2f).SetEase(Ease.Linear).OnComplete(() =>
            {
                DynamicPartPool.instance.AddDynamicPartToPool(tempDynamicObject.gameObject);
                tempDynamicObject.GetComponent<SpriteRenderer>().color = Color.white;
            });
        }
    }

    private void ResetStaticParts(Transform groundObject)
    {
        for (int i = 0; i < groundObject.childCount; i++)
        {
            Transform tempStaticObject = groundObject.GetChild(i);
            tempStaticObject.GetComponent<SpriteRenderer>().DOFade(0, 1.2f).SetEase(Ease.Linear).OnStart(() =>
            {
                StaticPartPool.instance.RefreshInnerObjects(tempStaticObject.gameObject);
            })
                .OnComplete(() => 
            {
                StaticPartPool.instance.AddStaticPartToPool(tempStaticObject.gameObject);
                tempStaticObject.GetComponent<SpriteRenderer>().color = Color.white;
            });
        }
    }

    private void ResetBackGroundObjects(Transform mapObject)
    {
        var number = mapObject.childCount;
        for (int i = 0; i < number; i++)
        {
            // Index 0 is the grid itself, so only the children after it are returned to
            // GroundPool.
            if (i > 0)
            {
                Transform tempBackgroundObject = mapObject.GetChild(i);
                tempBackgroundObject.GetComponent<SpriteRenderer>().DOFade(0, 1.2f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    GroundPool.instance.AddGroundPartToPool(tempBackgroundObject.gameObject);
                    tempBackgroundObject.GetComponent<SpriteRenderer>().color = Color.white;
                });
            }
        }
    }

    /// <summary>
    /// After the swap, map holds the live grid and nextMap is moved back to the origin for the next
    /// level. secondGrid now refers to the grid just returned to the pool.
    /// </summary>
    public void Swap()
    {
        var temp = map;
        map = nextMap;
        nextMap = temp;

        var temporary = selectedGrid;
        selectedGrid = secondGrid;
        secondGrid = temporary;

        nextMap.transform.position = Vector3.zero;
        secondGrid.GetComponent<GridObject>().RefreshInnerCells();
    }
}
