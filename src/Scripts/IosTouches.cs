using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Routes touches to the objects registered for touch events: a touch that begins on a registered object calls its
/// down callback, a touch that ends on it calls its up callback.
/// </summary>
public class IosTouches : MonoBehaviour {

	public delegate void TouchDelegate();

	Dictionary<GameObject, KeyValuePair<TouchDelegate, TouchDelegate>> registered = new Dictionary<GameObject, KeyValuePair<TouchDelegate, TouchDelegate>>();

	public void RegisterGameObjectForTouchEvents( GameObject go, TouchDelegate down, TouchDelegate up ) {
		registered[ go ] = new KeyValuePair<TouchDelegate, TouchDelegate>( down, up );
	}

	void Update() {
		if( Camera.main == null ) {
			return;
		}

		for( int i = 0; i < Input.touchCount; ++i ) {
			Touch touch = Input.GetTouch( i );
			if( touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Ended ) {
				continue;
			}

			RaycastHit hit;
			if( Physics.Raycast( Camera.main.ScreenPointToRay( touch.position ), out hit ) &&
				registered.ContainsKey( hit.collider.gameObject ) ) {
				KeyValuePair<TouchDelegate, TouchDelegate> callbacks = registered[ hit.collider.gameObject ];
				if( touch.phase == TouchPhase.Began ) {
					callbacks.Key();
				} else {
					callbacks.Value();
				}
			}
		}
	}
}
