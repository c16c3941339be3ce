using UnityEngine;

public class RevealObject : MonoBehaviour {

	public Renderer rend;
	
	// Use this for initialization
	void Awake () {
		// Takes the first Renderer on this object or its children, replacing any value assigned in
		// the inspector.
		rend = GetComponentInChildren<Renderer>();
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
