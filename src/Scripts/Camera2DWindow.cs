/*
 * Draws a yellow wire rectangle of desiredResolution size around the object in the editor view.
 */
using UnityEngine;

public class Camera2DWindow : MonoBehaviour {
	
	public Vector2 desiredResolution;
	
	
	public void  Start () {
	
	}
	
	public void  OnDrawGizmos () {
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube( transform.position, new Vector3( desiredResolution.x, desiredResolution.y) );
	}
}
