/*
 * Adjusts the main camera's local scale once at start, by aspect ratio: 1.3–1.4 gets 0.75 by 0.86,
 * 1.55–1.7 gets 0.91, and 1.7–1.8 gets 1. Other ratios keep their scale.
 */
using UnityEngine;

public class ResolutionManagerScript : MonoBehaviour {

	private float	_width;
	private float	_height;
	private float	_screenWidth;
	private float	_screenHeight;

	// Use this for initialization
	void Start ()
	{
		_width = 1920;
		_height = 1080;

		if (Camera.main.camera.aspect < 1.4f && Camera.main.camera.aspect > 1.3f)
		{
			Camera.main.camera.transform.localScale = new Vector3(0.75f, 0.86f, 1f);
		}

		if (Camera.main.camera.aspect < 1.8f && Camera.main.camera.aspect > 1.7f)
		{
			Camera.main.camera.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		// An aspect of exactly 1.7 falls into no band.
		if (Camera.main.camera.aspect < 1.7f && Camera.main.camera.aspect > 1.55f)
		{
			Camera.main.camera.transform.localScale = new Vector3(0.91f, 0.91f, 1f);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
