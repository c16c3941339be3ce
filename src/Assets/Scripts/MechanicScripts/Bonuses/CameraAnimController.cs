using UnityEngine;

// The pick bonus's camera rig: its Animation moves the camera between the rows; Done once it has stopped playing.
public class CameraAnimController : MonoBehaviour
{
	public bool Done
	{
		// Looks the Animation up on every read, so the rig must carry one.
		get { return !GetComponent<Animation>().isPlaying; }
	}
}
