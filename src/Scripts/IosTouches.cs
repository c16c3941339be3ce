using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Routes touches to the objects registered for touch events: a touch that begins on a registered object calls its
/// down callback; when that touch (its fingerId) ends, wherever it ends, or is canceled, the same object's up callback
/// is called, as Unity sends OnMouseUp to the object the press began on.
/// </summary>
public class IosTouches : MonoBehaviour {

	public delegate void TouchDelegate();

	Dictionary<GameObject, KeyValuePair<TouchDelegate, TouchDelegate>> registered = new Dictionary<GameObject, KeyValuePair<TouchDelegate, TouchDelegate>>();
	Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

	public void RegisterGameObjectForTouchEvents( GameObject go, TouchDelegate down, TouchDelegate up ) {
		registered[ go ] = new KeyValuePair<TouchDelegate, TouchDelegate>( down, up );
	}

	void Update() {
		// With no main camera, touch ends in this frame are skipped too. The pressed entry stays
		// until that fingerId ends again.
		if( Camera.main == null ) {
			return;
		}

		for( int i = 0; i < Input.touchCount; ++i ) {
			Touch touch = Input.GetTouch( i );
			GameObject go;
			RaycastHit hit;
			if( touch.phase == TouchPhase.Began ) {
				// Only the nearest collider counts: an unregistered object in front blocks a
				// registered one behind it.
				if( Physics.Raycast( Camera.main.ScreenPointToRay( touch.position ), out hit ) &&
					registered.ContainsKey( hit.collider.gameObject ) ) {
					pressed[ touch.fingerId ] = hit.collider.gameObject;
					registered[ hit.collider.gameObject ].Key();
				}
			} else if( ( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled ) && pressed.TryGetValue( touch.fingerId, out go ) ) {
				// Removed before the call, so a throwing up callback leaves no stale entry.
				pressed.Remove( touch.fingerId );
				registered[ go ].Value();
			}
		}
	}
}
