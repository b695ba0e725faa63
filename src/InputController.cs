/*
 * Handles pointer input on a grid of cells. A press on the first touched cell starts movement
 * through MovementController. A press on a movable cell in an active grid picks that cell up, and
 * dragging moves it by the mouse delta. On release the held cell is swapped with the valid cell
 * under it, or it tweens back to its slot. Replace swaps two cells' order, row, column, target
 * position, ground colour and gridMatrix slots, and holds isActive false until the swap tweens
 * finish. Copy and AutoSolve use the same mismatch scan as the tutorial hints to place cells
 * automatically.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InputController : MonoBehaviour
{
    /// <summary>
    /// When true, Update ignores all pointer input.
    /// </summary>
    public bool uiIsActive;
    /// <summary>
    /// Cleared while a swap or return tween runs and set again when it finishes; Update, Copy,
    /// AutoSolve and Replace all check it first.
    /// </summary>
    public bool isActive = false;
    /// <summary>
    /// While true, Update ignores the player, and Copy runs only when called with withAutoSolve;
    /// Copy clears it once no mismatch remains.
    /// </summary>
    private bool autoSolveIsActive = false;

    public MovementController movementController;
    public PatternScript patternScript;
    Vector3 mousePos;

    /// <summary>
    /// Cell currently held by the pointer, or null when nothing is held.
    /// </summary>
    public Transform currentObject;

    /// <summary>
    /// Captured at pickup so a failed drop can restore the held cell's place in the hierarchy.
    /// </summary>
    public int currentObjectSiblingIndex;
    public Vector3 currentObjectTargetPosition;

    public GameObject selectionImage;
    public GameObject dropStateImage;

    /// <summary>
    /// World-space mouse position from the previous frame, so dragging adds deltas and keeps the
    /// grab offset instead of snapping the cell centre to the cursor.
    /// </summary>
    Vector3 mouseLatePosition;
    Vector3 mouseDeltaPosition;
    
    private void Start()
    {
        movementController = this.GetComponent<MovementController>();

        isActive = true;
    }

    /// <summary>
    /// Start and end points of the guide-hand drag animation, filled by CheckTutorial.
    /// </summary>
    Vector3 pos1;
    Vector3 pos2;

    public Transform tutorialObject;

    int copyIndex;
    /// <summary>
    /// Returns early once the first-tutorial flag is 1. Otherwise it scans inner slots only,
    /// skipping the first and last (with finalCells.Length 5, i runs 1 to 3). A slot counts when
    /// its allObjects cell is not a copy and its type differs from touchedCells[i]. For such a slot
    /// it finds a non-copy touched cell of that type. Later matches overwrite pos1 and pos2, so the
    /// last mismatch found is the one demonstrated. With a match it plays the drag hint; without
    /// one it points the hand at the start cell.
    /// </summary>
    public void CheckTutorial()
    {
        if (PlayerPrefs.GetInt(Constants.firstTutorial) == 1) {
            return;
        }

        pos1 = Vector3.zero;
        pos2 = Vector3.zero;

        bool isExist = false;

        for (int i = 1; i < patternScript.finalCells.Length - 1; i++)
        {
            string currentType = patternScript.touchedCells[i].transform.GetComponent<CellObject>().type;
            CellObject allObjectCellObject = patternScript.allObjects.GetChild(patternScript.finalCells[i]).gameObject.GetComponent<CellObject>();

            if (allObjectCellObject.isCopyObject || allObjectCellObject.type == currentType) {
                continue;
            }
            
            

            for (int j = 1; j < patternScript.touchedCells.Count - 1; j++)
            {
                if (patternScript.touchedCells[j].GetComponent<CellObject>().type == currentType && !patternScript.touchedCells[j].GetComponent<CellObject>().isCopyObject) {
                    pos1 = patternScript.touchedCells[j].transform.position;
                    int siblingIndex = allObjectCellObject.transform.GetSiblingIndex();
                    // The end point is the child one index past the target cell's sibling index
                    // under the target cell's grandparent.
                    pos2 = allObjectCellObject.transform.parent.parent.GetChild(siblingIndex + 1).position;


                    isExist = true;

                    break;
                }
            }
        }

        if (isExist)
        {
            DragAndDrop();
        }
        else
        {
            DragAndDropTutorialIsDone();
        }
    }

    /// <summary>
    /// Fades the hand in at pos1 and waits 0.5 s, then moves it to pos2 over 1 s. When the move
    /// completes, it fades the hand out and schedules CheckTutorial again after 1 s. This forms a
    /// loop that runs until TutorialIsDone cancels the pending invoke or the flag is set.
    /// </summary>
    private void DragAndDrop()
    {
        tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOFade(1, 0.2f);
        tutorialObject.transform.position = pos1;
        tutorialObject.GetComponent<GuideHandController>().Drag(true);

        tutorialObject.DOMove(pos2, 1f).SetDelay(0.5f).OnComplete(() => {
            tutorialObject.GetComponent<GuideHandController>().Drag(false);
            tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.3f);

            Invoke("CheckTutorial", 1);
        });
    }


    /// <summary>
    /// Shows a click hint on touchedCells[0], the cell whose press starts movement in Update. When
    /// invokeFlag is true, it also keeps the CheckTutorial loop going.
    /// </summary>
    private void DragAndDropTutorialIsDone(bool invokeFlag = true)
    {
        if(invokeFlag)
            Invoke("CheckTutorial", 1f);
        tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOKill();
        tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.3f);
        tutorialObject.DOKill();
        tutorialObject.position = patternScript.touchedCells[0].transform.position;
        tutorialObject.GetComponent<GuideHandController>().Click();
        // This kill cancels the fade-out started above, so the net result is the hand fading to
        // fully visible.
        tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOKill();
        tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOFade(1, 0.3f);
    }

    /// <summary>
    /// Runs the same mismatch scan as CheckTutorial but records no positions. If nothing is left to
    /// move, it shows the start-cell click hint without restarting the tutorial loop. Otherwise it
    /// just hides the hand.
    /// </summary>
    private void CheckDraggableObjects()
    {
        Debug.Log("CheckDraggableObjects");

        bool isExist = false;

        for (int i = 1; i < patternScript.finalCells.Length - 1; i++)
        {
            string currentType = patternScript.touchedCells[i].transform.GetComponent<CellObject>().type;
            CellObject allObjectCellObject = patternScript.allObjects.GetChild(patternScript.finalCells[i]).gameObject.GetComponent<CellObject>();

            if (allObjectCellObject.isCopyObject || allObjectCellObject.type == currentType) {
                continue;
            }
            
            for (int j = 1; j < patternScript.touchedCells.Count - 1; j++)
            {
                if (patternScript.touchedCells[j].GetComponent<CellObject>().type == currentType && !patternScript.touchedCells[j].GetComponent<CellObject>().isCopyObject) {
                    isExist = true;
                    break;
                }
            }
        }

        if (!isExist)
        {
            DragAndDropTutorialIsDone(false);
        }
        else
        {
            tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOKill();
            tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.3f);
            tutorialObject.DOKill();
        }
    }


    /// <summary>
    /// Cancels both pending hint invokes and hides the hand. Setting the flag to 1 makes every
    /// later CheckTutorial call return immediately.
    /// </summary>
    public void TutorialIsDone()
    {
        CancelInvoke("CheckTutorial");
        CancelInvoke("CheckDraggableObjects");

        tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOKill();
        tutorialObject.GetChild(0).GetComponent<SpriteRenderer>().DOFade(0, 0.3f);
        tutorialObject.DOKill();

        if (PlayerPrefs.GetInt(Constants.firstTutorial) == 0)
        {
            PlayerPrefs.SetInt(Constants.firstTutorial, 1);
        }
    }

    private void Update()
    {
        if (!isActive || autoSolveIsActive || uiIsActive)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            mousePos = Input.mousePosition;
            // A zero-direction raycast acts as a point test at the cursor's world position.
            RaycastHit2D raycast = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(mousePos), Vector2.zero);

            //MOTOR BASLAMASI
            if (raycast.collider != null && raycast.collider.transform.gameObject.GetComponent<CellObject>() && raycast.collider.transform.gameObject == patternScript.touchedCells[0])
            {
                // Pressing the start cell triggers movement instead of picking the cell up.
                movementController.StartMove();
            }
            else if (raycast.collider != null && raycast.collider.transform.gameObject.GetComponent<CellObject>() && !raycast.collider.transform.gameObject.GetComponent<CellObject>().isStaticPart && raycast.collider.transform.parent.GetComponent<GridObject>().isActive)
            {
                DOTween.Kill(currentObject);
                currentObject = raycast.transform;
                // The held cell's collider is turned off so that the raycasts at its position
                // during the drag hit the cell underneath rather than the held cell.
                currentObject.GetComponent<BoxCollider2D>().enabled = false;
                currentObjectSiblingIndex = currentObject.GetComponent<CellObject>().siblingIndex;
                currentObjectTargetPosition = currentObject.GetComponent<CellObject>().targetPosition;

                // Draws the held cell above the others; every completion callback resets it to 1.
                currentObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 10;

                selectionImage.transform.position = currentObject.position;
                selectionImage.gameObject.SetActive(true);


                // The z value of 10 is the depth passed to ScreenToWorldPoint; the result is the
                // baseline for the first drag delta.
                mouseLatePosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 10));
            }
        }
        else if (currentObject && Input.GetMouseButton(0)) {
            
            mousePos = Input.mousePosition;
            mousePos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, 10));

            mouseDeltaPosition = mousePos - mouseLatePosition;
            currentObject.transform.position += mouseDeltaPosition;
            
            selectionImage.transform.position = currentObject.transform.position;

            // Finds the cell under the held cell's centre to preview where a drop would land.
            RaycastHit2D raycast = Physics2D.Raycast(currentObject.position, Vector2.zero);

            if (raycast.collider != null && currentObject && raycast.collider.transform.gameObject.GetComponent<CellObject>() && raycast.collider.transform.parent.GetComponent<GridObject>().isActive) {

                dropStateImage.transform.position = raycast.collider.transform.position;

                if (!dropStateImage.activeSelf) {
                    dropStateImage.gameObject.SetActive(true);
                }

                // Static cells are tinted red as a preview that a drop there is refused; any other
                // cell gets a white highlight.
                if (raycast.collider.transform.gameObject.GetComponent<CellObject>().isStaticPart) {
                    dropStateImage.GetComponent<SpriteRenderer>().color = new Color(1, 0, 0, 0.4f);
                }
                else {
                    dropStateImage.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.6f);
                }
            }
            else {
                if (dropStateImage.activeSelf)
                {
                    dropStateImage.gameObject.SetActive(false);
                }

            }
 
            


            mouseLatePosition = mousePos;

        }
        else if (currentObject && Input.GetMouseButtonUp(0))
        {
            mousePos = Input.mousePosition;
            RaycastHit2D raycast = Physics2D.Raycast(currentObject.position, Vector2.zero);
            mousePos = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, 10));
            // A drop is accepted only on a non-static cell in an active grid. With two arguments,
            // this call resolves to the public Replace with copy false.
            if (raycast.collider != null && currentObject && raycast.collider.transform.gameObject.GetComponent<CellObject>() && !raycast.collider.transform.gameObject.GetComponent<CellObject>().isStaticPart && raycast.collider.transform.parent.GetComponent<GridObject>().isActive)
            {
                Replace(currentObject.gameObject, raycast.collider.gameObject);
                currentObject = null;
            }
            else if (currentObject)
            {
                // Captured because currentObject is cleared before the return tween completes.
                Transform tempTransform = currentObject;

                // Blocks input until the cell is back in its slot, its collider is on again and
                // its sibling index is restored.
                isActive = false;
                currentObject.DOMove(currentObject.GetComponent<CellObject>().targetPosition, 0.2f).OnComplete(() =>
                {
                    tempTransform.GetComponent<BoxCollider2D>().enabled = true;
                    tempTransform.SetSiblingIndex(currentObjectSiblingIndex);
                    tempTransform.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
                    isActive = true;
                });

                currentObject = null;
            }

            selectionImage.gameObject.SetActive(false);

            if(dropStateImage.activeSelf) {
                dropStateImage.gameObject.SetActive(false);
            }
        }
        else
        {
            // With no press, hold or release in progress, both overlays stay hidden.
            selectionImage.gameObject.SetActive(false);
            if (dropStateImage.activeSelf)
            {
                dropStateImage.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Re-enables input by setting isActive.
    /// </summary>
    void InputActivationDelay()
    {
        isActive = true;
    }

    /// <summary>
    /// Swaps the held cell with targetCellObject. The target's new slot is
    /// currentObjectTargetPosition from pickup. Both cells are tweened, and gridMatrix, row and
    /// column are exchanged only when the target's tween completes. Ground colours are swapped at
    /// once.
    /// </summary>
    void Replace(GameObject targetCellObject)
    {
        int currentObjectRowIndex = currentObject.GetComponent<CellObject>().row;
        int currentObjectColumnIndex = currentObject.GetComponent<CellObject>().column;

        int targetCellObjectSiblingIndex = targetCellObject.transform.GetSiblingIndex();

        targetCellObject.GetComponent<BoxCollider2D>().enabled = false;

        currentObject.GetComponent<CellObject>().targetPosition = targetCellObject.GetComponent<CellObject>().targetPosition;
        targetCellObject.GetComponent<CellObject>().targetPosition = currentObjectTargetPosition;

        Transform tempCurrentObject = currentObject;

        currentObject.transform.DOMove(currentObject.GetComponent<CellObject>().targetPosition, 0.2f).OnComplete(() =>
        {
            tempCurrentObject.GetComponent<BoxCollider2D>().enabled = true;
            tempCurrentObject.SetSiblingIndex(targetCellObjectSiblingIndex);
            tempCurrentObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
        });

        Transform tempTargetObject = targetCellObject.transform;

        int targetObjectRowIndex = tempTargetObject.GetComponent<CellObject>().row;
        int targetObjectColumnIndex = tempTargetObject.GetComponent<CellObject>().column;

        tempTargetObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 10;
        targetCellObject.transform.DOMove(targetCellObject.GetComponent<CellObject>().targetPosition, 0.2f).OnComplete(() =>
        {
            tempTargetObject.GetComponent<BoxCollider2D>().enabled = true;
            tempTargetObject.SetSiblingIndex(currentObjectSiblingIndex);

            patternScript.gridMatrix[targetObjectRowIndex, targetObjectColumnIndex] = tempCurrentObject.gameObject;
            patternScript.gridMatrix[currentObjectRowIndex, currentObjectColumnIndex] = tempTargetObject.gameObject;

            tempCurrentObject.GetComponent<CellObject>().row = targetObjectRowIndex;
            tempCurrentObject.GetComponent<CellObject>().column = targetObjectColumnIndex;

            tempTargetObject.GetComponent<CellObject>().row = currentObjectRowIndex;
            tempTargetObject.GetComponent<CellObject>().column = currentObjectColumnIndex;



            tempTargetObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;
        });


        Color tempColor = tempTargetObject.Find("Ground").GetComponent<SpriteRenderer>().color;
        tempTargetObject.Find("Ground").GetComponent<SpriteRenderer>().color = tempCurrentObject.Find("Ground").GetComponent<SpriteRenderer>().color;
        tempCurrentObject.Find("Ground").GetComponent<SpriteRenderer>().color = tempColor;
    }

    /// <summary>
    /// Returns false while input is blocked, or while auto-solve runs unless called from it. For
    /// each mismatched inner slot it swaps a matching touched cell into place as a copy. After the
    /// first swap isActive is false, so later Replace calls in the same scan return at once, but
    /// the result is still true. When no mismatch remains, it ends auto-solve.
    /// </summary>
    public bool Copy(bool withAutoSolve = false)
    {
        if (!isActive || (autoSolveIsActive && !withAutoSolve)) {
            return false;
        }

        bool isExist = false;

        for (int i = 1; i < patternScript.finalCells.Length - 1; i++)
        {
            string currentType = patternScript.touchedCells[i].transform.GetComponent<CellObject>().type;
            CellObject allObjectCellObject = patternScript.allObjects.GetChild(patternScript.finalCells[i]).gameObject.GetComponent<CellObject>();

            if (allObjectCellObject.isCopyObject || allObjectCellObject.type == currentType) {
                continue;
            }
            
            for (int j = 1; j < patternScript.touchedCells.Count - 1; j++)
            {
                if (patternScript.touchedCells[j].GetComponent<CellObject>().type == currentType && !patternScript.touchedCells[j].GetComponent<CellObject>().isCopyObject) {
                    Replace(patternScript.touchedCells[j].gameObject, allObjectCellObject.gameObject, true);
                    isExist = true;
                    break;
                }
            }
        }

        if (!isExist)
        {
            if (autoSolveIsActive)
            {
                autoSolveIsActive = false;
            }
        }
        else
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the flag before the first Copy so that Update stops taking input. If that Copy finds
    /// nothing, Copy has already cleared the flag and AutoSolve returns false without starting the
    /// coroutine.
    /// </summary>
    public bool AutoSolve()
    {
        if (isActive && !autoSolveIsActive)
        {
            autoSolveIsActive = true;
            if(Copy(true)) {
                StartCoroutine(AutoSolveEvents());
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Waits until each swap's tweens have re-enabled input, then tries the next copy. The loop
    /// ends when Copy clears autoSolveIsActive.
    /// </summary>
    IEnumerator AutoSolveEvents()
    {
        while (autoSolveIsActive)
        {
            yield return new WaitUntil(() => isActive);

            Copy(true);
        }
    }

    /// <summary>
    /// Swaps two cells in the grid. It acts only while movementController.isActive is true and no
    /// swap tween is running. An automatic copy is skipped while the player is holding a cell.
    /// </summary>
    public void Replace(GameObject firstObject, GameObject secondObject, bool copy = false)
    {
        if(!movementController.isActive || !isActive) {
            Debug.Log("Hareket başlamış...");
            return;
        }

        if(copy && currentObject) {
            return;
        }

        CellObject firstCellObject = firstObject.GetComponent<CellObject>();
        int firstCellSiblingIndex = firstCellObject.siblingIndex;
        int firstCellRowIndex = firstCellObject.row;
        int firstCellColumnIndex = firstCellObject.column;
        Vector3 firstCellTargetPos = firstCellObject.targetPosition;

        CellObject secondCellObject = secondObject.GetComponent<CellObject>();
        int secondCellSiblingIndex = secondCellObject.siblingIndex;
        int secondCellRowIndex = secondCellObject.row;
        int secondCellColumnIndex = secondCellObject.column;
        Vector3 secondCellTargetPos = secondCellObject.targetPosition;


        // Order matters because SetSiblingIndex shifts the siblings in between. Example: with
        // first at 2 and second at 5, moving second to 2 pushes first to 3, and then moving first
        // to 5 leaves second at 2 and first at 5.
        if (firstCellSiblingIndex < secondCellSiblingIndex)
        {
            secondCellObject.transform.SetSiblingIndex(firstCellSiblingIndex);
            firstCellObject.transform.SetSiblingIndex(secondCellSiblingIndex);
        }
        else
        {
            firstCellObject.transform.SetSiblingIndex(secondCellSiblingIndex);
            secondCellObject.transform.SetSiblingIndex(firstCellSiblingIndex);
        }

        firstCellObject.siblingIndex = secondCellSiblingIndex;
        firstCellObject.row = secondCellRowIndex;
        firstCellObject.column = secondCellColumnIndex;
        firstCellObject.targetPosition = secondCellTargetPos;

        secondCellObject.siblingIndex = firstCellSiblingIndex;
        secondCellObject.row = firstCellRowIndex;
        secondCellObject.column = firstCellColumnIndex;
        secondCellObject.targetPosition = firstCellTargetPos;

        // Colliders stay off during the tween so that neither cell can be picked or hit by a
        // raycast mid-move.
        firstCellObject.GetComponent<BoxCollider2D>().enabled = false;
        secondCellObject.GetComponent<BoxCollider2D>().enabled = false;

        // Ground colours are exchanged so that each colour stays with its grid position rather
        // than moving with the cell.
        Color temp = firstCellObject.transform.Find("Ground").GetComponent<SpriteRenderer>().color;
        firstCellObject.transform.Find("Ground").GetComponent<SpriteRenderer>().color = secondCellObject.transform.Find("Ground").GetComponent<SpriteRenderer>().color;
        secondCellObject.transform.Find("Ground").GetComponent<SpriteRenderer>().color = temp;

        // Both tweens last 0.2 s, and only the second tween's completion sets isActive back to
        // true.
        isActive = false;

        firstCellObject.transform.DOMove(firstCellObject.GetComponent<CellObject>().targetPosition, 0.2f).OnComplete(() =>
        {
            firstCellObject.GetComponent<BoxCollider2D>().enabled = true;
            firstCellObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;

            // A copied cell becomes static and copy-marked, so it can no longer be dragged and the
            // mismatch scans skip it. Its road sprite is tinted grey.
            if (copy) {
                firstCellObject.GetComponent<CellObject>().isStaticPart = true;
                firstCellObject.GetComponent<CellObject>().isCopyObject = true;
                
                firstCellObject.transform.Find("Road").GetComponent<SpriteRenderer>().DOColor(new Color(0.8f, 0.8f, 0.8f, 1f), 0.5f);
            }
                


        });

        secondCellObject.transform.DOMove(secondCellObject.GetComponent<CellObject>().targetPosition, 0.2f).OnComplete(() =>
        {
            secondCellObject.GetComponent<BoxCollider2D>().enabled = true;
            secondCellObject.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 1;

            isActive = true;
        });

        // gridMatrix is updated immediately, before the tweens finish.
        patternScript.gridMatrix[firstCellRowIndex, firstCellColumnIndex] = secondObject;
        patternScript.gridMatrix[secondCellRowIndex, secondCellColumnIndex] = firstObject;

        // In levels below 5 after the tutorial, each swap restarts a 3 s timer for the
        // draggable-object hint. Cancelling first means only the last swap's timer fires.
        if (GetComponent<PatternController>().lastSubmittedLevel < 5 && PlayerPrefs.GetInt(Constants.firstTutorial) == 1)
        {
            CancelInvoke("CheckDraggableObjects");
            Invoke("CheckDraggableObjects", 3);
        }

        SoundManager.instance.GetComponent<AudioSource>().PlayOneShot(SoundManager.instance.sounds[1], 0.45f);
    }

    void SetGridBackroundColor(CellObject cellObject) {
        
    }
}
