/*
 * Shows the title camera, with an optional animation and sound, for 4 seconds while the pre-warm
 * cameras are on. It then turns those cameras and the title camera off and deactivates its own
 * GameObject. TitleScreenVisible reports whether the title camera is on.
 */
using UnityEngine;

public class TitleScreen : MonoBehaviour
{
	private float countDown;
	public Camera titleCam;
	public AudioClip titleClip;
	SoundMgr soundMgr;
    public bool jumpAnimToEnd;
	public Animation animComp;
	public AnimationClip animClip;
    public Camera[] camPreWarms;
	public static TitleScreen FindMgr()
	{
		return FindObjectOfType(typeof(TitleScreen)) as TitleScreen;
	}

	public bool TitleScreenVisible()
	{
		return titleCam.enabled;
	}

	void Awake()
	{
		// Replaces any Inspector value with the first Camera found on this object or its children.
		titleCam = gameObject.GetComponentInChildren<Camera>();
		if (soundMgr == null)
		{
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		}
	}

	void Start ()
	{
		if (animComp != null)
		{
			animComp.Play(animClip.name);
			if (jumpAnimToEnd)
			{
				// A normalizedTime of 1 moves the clip to its last frame.
				animComp[animClip.name].normalizedTime = 1;
			}
		}
		if (titleClip != null)
		{
			soundMgr.PlayClip(titleClip, false);
		}
		countDown = 4.0f;
        foreach (Camera cam in this.camPreWarms)
        {
            cam.enabled = true;
        }

	}

	void Update ()
	{
		countDown -= Time.deltaTime;
		if ( countDown < 0 )
		{
            foreach (Camera cam in this.camPreWarms)
            {
                cam.enabled = false;
            }
			titleCam.enabled = false;
			this.gameObject.SetActive( false );
		}
	}
}
