using UnityEngine;
using CALRERACore;

public class TestRandom : MonoBehaviour {


    private CALRERARandom gen;
	// Use this for initialization
	void Start ()
    {
        gen = new CALRERARandom();	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Logs one value of gen.Range(-10, 10) every frame.
        Debug.Log("R=" + gen.Range(-10, 10));
        
	}
}
