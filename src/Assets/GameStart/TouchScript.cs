/*
 * Relays a mouse press on this object's collider to registered listeners, calling each stored
 * method name on its GameObject through SendMessage with the stored parameter. Presses are ignored
 * until Enable(true). Only the first press is sent until mouse up or another Enable call clears
 * buttonPressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchScript : MonoBehaviour {


    /// <summary>
    /// Listener record pairing a target object with the message name and the argument sent to it.
    /// </summary>
    public struct SGameObjectMethod
    {
        GameObject gameObject;
        string methodName;
        object parameterValue;

        public SGameObjectMethod(GameObject go, string methodName, object parameterValue)
        {
            this.gameObject = go;
            this.methodName = methodName;
            this.parameterValue = parameterValue;
        }

        public GameObject GameObject { get { return gameObject; } }
        public string MethodName { get { return methodName; }}
        public object ParameterValue { get { return parameterValue ; } }
    }

	private bool buttonPressed;
	private bool touchesEnabled;

    private List<SGameObjectMethod> buttonListeners;

    public void AddListener(SGameObjectMethod gom)
    {
        Debug.LogWarning("Added listener");
        buttonListeners.Add(gom);
    }


    void Awake()
    {
    	buttonListeners = new List<SGameObjectMethod>();
    	buttonPressed = false;
    	touchesEnabled = false;
    }
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}


	public void Enable(bool enable)
	{
		touchesEnabled = enable;
		buttonPressed = false;
	}

	void OnMouseDown()
	{
		if ( !touchesEnabled )
			return;
		Debug.Log("MOUSE DOWN TOUCH" + gameObject.name);
		// Blocks repeated sends while the mouse is held down.
		if ( !buttonPressed )
		{
			Debug.Log("MOUSE DOWN TOUCH valid send " + gameObject.name);
			buttonPressed = true;

            foreach (SGameObjectMethod button in buttonListeners)
            {
                Debug.Log("button pressed sent!" + button.GameObject.name + ":" + button.MethodName + ":" + button.ParameterValue.ToString()); 
                button.GameObject.SendMessage(button.MethodName, button.ParameterValue);
            }
            
		}
	}

	void OnMouseUp()
	{
		if ( !touchesEnabled )
			return;
		if ( buttonPressed )
		{
			buttonPressed = false;
		}
	}

}
