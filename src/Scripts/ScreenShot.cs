using UnityEngine;

public class ScreenShot : MonoBehaviour {

	int shot = 0;
	string baseName = "ScreenShot";
	
	// Use this for initialization
	void Start () {
	
		// Outside the editor the object is deactivated, so the S-key capture works only in the
		// editor.
		if( !Application.isEditor ) {
			gameObject.SetActive(false);
			enabled = false;
		}
	}

	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown("s")) {
	        // Files are named ScreenShot0.png, ScreenShot1.png and so on. The counter restarts
	        // each run.
	        string capName = baseName + shot + ".png";
	        Application.CaptureScreenshot( capName );
			shot++;
	    }
	}
}
