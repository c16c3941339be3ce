/*
 * Shows the child mesh named for a spin count, plays the sound and the object's animation on the
 * next Update, and hides all children once the animation has stopped and showTime has run out,
 * clearing playing so the controller can reuse it.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof(AudioSource) )]

public class RetriggerSpins : MonoBehaviour {

	public bool playing;
	List<GameObject> obList;
	float showTime;
	float delayTime;
	bool delayedFire;
	bool bigWin;
	
	public AudioClip soundEffect;
	AudioSource audioS;
	
	// Use this for initialization
	void Awake () {
		
		audioS = gameObject.GetComponent<AudioSource>();
		audioS.clip = soundEffect;
		
		playing = false;
		
		obList = new List<GameObject>();
		
		// Direct children only; Hide turns off the renderer of each of them.
		for( int i=0; i < gameObject.transform.GetChildCount(); i++ ) {
			obList.Add( gameObject.transform.GetChild(i).gameObject );
		}
		
		delayTime = 0;
		delayedFire = false;
		bigWin = false;
	}
	
	void Hide() {
		foreach( GameObject go in obList ) {
			go.GetComponent<Renderer>().enabled = false;
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public void ShowRetrigger( int numSpins ) {
		
		bigWin = false;
		
		delayTime = 0;
		delayedFire = true;
		
		showTime = 3.25f;
		
		string mesh = string.Empty;
		// Only 5, 8, 15 and 20 pick a name; other counts show none of the listed meshes, yet the
		// sound and animation still play.
		switch( numSpins ) {
			case 5 :
				mesh = "05_MFSA";
				break;
				
			case 8 :
				mesh = "08_MFSA";
				break;
				
			case 15 :
				mesh = "15_MFSA";
				break;
				
			case 20 :
				mesh = "20_MFSA";
				break;
		}

		foreach( GameObject go in obList ) {
			if( go.name == mesh ) {
				go.GetComponent<Renderer>().enabled = true;
				break;	
			}
		}
		
		playing = true;
	}
	
	void Go() {
		audioS.Play();	
		gameObject.GetComponent<Animation>().Play();
	}
	
	// Update is called once per frame
	void Update () {
		
		if( delayedFire ) {
			if( delayTime <= 0 ) {
				Go();
				delayedFire = false;	
			}
			
			delayTime -= Time.deltaTime;
		} else {
		
			// Both conditions must hold: a 2-second animation still stays visible until the 3.25
			// seconds have passed.
			if( playing || (showTime > 0) ) {
				if( !gameObject.GetComponent<Animation>().isPlaying && (showTime <= 0) ) {
					playing = false;
					Hide();
				}
				showTime -= Time.deltaTime;
			}
		}
	
	}
}
