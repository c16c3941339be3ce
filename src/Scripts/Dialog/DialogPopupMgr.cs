/*
 * Shows timed text popups, each made of a background, a text mesh and a shadow text mesh. DoDialog
 * pushes a new popup onto a stack and restarts one checking coroutine. Every quarter second that
 * coroutine destroys expired popups and pops expired ones off the top, and it ends once the stack
 * is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogPopup {
	public GameObject bg;
	public TextMesh tm;
	public TextMesh tmShadow;
	public float timeToKill;

	public DialogPopup() {
		bg = null;
		tm = null;
		tmShadow = null;
		timeToKill = 0.0f;
	}

	/// <summary>
	/// Each reference is tested with Unity's object bool, so one that is null or already destroyed
	/// is skipped.
	/// </summary>
	public void Destroy() {
		if ( bg ) {
			GameObject.Destroy( bg );
		}
		if ( tm ) {
			GameObject.Destroy( tm );
		}
		if ( tmShadow ) {
			GameObject.Destroy( tmShadow );
		}
	}
}

public class DialogPopupMgr : MonoBehaviour {

	Stack<DialogPopup> dialogStack = new Stack<DialogPopup>();
	public GameObject bgPrefab;
	public TextMesh tmPrefab;
	public TextMesh tmShadowPrefab;
	public Vector3 dialogOffset = Vector3.zero;

	public void DoDialog( string msg, Vector3 basePos, float timeout ) {
		DialogPopup dp = new DialogPopup();
		dialogStack.Push( dp );

		dp.bg = (GameObject)Instantiate( bgPrefab );
		dp.tm = (TextMesh)Instantiate( tmPrefab );
		dp.tmShadow = (TextMesh)Instantiate( tmShadowPrefab );

		dp.tmShadow.transform.parent = dp.bg.transform;
		// The shadow sits at z -1 and the text at -2, so the text renders in front of it, and the
		// shadow is shifted 4 right and 4 down.
		dp.tmShadow.transform.localPosition = new Vector3( 0.0f, 0.0f, -1.0f ) + Vector3.right * 4.0f + Vector3.down * 4.0f;
		dp.tm.transform.parent = dp.bg.transform;
		dp.tm.transform.localPosition = new Vector3( 0.0f, 0.0f, -2.0f );

		dp.tmShadow.text = msg;
		dp.tm.text = msg;
		dp.tm.anchor = TextAnchor.MiddleCenter;
		dp.tmShadow.anchor = TextAnchor.MiddleCenter;
		// Count already includes this popup, so the first one sits one dialogOffset from basePos,
		// the second two, and so on.
		dp.bg.transform.position =  basePos + dialogOffset * dialogStack.Count;
		dp.timeToKill = Time.time + timeout;
		dp.tmShadow.gameObject.active = dp.tm.gameObject.active = dp.bg.active = true;
		dp.bg.GetComponent<Renderer>().enabled = true;
		// Stopping everything first means only one checking routine runs at a time.
		StopAllCoroutines();
		StartCoroutine( ManageDialogRoutine() );
	}

	IEnumerator ManageDialogRoutine() {
		while ( true ) {
			yield return new WaitForSeconds( 0.25f );
			foreach ( DialogPopup old in dialogStack ) {
				if ( Time.time > old.timeToKill ) {
					old.Destroy();
				}
			}
			// Popping stops at the first unexpired popup from the top, so expired ones beneath it
			// stay on the stack until the ones above them expire.
			while ( dialogStack.Count > 0 && Time.time > dialogStack.Peek().timeToKill ) {
				dialogStack.Pop().Destroy();
			}
			if ( dialogStack.Count == 0 ) {
				break;
			}
		}
	}
}
