/*
 * Shows a bonus credit total as a number built from a custom font over this object's renderer,
 * with a song, and Hide removes both. Start adds the audio source and then hides, so Show needs
 * Start to have run first.
 */
using UnityEngine;

public class BonusTally : MonoBehaviour {

	public CustomFont bonusTallyFont;
	public AudioClip song;

	private GameObject numGo;
	private AudioSource audioS;

	private void CleanUpNums() {
		if (numGo) {
			bonusTallyFont.DeleteNum(numGo);
			numGo = null;
		}
	}

	public void Show(int numCredits) {
		GetComponent<Animation> ().Play ();
		CleanUpNums ();
		GetComponent<Renderer> ().enabled = true;
		numGo = bonusTallyFont.CreateNum(numCredits, false, 1.0f, CustomFont.EFontAlign.efa_center, null);
		numGo.transform.parent = transform;
		// A z of -1 puts the number in front of its parent.
		numGo.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		audioS.Play ();
	}

	public void Hide() {
		CleanUpNums ();
		audioS.Stop ();
		GetComponent<Renderer> ().enabled = false;
	}

	void Start() {
		audioS = gameObject.AddComponent<AudioSource>();
		audioS.playOnAwake = false;
		audioS.clip = song;
		Hide ();
	}

}
