/*
 * Handles the finish panel, the random-levels button and the sound and music toggles. Each toggle
 * flips a PlayerPrefs flag between 0 and 1 and applies it; a key never written reads as 0, so the
 * first press stores 1.
 */
using UnityEngine;

public class UIController : MonoBehaviour
{
    public GameObject gameFinishPanel;

    public void SetGameFinishPanelState(bool isActive)
    {
        gameFinishPanel.SetActive(isActive);
    }

    public void PlayRandomLevels()
    {
        PatternController patternController = GetComponent<PatternController>();
        // The integer Random.Range leaves out its upper bound, giving an index from 200 to 309.
        PatternController.randomLevelIndex = Random.Range(200, 310);
        SetGameFinishPanelState(false);

        //a level on the board slides the random level in
        if (patternController.selectedGrid)
        {
            patternController.LevelFinish();
        }
        else
        {
            patternController.StartGame();
        }
    }

    public void SoundButton()
    {
        PlayerPrefs.SetInt("Sound", PlayerPrefs.GetInt("Sound") == 1 ? 0 : 1);
        SoundManager.instance.CheckSetting();
    }

    public void MusicButton()
    {
        PlayerPrefs.SetInt("Music", PlayerPrefs.GetInt("Music") == 1 ? 0 : 1);
        MusicManager.instance.CheckMusicState();
    }
}
