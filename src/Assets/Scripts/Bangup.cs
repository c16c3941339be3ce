/*
 * Runs a credit meter that counts up from curCredits toward desiredCredits at creditsPerSeconds.
 * It shows the value through a CustomFont string, a UI Text or a TextMesh. Callers set a target
 * with SetDesiredCredits or jump to a value with SetCurrentCredits. Update moves a double
 * accumulator forward, plays a loop sound while counting and an end sound when it arrives.
 * UpdateMeter formats and shrinks long strings, and tapping a win meter finishes the count and
 * notifies listeners.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Bangup : MonoBehaviour {

	public long curCredits;
	/// <summary>
	/// Keeps fractional progress between frames; for example, 30 credits per second at 60 fps adds
	/// only 0.5 a frame.
	/// </summary>
	public double curCreditsF;
	public long desiredCredits;
	public double creditsPerSeconds;
	public bool noToggle;
	public bool winMeter;
	
	/// <summary>
	/// Forces Update to redraw even when the count is already at its target, for example after a
	/// format toggle.
	/// </summary>
	bool changed;
	
	private UnityEngine.UI.Text tm;
	private TextMesh textM;
	 
	public bool bangUpDone = true;
	
	public bool inDollars = true;
	public CustomFont cf = null;
	public int denom = 1;
	private GameObject fontString = null;
	private Camera cam = null;
	private List<GameObject> bangupListeners = new List<GameObject>();
	private bool visible;
	public SoundMgr soundMgr;
	public AudioClip bangLoop;
	public AudioClip bangEnd;
	/// <summary>
	/// This is 1 with a CustomFont, otherwise the component's starting size, and UpdateMeter treats
	/// it as 100%.
	/// </summary>
	private float baseFontCharSize;
	
	public void AddListener(GameObject go) {
		bangupListeners.Add(go);
	}
	
	public int Denom {
		get { return denom; }
		set { 
			denom = value;
			UpdateMeter();
		}
	}

	void Awake () {	
		if (soundMgr == null)
		{
			soundMgr = GameObject.FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		}

		tm = gameObject.GetComponent<UnityEngine.UI.Text>();
		textM = gameObject.GetComponent<TextMesh>();
		curCredits = 0L;
		SetCredits(curCredits);
		cam = FindCamera();
		if (tm != null) {
			baseFontCharSize = cf != null ? 1 : tm.fontSize;
		} else {
			// Without a UI Text this reads the TextMesh unguarded, so the object needs one of the
			// two.
			baseFontCharSize = cf != null ? 1 : textM.characterSize;
		}
		Visible = false;
	}
	
	void SetCredits(string str) {
		if (cf!=null) {
			if (fontString) {
				cf.DeleteNum(fontString);
				fontString = null;
			}
			
			if (Visible) {
				// A CustomFont string is built only while Visible, parented to this object and
				// centred on it.
				fontString = cf.CreateString(str, 1.0f, CustomFont.EFontAlign.efa_center, null);
				fontString.transform.parent = gameObject.transform;
				fontString.transform.localPosition = Vector3.zero;
			}
		} else {
			if (tm != null) {
				tm.text= str;
			} else if (textM != null) {
				textM.text = str;
			}
		}
	}
	
	
	void SetCredits(long score) {
		SetCredits(score.ToString());
	}
	
	public bool Visible {
		get { return visible; } 
		set {
			visible = value;
			if (fontString) {
				cf.DeleteNum(fontString);
			}
			if (visible) {
				SetCredits(curCredits);			
			} else {
				// EndBangup jumps to the target and runs Update at once, which stops the loop
				// sound if a count was in progress.
				EndBangup(); // if it is not visible, we should not be playing sounds
			}
		}
	} 	
	
	
	/// <summary>
	/// Climbs to the top-most ancestor and returns the first Camera found in that hierarchy.
	/// </summary>
	private Camera FindCamera() {
		Transform base_ = gameObject.transform;
		while (base_.parent != null) {
			base_ = base_.parent;
		}
		GameObject root = base_.gameObject;
		return root.GetComponentInChildren<Camera>();
	}
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	public void SetCurrentCredits(long newAmount) {
		// Jumps straight to the amount without counting, and stops the loop sound.
		curCredits = desiredCredits = newAmount;
		curCreditsF = curCredits;
		bangUpDone = true;
		changed = true;
		StopSound(bangLoop);

	}
	
	public void SetDollars(bool val) {
		inDollars = val;
		changed = true;
	}

	void PlaySound(AudioClip clip, bool loop)
	{

		if (clip != null) {
			soundMgr.PlayClipOnce(clip,loop,0.85f,1f);
		}
	}
	void StopSound(AudioClip clip)
	{
		if (clip != null && soundMgr != null) {
			soundMgr.StopClip(clip);
		}
	}
	public void SetDesiredCredits(long newAmount) {
		desiredCredits = newAmount;
		// Restarts the accumulator from the shown whole count, dropping any leftover fraction.
		curCreditsF = curCredits;

		// The loop sound plays only for a real count-up at a positive rate, but bangUpDone is
		// cleared in every case.
		if (creditsPerSeconds > 0 && newAmount > 0 && desiredCredits > curCredits)
		{
			PlaySound(bangLoop,true);
		}
		bangUpDone = false;
	}
	
	public bool DoneBanging() {
		return bangUpDone;
	}
	
	public void EndBangup() {
		curCredits = desiredCredits;
		curCreditsF = curCredits;
		changed = true;
		// Update is called directly so the meter redraws in the same frame.
		Update();
	}

	private void NotifyListeners() {
		// the winMeter doesn't get users input, so when it is tapped it must tell others (wheel) to fast forward
		if (winMeter) {
			foreach (GameObject go in  bangupListeners) {
				// SendMessage calls FastBang on any component of each listener that has one.
				go.SendMessage("FastBang", this);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (desiredCredits != curCredits || changed) {
			// A lower target jumps down at once, with no sound.
			if (desiredCredits < curCredits) {
				curCredits = desiredCredits;
				bangUpDone = true;
			} else {
				double change = creditsPerSeconds * Time.deltaTime;
				curCreditsF += change;
				// Rounds the accumulator, so 10.6 shows as 11.
				curCredits = (long)System.Math.Round(curCreditsF);
				if (curCredits >= desiredCredits) {
					curCredits = desiredCredits;
					curCreditsF = curCredits;
					// The end sound plays only once per count-up, because bangUpDone is set right
					// after.
					if (!bangUpDone)
					{
						StopSound(bangLoop);
						PlaySound(bangEnd, false);
					}
					bangUpDone = true;
				}
			}

			// update the meter string
			UpdateMeter();
			
			changed = false;
		}  
	}
	
	void UpdateMeter() {
		
		// Uses integer division by denom, so 250 with denom 5 shows 50.
		String textCredits = String.Format("{0}", (curCredits / denom));
		if (inDollars && !winMeter) {
			// Dollar mode treats curCredits as cents: 1234 becomes a currency string of 12.34 in
			// the current culture. Win meters always show the count divided by denom.
			textCredits = String.Format("{0:c}", ((double) curCredits/100));
		}
		SetCredits(textCredits);
		
		if (cf == null) {
			// adjust the scale based on the number of digits in the string
			int numDigits = tm != null ? tm.text.Length - 12 : textM.text.Length - 12;
			if (numDigits > 0) {
				float percent = 1.0f - 0.1f*(numDigits);
				if (percent < 0.5) {percent = 0.5f;}
				if (tm != null) {
					tm.fontSize = (int)(baseFontCharSize * percent); 
				} else {
					textM.characterSize = baseFontCharSize*percent;
				}
			} else if (tm != null) {
				tm.fontSize = (int)baseFontCharSize;
			} else {
				textM.characterSize = baseFontCharSize;
			}
		}	
		
	}
	
	void OnMouseUp() {
		if (!noToggle) {
			// Flips the format unless noToggle is set; a win meter also finishes its count and
			// notifies listeners.
			changed = true;
			inDollars = !inDollars;
			if (winMeter) {
				EndBangup();
				NotifyListeners();
			}
		}
	}
}
