/*
 * Shows an award string on a text mesh and its shadow through a dedicated camera, optionally with
 * particles, for a given time, then hides it all; Start clears the text and hides the camera.
 */
using UnityEngine;
using System.Collections;

public class ServerCredits : MonoBehaviour {
	
	public TextMesh tm;
	public TextMesh tmShadow;
	public Camera serverCamera;
	public ParticleSystem particles;
	
	// Use this for initialization
	void Start () {
		SetText();
		ShowCameraAndParticles(false);
	}
	
	void SetText( string str = "" ) {
		if( tm != null ) {
			tm.text = tmShadow.text = str;
		}
	}
	
	void ShowCameraAndParticles( bool enab = false, bool withParticles = true ) {
		serverCamera.enabled = enab;
		if( enab ) {
			if( withParticles ) {
				particles.Play();
			}
			
		} else {
			particles.Stop();
		}
	}
	
	public void DoServerCreditAward(string awardStr, float awardTime = 8.0f, bool withParticles = true ) {
		StartCoroutine( ServerCreditAwardRoutine( awardStr, awardTime, withParticles ));
	}
	
	IEnumerator ServerCreditAwardRoutine( string aStr, float awardTime = 8.0f, bool withParticles = true ) {
		SetText( aStr );
		ShowCameraAndParticles( true, withParticles );
		// Particles stop three seconds before the end; with the default 8 seconds, the text shows
		// for 5 seconds with particles and 3 without.
		yield return new WaitForSeconds( awardTime - 3);
		particles.Stop();
		yield return new WaitForSeconds( 3 );
		ShowCameraAndParticles( false, true );
		SetText();
	}
}
