/*
 * Shows a transition animation through a camera on this GameObject. Partway through, it calls
 * screenObscuredCB once, and it hides the object and camera when the animation stops. DoTransition
 * picks the clip, speed and sound and computes when the callback should fire. Update counts time
 * and calls the callback, then hides everything once the animation ends.
 */
using UnityEngine;

public class TransitionMgr : MonoBehaviour 
{
	public delegate void transitionDelegate();
	private Camera transCam;
	public transitionDelegate	screenObscuredCB;
	public AnimationClip transitionAnimClip;
	public GameObject transitionObject;
	public float obscuredTime = 1.0f;
	public float obscureTimePercent = 0.5f;
	public float transitionClipSpeed = 1.0f;
	private bool playing;
	private float curTime;
	public SoundMgr soundMgr;
	public AudioClip transitionClip;
	
	#region Properties
		public bool Playing { get { return playing; } }
	#endregion
	
	#region Unity

	void Awake() 
	{
		if (soundMgr == null) 
		{
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		} // if
	}

	void Start() 
	{
		transCam = this.gameObject.GetComponent<Camera>();
		transitionObject.SetActive(false);
		transCam.enabled = false;
		
	}
	
	void Update() 
	{
		if( playing )
		{
			curTime += Time.deltaTime;
			if( curTime > obscuredTime )
			{
				if( screenObscuredCB != null )
				{
					Debug.Log("screenObscuredCB");
					screenObscuredCB();
				}
				Debug.Log("curTime/obscureTime=" + curTime + "," + obscuredTime + " time = " + Time.time);
				// Setting curTime to float.MinValue keeps it below obscuredTime after later
				// additions, so the callback fires once per DoTransition.
				curTime = float.MinValue;
			}

			if( transitionObject.GetComponent<Animation>().isPlaying == false )
			{
				playing = false;
				Show( false );
			}
		}
	}

	#endregion
	
	#region Public
	
	public void DoTransition(AnimationClip altClip = null, AudioClip altAudioClip = null, float altAnimClipSpeed = -1.0f, float obscureTimePer = 0.5f)
	{
		float animClipSpeed = altAnimClipSpeed > 0 ? altAnimClipSpeed : transitionClipSpeed;
		// The field is overwritten on every call, with 0.5 when the argument is left out.
		obscureTimePercent = obscureTimePer;
		soundMgr.PlayClip( altAudioClip != null ? altAudioClip : transitionClip, false, 1f, 1f );
		Show( true );
		AnimationClip clip = altClip != null ? altClip : transitionAnimClip;
		transitionObject.GetComponent<Animation>().clip = clip;
		transitionObject.GetComponent<Animation>()[clip.name].speed = animClipSpeed;

		transitionObject.GetComponent<Animation>().Play();
		playing = true;
		curTime = 0.0f;
		// A 2-second clip at speed 2 with 0.5 gives 2 / 2 * 0.5 = 0.5 seconds before
		// screenObscuredCB.
		obscuredTime = clip.length / animClipSpeed * obscureTimePercent;
		Debug.Log("DoTransition curTime/obscureTime/playing = " + curTime + "," + obscuredTime + "," + playing + " time = " + Time.time);
	}
	
	
	void Show(bool vis)
	{
		transitionObject.SetActive(vis);
		transCam.enabled = vis;
	}
	
	#endregion

}
