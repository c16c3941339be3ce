using UnityEngine;

/// <summary>
/// Click only registers while Touchable; Start clears both flags, so an object starts unpicked and
/// locked.
/// </summary>
public class PickObjectTouch : MonoBehaviour {

	public bool picked;

	public bool touchable;
	public bool Touchable
	{
		get { return touchable; }
		set{touchable=value;}
	}


	public Renderer rend;
	void Awake()
	{
		rend = GetComponentInChildren<Renderer>();

	}

	// Use this for initialization
	void Start ()
	{
		touchable = false;
		picked = false;				
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnMouseDown()
	{
		if( Touchable)
		{
			picked = true;
		}
	}
}
