/*
 * Gets its static instance through the Singleton base class's Awake.
 */
using UnityEngine;

public class SoundAndMusic : Singleton<SoundAndMusic>
{
    void Start()
    {

    }

    void Update()
    {

    }
}
