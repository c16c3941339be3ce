/*
 * Cycles through denominations each time it is pressed, showing one sprite per denomination and
 * telling registered listeners through SendMessage("DenomPressed", this). Awake starts it on the
 * first denomination, and Init can then select the one matching a pennies-per-credit value. Start
 * registers the button with IosTouches so that touches reach the mouse handlers, and enables it.
 * triggerOnButtonUp chooses whether the change fires on press or on release.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]

public class DenomButton : MonoBehaviour, IFireButton {

	/// <summary>
	/// denomIndex cycles over this array, and GetDenom uses the same index into denomInPennies, so
	/// denomInPennies needs at least as many entries.
	/// </summary>
	public SpriteGameObject[] denomSprites;		// force always to be of size 4
	public int[] denomInPennies;
	public int denomIndex;	// diff than pennies per credit, I hope

	public AudioClip pressAudioClip;
	public AudioClip unpressAudioClip;
	public bool triggerOnButtonUp = false;
	public bool preferredButton;
	public bool PreferredButton { get {return(preferredButton);} }
	public Vector3 CenterPos { get { return(centerPosition); } }
	public Vector3 centerPosition = Vector3.zero;
	private AudioSource audioS;
	private SpriteGameObject sgo;
	private bool buttonPressed;
	private bool buttonEnabled;
	private List<GameObject> buttonListeners;

	//--- IFireButton interface
	public GameObject GetGameObject() { return( gameObject ); }
	public bool ButtonEnabled { get { return( buttonEnabled ); } }

	public void RecalcCenter() {
		CalcCenterPos( sgo );
	}

	/// <summary>
	/// Averages the mesh vertices in local space and adds the world position. Vertices at (0,0),
	/// (10,0), (10,10) and (0,10) with the object at (100,0) give (105,5). Without a MeshFilter the
	/// result is just the position.
	/// </summary>
	private void CalcCenterPos( SpriteGameObject sgo ) {
		Vector3 center = Vector3.zero;
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
		if ( mf != null ) {
			Mesh m = mf.mesh;
			for ( int i = 0; i < m.vertexCount; i++ ) {
				center += m.vertices[i];
			}
			float den = 1.0f / m.vertexCount;
			center.Scale( new Vector3( den, den, den ) );
		}
		center += gameObject.transform.position;
		centerPosition = center;
	}

	/// <summary>
	/// The list is created lazily so that listeners can be added even before Awake runs.
	/// </summary>
	public void AddListener( GameObject go ) {
		if ( buttonListeners == null ) {
			buttonListeners = new List<GameObject>();
		}
		buttonListeners.Add( go );
	}

	/// <summary>
	/// Starting at -1 makes the first BumpDenom land on index 0.
	/// </summary>
	public void Awake() {
		denomIndex = -1;
		HideAllSprites();
		BumpDenom();
		audioS = gameObject.AddComponent<AudioSource>();
		if ( buttonListeners == null ) {
			buttonListeners = new List<GameObject>();
		}
		RecalcCenter();
	}

	/// <summary>
	/// Picks the first matching entry and shows its sprite. If none matches, it calls
	/// Debug.DebugBreak and leaves denomIndex unchanged.
	/// </summary>
	public void Init( int penniesPerCredit ) {
		for ( int i = 0; i < denomInPennies.Length; i++ ) {
			if ( denomInPennies[i] == penniesPerCredit ) {
				denomIndex = i;
				SetDenom();
				return;
			}
		}
		Debug.DebugBreak();
	}

	public int GetDenom() {
		return( denomInPennies[ denomIndex ] );
	}

	private void RegisterWithIosTouchesMgr() {
		IosTouches ct = FindObjectOfType( typeof( IosTouches ) ) as IosTouches;
		if ( ct ) {
			ct.RegisterGameObjectForTouchEvents( gameObject, OnMouseDown, OnMouseUp );
		}
	}

	void Start () {
		RegisterWithIosTouchesMgr();
		buttonPressed = false;
		buttonEnabled = false;
		Enable( true );
	}

	private void HideAllSprites() {
		foreach( SpriteGameObject sg in denomSprites ) {
			sg.Visible = false;
		}
	}

	private void SetDenom() {
		HideAllSprites();
		denomSprites[ denomIndex ].Visible = true;
	}

	private void BumpDenom() {
		denomIndex++;
		// Wraps around, so with four sprites index 3 goes back to 0.
		denomIndex = denomIndex % denomSprites.Length;
		SetDenom();
	}

	/// <summary>
	/// A real change of state clears any press in progress, so a press begun before the change
	/// cannot fire on the release that follows it.
	/// </summary>
	public void Enable( bool enable ) {
		if ( buttonEnabled != enable ) {
			buttonPressed = false;
		}
		buttonEnabled = enable;
	}

	/// <summary>
	/// The buttonPressed flag makes repeated down events count as a single press until the matching
	/// up event.
	/// </summary>
	private void OnMouseDown() {
		if ( !buttonEnabled ) {
			return;
		}

		if ( !buttonPressed ) {
			buttonPressed = true;
			if ( pressAudioClip ) {
				audioS.clip = pressAudioClip;
				audioS.Play();
			}
			// The denomination advances before listeners are told, so GetDenom already returns the
			// new value when DenomPressed arrives.
			if ( !triggerOnButtonUp ) {
				BumpDenom();
				// simulate a mouse touch
				foreach( GameObject go in buttonListeners ) {
					go.SendMessage( "DenomPressed", this );
				}
			}
		}
	}

	/// <summary>
	/// A release with no recorded press does nothing, and that includes a press that Enable
	/// cleared.
	/// </summary>
	private void OnMouseUp() {
		if ( !buttonEnabled ) {
			return;
		}

		if ( buttonPressed ) {
			buttonPressed = false;
			if ( triggerOnButtonUp ) {
				BumpDenom();
				// simulate a mouse touch
				foreach( GameObject go in buttonListeners ) {
					go.SendMessage( "DenomPressed", this );
				}
			}
		}
	}
}
