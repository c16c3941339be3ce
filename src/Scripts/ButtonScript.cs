/*
 * A sprite button that answers mouse or registered touch down and up events by playing its push,
 * reset or disable animation and a press sound, and by sending a ButtonPressed message with itself
 * to each listener GameObject, either on press or, with triggerOnButtonUp, on release. Toggle
 * buttons flip ButtonState on each press and keep that graphic on release. Awake builds the push
 * and disable clips from the sprite's first animation description, so animation calls work only
 * after it has run.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent( typeof(MeshCollider) )]
public class ButtonScript : MonoBehaviour {

	public AudioClip pressAudioClip;
	public AudioClip unpressAudioClip;
	public bool triggerOnButtonUp;
	public bool toggleButtonType;
	AudioSource audioS;
	AnimationClip[] anims;
	SpriteGameObject sgo;
	bool buttonPressed = false;
	bool buttonEnabled = false;
	/// <summary>
	/// Shared by every button; while true, both mouse handlers return at once, even on enabled
	/// buttons.
	/// </summary>
	static bool globalDisable = false;
	bool buttonState = false;
	/// <summary>
	/// Until Awake ends, the ButtonState setter only stores the value; Awake then applies it to
	/// toggle buttons.
	/// </summary>
	bool inited = false;
	
	List<GameObject> buttonListeners;
	
	public static void DisableAllButtons( bool dis ) {
		globalDisable = dis;
	}

	public bool ButtonState {
		get {
			return buttonState;
		}
		set {
			buttonState = value;
			if( inited ) {
				SetButtonState( buttonState );		
			}
		}
	}
	
	public void AddListener( GameObject go )  {
		// Created here too because AddListener may run before Awake; a GameObject added twice gets
		// the message twice.
		if( buttonListeners == null ) {
			buttonListeners = new List<GameObject>();
		}
		buttonListeners.Add( go );
	}
	
	public void RemoveListener( GameObject go ) {
		if( buttonListeners != null ) {
			buttonListeners.Remove( go );
		}
	}

	public void Awake() {
		
		audioS = gameObject.AddComponent<AudioSource>();
		
		if( buttonListeners == null )  {
			buttonListeners = new List<GameObject>();
		}

		sgo = gameObject.GetComponent<SpriteGameObject>();
		if( sgo != null ) {
			foreach( AnimationState anim in sgo.gameObject.GetComponent<Animation>() ) {
				// Renames any clip whose name contains reset to exactly reset, so Play("reset")
				// finds it.
				if( anim.name.Contains( "reset" )) {
					anim.name = "reset";
				}
			}
			
			AnimDesc[] animDescList = sgo.animDesc;
			if( sgo.animDesc.Length > 0 ) {
				// Push shows the second frame of the first description and disable shows the
				// third, each falling back to the first frame; with frames {4,5}, push shows 5 and
				// disable shows 4.
				if( animDescList[0].FrameIndexes.Length >= 2 ) {
					sgo.CreateAnimation( new int[] { animDescList[0].FrameIndexes[1] }, "push", WrapMode.Once );
				} else {
					sgo.CreateAnimation( new int[] { animDescList[0].FrameIndexes[0] }, "push", WrapMode.Once );
				}
			
				if( animDescList[0].FrameIndexes.Length >= 3 ) {
					sgo.CreateAnimation( new int[] { animDescList[0].FrameIndexes[2] }, "disable", WrapMode.Once );
				} else {
					sgo.CreateAnimation( new int[] { animDescList[0].FrameIndexes[0] }, "disable", WrapMode.Once );
				}
			}
		}
		
		buttonPressed = false;
		// Cleared first so that Enable(true, false) sees a change; its second argument is false,
		// so it plays reset.
		buttonEnabled = false;
		Enable( true, false );
		
		if( toggleButtonType ) {
			SetButtonState( buttonState );
		}
		
		inited = true;
	}
	
	void RegisterWithIosTouchesMgr() {
		IosTouches ios = FindObjectOfType(typeof(IosTouches)) as IosTouches;
			
		if( ios ) {
			ios.RegisterGameObjectForTouchEvents( base.gameObject, OnMouseDown, OnMouseUp );
		}
	}
	
	void Start () {
		RegisterWithIosTouchesMgr();
	}
	
	public void SetButtonState( bool on ) {
		if( ( sgo != null ) && toggleButtonType ) {
			buttonState = on;
			
			if( buttonState ) {
				buttonState = true;
				// in the up position
				sgo.gameObject.GetComponent<Animation>().Play("reset");
			} else {
				sgo.gameObject.GetComponent<Animation>().Play("push");
				
				buttonState = false;
			}
		}
	}
	
	public void Enable( bool enable, bool noGraphicChange = false ) {
		
		// The pressed flag and the animation change only on a real switch, while the flag and the
		// collider are always set, so a disabled button gets no clicks.
		if( buttonEnabled != enable ) {
			if( sgo != null ) {
				buttonPressed = false;
				if( !noGraphicChange ) {
					if( enable ) {
						sgo.gameObject.GetComponent<Animation>().Play("reset");
					} else {
						sgo.gameObject.GetComponent<Animation>().Play("disable");
					}
				}
			}
		}
		buttonEnabled = enable;
		// also, set the collider on/off
		GetComponent<Collider>().enabled = enable;
	}
	
	void OnMouseDown() 
	{
		if( !buttonEnabled || globalDisable ) 
		{
			return;
		}
		
		if( !buttonPressed ) 
		{
			if( toggleButtonType ) {
				SetButtonState(!buttonState);
			} else {
				if( sgo != null ) {
					sgo.gameObject.GetComponent<Animation>().Play("push");
				}
			}
			buttonPressed = true;
			if( pressAudioClip ) {
				audioS.clip = pressAudioClip;
				audioS.Play();
			}
		
			if( !triggerOnButtonUp ) {
				foreach( GameObject buttonGo in buttonListeners ) {
					buttonGo.SendMessage( "ButtonPressed", this );
				}
			}
		}
	}
	
	void OnMouseUp() 
	{
		if( !buttonEnabled || globalDisable ) 
		{
			return;
		}
		
		if( buttonPressed ) 
		{
			if( !toggleButtonType && (sgo != null) ) {
				sgo.gameObject.GetComponent<Animation>().Play("reset");
			}
			buttonPressed = false;

			if( triggerOnButtonUp ) {
				foreach( GameObject buttonGo in buttonListeners ) {
					buttonGo.SendMessage( "ButtonPressed", this );
				}
			}
		}
	}
}
