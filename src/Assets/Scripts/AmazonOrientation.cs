/*
 * On devices whose model string contains one of the listed identifiers, sets the screen to the
 * opposite landscape orientation of the sensed device orientation each frame. On any other device,
 * Start disables the component and its GameObject.
 */
using UnityEngine;


public class AmazonOrientation : MonoBehaviour {

	bool flippedOrientation = false;
	// Use this for initialization
	void Start () {

		// List all Amazon models below that have a flipped orientation button
		string[] list = { "KFAPWA", "KFAPWI", "KFTHWA", "KFTHWI", "KFSOWI" };
		foreach (string model in list) {
			if (SystemInfo.deviceModel.Contains(model)) {
				flippedOrientation = true;
				break;
			}
		}
		
		if (!flippedOrientation) {
			enabled = false;
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		if (flippedOrientation) {	
			// Portrait, flat and unknown orientations leave the screen orientation unchanged.
			if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft) {
				Screen.orientation = ScreenOrientation.LandscapeRight;
			} else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight) {
				Screen.orientation = ScreenOrientation.LandscapeLeft;				
			}
		}		
	}
}
