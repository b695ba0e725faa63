/*
 * Caps the frame rate at 60, fades the logo in over one second, then loads scene 1 after two
 * seconds.
 */
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{

	public Image logo;

	void Start()
	{
        Application.targetFrameRate = 60;

        logo.DOFade(1, 1f);
        Invoke("LoadScene", 2);
	}

	void LoadScene()
	{
		SceneManager.LoadScene(1);
	}
}
