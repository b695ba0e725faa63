/*
 * Plays sounds by index through this object's AudioSource, stopping the current clip first so a
 * new call cuts off the previous one.
 */
using UnityEngine;

public class OtherSounds : MonoBehaviour {
    public static OtherSounds instance;
    public AudioClip[] sounds;
    /// <summary>
    /// Static, so every instance shares it; false until CheckSetting finds the Sound preference
    /// equal to 1.
    /// </summary>
    public static bool isActive;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void CheckSetting()
    {
        if (PlayerPrefs.GetInt("Sound") == 1)
        {
            isActive = true;
        }
        else
        {
            isActive = false;
        }
    }

    public void PlaySound(int soundId)
    {
        if (isActive)
        {
            GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().clip = sounds[soundId];
            GetComponent<AudioSource>().Play();
        }
    }
}
