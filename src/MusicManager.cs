/*
 * Turns background music on or off from the stored Music preference and plays tracks by index on
 * this object's AudioSource.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager instance;

    public AudioClip[] musics;
    public bool isMusicActive;
    public bool fadeOutFlag;

    public float volume;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    public void CheckMusicState()
    {
        Debug.Log("CheckMusic State : " + PlayerPrefs.GetInt("Music"));
        if (PlayerPrefs.GetInt("Music") == 1)
        {
            // Set before PlaySound, which plays nothing while this flag is false; track 0 starts
            // only if nothing is already playing, so repeated checks don't restart it.
            isMusicActive = true;
            if (!GetComponent<AudioSource>().isPlaying)
            {
                PlaySound(0);
            }

            Debug.Log("Music Play");

        }
        else
        {
            isMusicActive = false;
            if (GetComponent<AudioSource>().isPlaying)
            {
                GetComponent<AudioSource>().Stop();
            }

            Debug.Log("Music Stop");

        }
    }

    public void PlaySound(int soundId)
    {
        if (isMusicActive)
        {
            GetComponent<AudioSource>().Stop();
            // soundId indexes musics; the current clip is stopped first so the new one replaces
            // it.
            GetComponent<AudioSource>().clip = musics[soundId];
            GetComponent<AudioSource>().Play();
        }
    }
}
