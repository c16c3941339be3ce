/*
 * Pools the RetriggerSpins displays: ShowRetrigger takes the next idle one from the queue, shows
 * it and marks it active, and Update returns each one whose playing flag has cleared to the back
 * of the queue. When every display is busy, the request is dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RetriggerController : MonoBehaviour {

	public RetriggerSpins[] retriggerObjects;

	Queue<RetriggerSpins> obQ;
	List<RetriggerSpins> activeObList;

	// Use this for initialization
	void Awake () {
		obQ = new Queue<RetriggerSpins>();
		activeObList = new List<RetriggerSpins>();	
		
		foreach( RetriggerSpins retrigger in retriggerObjects ) {
			obQ.Enqueue( retrigger );
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}

	public void ShowRetrigger( int numSpins ) {
		if( obQ.Count > 0 ) {
			RetriggerSpins retrigger = obQ.Dequeue();
			retrigger.ShowRetrigger( numSpins );
			activeObList.Add( retrigger );
		}
	}
	
	// Update is called once per frame
	void Update () {
		//check the active list
		if( activeObList.Count > 0 ) {
			// Finished displays are gathered first because removing from activeObList inside its
			// own foreach would throw.
			List<RetriggerSpins> dequeueList = new List<RetriggerSpins>();
			
			foreach( RetriggerSpins retrigger in activeObList ) {
				if( !retrigger.playing ) {
					dequeueList.Add( retrigger );
				}
			}
			
			if( dequeueList.Count > 0 ) {
				foreach( RetriggerSpins retrigger in dequeueList ) {
					activeObList.Remove( retrigger );
					obQ.Enqueue( retrigger );
				}
			}
		}
	}
}
