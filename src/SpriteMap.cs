/*
 * Switches the road and button artwork to one theme index. RefreshRoadSprites copies the entry at
 * that index from each road array into the pattern script, then calls RefreshUISprites for the
 * hint and auto-solve buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpriteMap : MonoBehaviour
{
    public PatternScript patternScript;
    public GameController gameController;

    public Sprite[] horizontal, vertical, left2Up, right2Up, left2Down, right2Down;
    public Sprite[] multipleImage, plusImage, verticalFinish, left2UpFinish, right2UpFinish;
    public Sprite[] verticalStart, left2DownStart, right2DownStart;
    public Sprite[] hintButtonFirstSprites, hintButtonSecondSprites, autoSolveButtonSprites;
    
    /// <summary>
    /// typeIndex must be valid in every array, so each array needs at least typeIndex + 1 entries.
    /// </summary>
    public void RefreshRoadSprites(int typeIndex)
    {
        patternScript.horizontal = horizontal[typeIndex];
        patternScript.vertical = vertical[typeIndex];
        patternScript.left2Up = left2Up[typeIndex];
        patternScript.right2Up = right2Up[typeIndex];
        patternScript.left2Down = left2Down[typeIndex];
        patternScript.right2Down = right2Down[typeIndex];
        patternScript.multipleImage = multipleImage[typeIndex];
        patternScript.plusImage = plusImage[typeIndex];
        patternScript.verticalFinish = verticalFinish[typeIndex];
        patternScript.left2UpFinish = left2UpFinish[typeIndex];
        patternScript.right2UpFinish = right2UpFinish[typeIndex];
        patternScript.verticalStart = verticalStart[typeIndex];
        patternScript.left2DownStart = left2DownStart[typeIndex];
        patternScript.right2DownStart = right2DownStart[typeIndex];

        // A road change always refreshes the buttons too, so both stay on the same index.
        RefreshUISprites(typeIndex);
    }

    public void RefreshUISprites(int typeIndex)
    {
        // Relies on child names: each button needs an AnimationOrigin child holding Part1 and
        // Part2, or PartImage for the auto-solve button; a name that is not found makes Find
        // return null.
        Transform hintButtonTransform = gameController.copyButton.transform.Find("AnimationOrigin");
        hintButtonTransform.Find("Part1").GetComponent<Image>().sprite = hintButtonFirstSprites[typeIndex];
        hintButtonTransform.Find("Part2").GetComponent<Image>().sprite = hintButtonSecondSprites[typeIndex];

        Transform autoSolveButtonTransform = gameController.autoSolveButton.transform.Find("AnimationOrigin");
        autoSolveButtonTransform.Find("PartImage").GetComponent<Image>().sprite = autoSolveButtonSprites[typeIndex];
    }

}
