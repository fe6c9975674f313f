/*
 * Sets the camera's orthographic size once at start so the view height scales targetWidth to the
 * screen's aspect ratio.
 */
using UnityEngine;

public class CameraPixelDensity : MonoBehaviour
{
	public int targetWidth = 1280;
	public float pixelsToUnits = 100;

	void Start()
    {
		int currentPixelDensity = Mathf.RoundToInt((((float)targetWidth / (float)Screen.width) * (float)Screen.height));

        GetComponent<Camera>().orthographicSize = currentPixelDensity / pixelsToUnits / 2f;
    }
}
