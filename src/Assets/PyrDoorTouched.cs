using UnityEngine;

public class PyrDoorTouched : MonoBehaviour
{

	public GameObject boxGO;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Forwards clicks on the door mesh to the box, which checks Touchable.
	/// </summary>
	void OnMouseDown()
	{
		boxGO.SendMessage("OnMouseDown");
	}
}
