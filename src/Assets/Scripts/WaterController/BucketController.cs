/*
 * Plays a bucket animation, then after two seconds a splash sound and water particles, and half a
 * second later calls bucketDoneCB if one is set. Awake finds the SoundMgr and hides the bucket's
 * renderer.
 */
using UnityEngine;
using System.Collections;

public class BucketController : MonoBehaviour {
	
	public delegate void BucketDoneCB();

	public GameObject bucketGo;
	public ParticleSystem waterSystem;
	public BucketController.BucketDoneCB bucketDoneCB;

	private Renderer bucketRenderer;
	private SoundMgr soundMgr;

	private void Show(bool en) {
		bucketRenderer.enabled = en;
	}

	private void bucketDone() {
		DoBucket();
	}

	void Awake() {
		if (soundMgr == null) {
			soundMgr = FindObjectOfType (typeof(SoundMgr)) as SoundMgr;
		}
		bucketRenderer = bucketGo.GetComponentInChildren<Renderer>();
		Show (false);
	}

	public void DoBucket() {
		StartCoroutine (BucketRoutine ());
	}

	IEnumerator BucketRoutine () {
		// Stopping before Play restarts the clip from the beginning when DoBucket is called again.
		bucketGo.GetComponent<Animation>().Stop();
		bucketGo.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(2.0f);
		soundMgr.PlaySoundOnce("splashfx", false, 0.85f);
		waterSystem.Play();
		yield return new WaitForSeconds(0.5f);
		if (bucketDoneCB != null) {
			bucketDoneCB();
		}
	}
}
