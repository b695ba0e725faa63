/*
 * Keeps the gem balance as a static singleton, saving it to PlayerPrefs on every change and
 * drawing it on the gem text. Start draws the saved count, applies the sound and music settings
 * and starts the first level one frame later. Collected coins add 5 gems, and the two power-up
 * buttons spend them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    public static GameController instance;

    public Button copyButton, autoSolveButton;
    public Text gemText;
    public GameObject coinPrefab;
    public List<GameObject> activeCoinObjects = new List<GameObject>();
    public int targetGemCount;

    void Awake()
    {
        instance = this;
        // GetInt gives 0 when the key has never been written, so a first run starts with no gems.
        targetGemCount = PlayerPrefs.GetInt(Constants.gem);
    }

    void Start()
    {
        RefreshGemText();
        SoundManager.instance.CheckSetting();
        MusicManager.instance.CheckMusicState();
        StartCoroutine(StartGameNextFrame());
    }

    //every Start has run and the pools are filled one frame later
    IEnumerator StartGameNextFrame()
    {
        yield return null;
        GetComponent<PatternController>().StartGame();
    }

    public void AddGem(int count, float delay)
    {
        targetGemCount += count;
        PlayerPrefs.SetInt(Constants.gem, targetGemCount);
        // The saved balance changes at once, but the text only updates after the delay, for coins
        // half a second later.
        Invoke("RefreshGemText", delay);
    }

    void RefreshGemText()
    {
        gemText.text = targetGemCount.ToString();
    }

    public void CollectCoin(GameObject coin)
    {
        activeCoinObjects.Remove(coin);
        Destroy(coin);
        SoundManager.instance.PlaySound(0);
        AddGem(5, 0.5f);
    }

    public void SetPowerUpButtonsState(bool state)
    {
        copyButton.interactable = state;
        autoSolveButton.interactable = state;
    }

    public void CopyButtonClick()
    {
        // Copy costs 25 gems and auto-solve 100. Gems are taken only when InputController reports
        // that the action ran, so a refused action costs nothing.
        if (targetGemCount >= 25 && GetComponent<InputController>().Copy())
        {
            AddGem(-25, 0);
        }
    }

    public void AutoSolveButtonClick()
    {
        if (targetGemCount >= 100 && GetComponent<InputController>().AutoSolve())
        {
            AddGem(-100, 0);
        }
    }
}
