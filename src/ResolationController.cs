/*
 * Zooms the orthographic camera out when a grid of the given column count is wider than the
 * visible world width.
 */
using UnityEngine;
using DG.Tweening;

public class ResolationController : MonoBehaviour {

    Vector3 screenPos;
    public float cellWidth;
    float screenRatio;

	void Start () {

	}
	
    public void CheckGridResolation(int columnCount)
    {
        screenRatio = (float)Screen.width / Screen.height;
        screenPos = Camera.main.ScreenToWorldPoint (new Vector3 (Screen.width, Screen.height, 0));

        float gridWidth = columnCount * cellWidth;
        Debug.Log("GridWidth: " + gridWidth);
        // screenPos.x * 2 is the view width when the camera is centred on x = 0. At 1080x1920 the
        // ratio is 0.5625, so 6 columns give size 5 + 0.6 = 5.6; ratios of 0.63 and up keep the
        // size.
        if(screenPos.x * 2 < gridWidth && columnCount > 4)
        {
            if(screenRatio < 0.56f)
            {
                GetComponent<Camera>().DOOrthoSize(5 + (columnCount * 0.22f), 1);
            }   
            else if(screenRatio < 0.63f)
            {
                GetComponent<Camera>().DOOrthoSize(5 + (columnCount * 0.1f), 1);
            }
        }
    }
}
