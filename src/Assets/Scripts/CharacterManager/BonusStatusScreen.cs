/*
 * Switches a bonus overlay between a pick prompt, a wheel button and skull or princess
 * transitions, and feeds the amount won to a bang-up meter. Any call that shows something turns
 * this object's Camera on, and only HideAll turns it off. Start records the button's resting
 * position and then runs HideAll.
 */
using UnityEngine;

public class BonusStatusScreen : MonoBehaviour {

	public SpriteGameObject buttonBase;
	public ButtonScript button;
	public SpriteGameObject pickText;
	public SpriteGameObject skullTransition;
	public SpriteGameObject princessTransition;
	public float buttonYOffset = -100.0f;
	public Bangup winMeter;

	private Vector3 buttonBasePos;
	private int creditsWon = 0;

	public int CreditsWon {
		get {
			return creditsWon;
		}
		set {
			creditsWon = value;
			// The meter rate is half the win, clamped to 10 to 500 per second: 50 credits give 25,
			// 4 give 10, and 2000 give 500.
			float cps = (float)creditsWon / 2.0f;
			if (cps < 10.0f) {
				cps = 10.0f;
			}
			if (cps > 500.0f) {
				cps = 500.0f;
			}
			winMeter.creditsPerSeconds = cps;
			winMeter.SetDesiredCredits (creditsWon);
		}
	}

	private void ShowButton(bool show) {
		if (show) {
			GetComponent<Camera> ().enabled = true;
		}
		// Puts the button back where Start found it, which undoes any offset left by
		// MoveButtonDown's animation.
		buttonBase.transform.localPosition = buttonBasePos;
		buttonBase.Visible = show;
		SpriteGameObject[] sprites = buttonBase.GetComponentsInChildren<SpriteGameObject> ();
		foreach (SpriteGameObject s in sprites) {
			s.Visible = show;
		}
		ButtonScript[] buttons = buttonBase.GetComponentsInChildren<ButtonScript> ();
		foreach (ButtonScript b in buttons) {
			b.Enable (show, false);
		}
	}

	public void MoveButtonDown() {
		buttonBase.GetComponent<Animation> ().Play ();
	}

	private void ShowPickText(bool show) {
		if (show) {
			GetComponent<Camera> ().enabled = true;
		}
		pickText.Visible = show;
	}

	public void SetForPick() {
		ShowPickText (true);
		ShowButton (false);
	}

	public void SetForWheel() {
		ShowPickText (false);
		ShowButton (true);
	}

	public void HideAll() {
		ShowPickText (false);
		ShowButton (false);
		GetComponent<Camera> ().enabled = false;
		skullTransition.Visible = false;
		princessTransition.Visible = false;
	}

	public void DoSkull() {
		GetComponent<Camera> ().enabled = true;
		skullTransition.Visible = true;
		// Scale starts at zero so the animation grows the transition from nothing.
		skullTransition.transform.localScale = Vector3.zero;
		skullTransition.GetComponent<Animation> ().Play();
	}

	public void DoPrincess() {
		GetComponent<Camera> ().enabled = true;
		princessTransition.Visible = true;
		princessTransition.transform.localScale = Vector3.zero;
		princessTransition.GetComponent<Animation> ().Play();
	}

	// Use this for initialization
	void Start () {
		// Captured before HideAll so that ShowButton always has a resting position.
		buttonBasePos = buttonBase.transform.localPosition;
		HideAll ();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
