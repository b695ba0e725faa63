/*
 * Moves the player along a road traced through a grid of cells and hands control to
 * PatternController when it arrives. MoveStartPosition places the player on the first touched cell
 * and arms isActive. StartMove then walks from that cell to neighbouring cells by the codes each
 * CellObject returns, collecting them in roadParts. Reaching the last touched cell calls
 * StartMovement, which either animates the player along roadParts or shakes the touched cells the
 * walk missed. Arrival starts a coroutine that waits for CheckFinishHole before calling
 * MoveToNextMap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MovementController : MonoBehaviour
{
    /// <summary>
    /// Set when MoveStartPosition's shrink completes and cleared when a run starts, so StartMove
    /// does nothing before the player is placed or while a run is under way.
    /// </summary>
    public bool isActive;
    public CharacterAnimator characterAnimator;
    public float movementSpeed;
    public Transform player,partEffects;
    public PatternController patternController;
    public PatternScript patternScript;
    public CellObject currentCellObject;
    public List<GameObject> roadParts;
    private Vector2 playerScale;
    private List<GameObject> extraParts;
    /// <summary>
    /// Handshake flags: MoveToNextMapWithDelay sets the first on arrival, CheckFinishHole sets the
    /// second, and both are cleared after MoveToNextMap.
    /// </summary>
    private bool onFinishPosition,finishFlag;

    void Start()
    {
        characterAnimator = player.Find("Bunny").GetComponent<CharacterAnimator>(); 
        playerScale = player.localScale;
        roadParts = new List<GameObject>();
        extraParts = new List<GameObject>();
        patternScript = GetComponent<PatternScript>();
        patternController = GetComponent<PatternController>();
    }

    /// <summary>
    /// Shrinks the player in 0.1 s, then moves it to the first touched cell and sets isActive when
    /// the shrink completes. The grow tween's 0.15 s delay keeps it from starting before that move.
    /// </summary>
    public void MoveStartPosition()
    {
        characterAnimator.ChangePlayerState(true);
        DOTween.Kill(player);
        player.DOScale(Vector2.zero, 0.1f).OnComplete(() =>
        {
            player.transform.position = patternScript.touchedCells[0].transform.position;
            isActive = true;
        }).OnStart(() => { player.Find("Bunny").GetComponent<CharacterAnimator>().StartAnimation(); });
        player.DOScale(playerScale, 0.2f).SetEase(Ease.OutBack).SetDelay(0.15f).OnStart(() => { player.Find("Effect").GetComponent<ParticleSystem>().Play(); });
    }


    /// <summary>
    /// Walks from the first touched cell for at most 40 steps. Code 1 steps to row - 1, 2 to column
    /// + 1, 3 to row + 1 and 4 to column - 1. The reached cell is queried with the code of the step
    /// back (1 with 3, 2 with 4), and its answer picks the next step. An empty answer, a step off
    /// the grid or an unknown code stops the walk with no movement.
    /// </summary>
    public void StartMove()
    {
        Debug.Log("Start Move");
        if (!isActive)
        {
            return;
        }
        roadParts.Clear();
        currentCellObject = patternScript.touchedCells[0].GetComponent<CellObject>();
        string tempCheckParts = currentCellObject.CheckRoadPart("3");
        int stepCount = 0;
        roadParts.Add(currentCellObject.gameObject);
        while (tempCheckParts != string.Empty && (stepCount < 40))
        {
            stepCount++;
            // Reached only at the top of an iteration, so the last touched cell must itself return
            // a non-empty code. If the first touched cell is also the last, StartMovement runs on
            // the first pass with one road part.
            if (currentCellObject.gameObject == patternScript.touchedCells[patternScript.touchedCells.Count - 1].gameObject)
            {
                Debug.Log("Final");
                StartMovement();
                break;
            }
            Debug.Log("Move " + tempCheckParts);
            bool noPath = false;

            switch (tempCheckParts)
            {
                case "1":
                    currentCellObject = GetGridCell(currentCellObject.row - 1, currentCellObject.column);
                    if (currentCellObject)
                    {
                        tempCheckParts = currentCellObject.CheckRoadPart("3");                        
                    }
                    else
                    {
                        noPath = true;                        
                    }


                    break;

                case "2":
                    currentCellObject = GetGridCell(currentCellObject.row, currentCellObject.column + 1);
                    if (currentCellObject)
                    {
                        tempCheckParts = currentCellObject.CheckRoadPart("4");
                 
                    }
                    else
                    {
                        noPath = true;
                     
                    }

                    break;

                case "3":
                    currentCellObject = GetGridCell(currentCellObject.row + 1, currentCellObject.column);
                    if (currentCellObject)
                    {
                        tempCheckParts = currentCellObject.CheckRoadPart("1");
                    }
                    else
                    {
                        noPath = true;                        
                    }

                    break;

                case "4":

                    currentCellObject = GetGridCell(currentCellObject.row, currentCellObject.column - 1);
                    if (currentCellObject)
                    {
                        tempCheckParts = currentCellObject.CheckRoadPart("2");
                    }
                    else
                    {
                        noPath = true;
                    }


                    break;

                default:
                  
                    noPath = true;
                    Debug.Log("Error...");
                    break;
            }

            // The failing cell is not added to roadParts, and StartMovement is not called.
            if (noPath || tempCheckParts == string.Empty)
            {
                if (noPath)
                {
                    Debug.Log("Current cell is null");

                }
                else
                {
                    Debug.Log("Impasse");
                }
                Debug.Log("ERROR PAUSE");
                break;
            }

            roadParts.Add(currentCellObject.gameObject);
            currentCellObject.GetComponent<UnityEngine.UI.Image>().color = Color.blue;
        }

    }

    /// <summary>
    /// Returns null outside rowCount by columnCount, for example row -1 from the top row, which
    /// StartMove treats as no path.
    /// </summary>
    private CellObject GetGridCell(int row,int column)
    {

        if (row >= 0 && row < patternScript.rowCount && column >= 0 && column < patternScript.columnCount)
        {
            return patternScript.gridMatrix[row, column].GetComponent<CellObject>();
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Runs only when the walk covered as many cells as were touched. Otherwise each touched cell
    /// absent from roadParts is collected into extraParts and shaken, and nothing moves.
    /// </summary>
    public void StartMovement()
    {
        extraParts.Clear();
        
        if (roadParts.Count == patternScript.touchedCells.Count)
        {            
            patternController.SlideComboObject();            
            patternScript.allObjects.GetComponent<GridObject>().isActive = false;
            GameController.instance.SetPowerUpButtonsState(false);
            Vector3[] endPoints = new Vector3[roadParts.Count];
                for (int i = 0; i < endPoints.Length; i++)
                {
                    endPoints[i] = roadParts[i].transform.position;
                }
                player.transform.position = endPoints[0];
                isActive = false;
                endPoints[endPoints.Length - 1] += Vector3.up * 0.3f;
                // Waits one 0.15 s slot per road part plus one, matching the 0.15 * i stagger of
                // the recolouring below. With 5 parts the recolours start between 0 and 0.6 s, and
                // the player sets off at 0.9 s.
                var movementDuration = (roadParts.Count + 1) * 0.15f;
                // SetSpeedBased makes movementSpeed a speed rather than a duration. The last
                // waypoint was lifted 0.3 units above its cell.
                player.DOPath(endPoints, movementSpeed, PathType.Linear, PathMode.Full3D, 10)
                    .SetEase(Ease.Linear).SetDelay(movementDuration).SetSpeedBased().OnUpdate(() =>
                    {
                        CheckNearCoinObjects();
                    }).OnComplete(() =>
                    {
                        StartCoroutine(MoveToNextMapWithDelay());
                        characterAnimator.moving = false;
                    }).OnStart(() =>
                    {
                        characterAnimator.ChangePlayerState(false);
                        characterAnimator.moving = true;
                    });

                if (GetComponent<PatternController>().lastSubmittedLevel < 5)
                {
                    GetComponent<InputController>().TutorialIsDone();
                }
            
            // Greys the first child tagged Road in each road part; the break skips any further
            // Road children.
            for (int i = 0; i < roadParts.Count; i++)
            {
                var tempRoadPart = roadParts[i];
                for (int a = 0; a < tempRoadPart.transform.childCount; a++)
                {
                    if (tempRoadPart.transform.GetChild(a).CompareTag("Road"))
                    {
                        tempRoadPart.transform.GetChild(a).GetComponent<SpriteRenderer>().DOColor(new Color(0.7f, 0.7f, 0.7f), 0.3f).SetDelay(0.15f * i).OnStart(() =>
                        {
                            // Takes the first pooled effect and moves it to the end, so
                            // consecutive road parts use the children of partEffects in turn.
                            Transform tempEffect = partEffects.GetChild(0);
                            if (tempEffect.GetComponent<ParticleSystem>().isPlaying)
                            {
                                tempEffect.GetComponent<ParticleSystem>().Stop();
                            }
                            tempEffect.position = tempRoadPart.transform.position;
                            tempEffect.GetComponent<ParticleSystem>().Play();
                            tempEffect.SetSiblingIndex(partEffects.childCount - 1);
                        });
                        break;
                    }
                }
            }
          
        }
        else
        {
            for (int i = 0; i < patternScript.touchedCells.Count; i++)
            {
                if (!roadParts.Contains(patternScript.touchedCells[i]))
                {
                    extraParts.Add(patternScript.touchedCells[i]);
                }
            }
            ShakeExtraParts();
            Debug.Log("Extra parts error");

        }
    }

    /// <summary>
    /// Collects at most one coin per call: the first active coin within 0.1 units of the player.
    /// </summary>
    public void CheckNearCoinObjects()
    {

        foreach (var activeCoin in GameController.instance.activeCoinObjects)
        {
            if (Vector2.Distance(activeCoin.transform.position, player.transform.position) < 0.1f)
            {
                GameController.instance.CollectCoin(activeCoin);
                break;
            }
        }      
    }

    /// <summary>
    /// Acts only after the player has arrived, and only once per arrival. Setting finishFlag
    /// releases MoveToNextMapWithDelay.
    /// </summary>
    public void CheckFinishHole()
    {
       
        if (!onFinishPosition || finishFlag)
        { 
            return;
        }

        finishFlag = true;
        player.Find("Effect").GetComponent<ParticleSystem>().Play();
        DOTween.Kill(patternScript.exitObject);
        patternScript.exitObject.DOScale(Vector3.zero, 0.2f).SetEase(Ease.Linear);

    }

    IEnumerator MoveToNextMapWithDelay()
    {
        onFinishPosition = true;
        yield return new WaitUntil(() => finishFlag);
        MoveToNextMap();
        onFinishPosition = false;
        finishFlag = false;
    }

    /// <summary>
    /// Resets rotation, then tilts each part 10 degrees about z and back twice, using 4 yoyo loops
    /// of 0.1 s.
    /// </summary>
    void ShakeExtraParts()
    {
        for (int i = 0; i < extraParts.Count; i++)
        {
            DOTween.Kill(extraParts[i].transform);
            extraParts[i].transform.eulerAngles = Vector3.zero;
            extraParts[i].transform.DORotate(Vector3.forward * 10f, 0.1f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.Linear);
    
        }
    }

    public void MoveToNextMap()
    {
        GetComponent<PatternController>().LevelFinish();
        player.DOScale(Vector2.zero, 0.2f);
    }

    void Update()
    {
        // Keyboard shortcut for StartMove, under the same isActive guard.
        if (Input.GetKeyDown(KeyCode.M))
        {
            StartMove();
        }
    }
}
