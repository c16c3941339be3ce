/*
 * While active, each frame emits rate single particles, moving the system along the pts polyline
 * each time. t advances by tDelta per particle and wraps at 1. Scaling t by four picks one of four
 * segments, so pts needs five points.
 */
using UnityEngine;

public class ParticleBoxTracer : MonoBehaviour {
	
	public ParticleSystem particleSystem;
	
	public bool active;
	
	public float tDelta = 0.05f;
	public float t;
	private Vector3[] pts;
	
	public int rate=10;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if(active)
			EmitParticles();
	}
	
	private void EmitParticles()
	{
		for(int i=0; i<rate; i++)
		{
			float tEx = t*4.0f;
			
			int i0 = (int)tEx;
			
			Vector3 v = Vector3.Lerp(pts[i0], pts[i0+1], tEx-(float)i0);
			
			particleSystem.transform.position=v;
			particleSystem.Emit(1);
			
			t+=tDelta;
			if(t>=1.0f)
			{
				t-=1.0f;
			}
		}
	}
	
	public void StartParticles(Vector3[] pts)
	{
		this.pts = pts;
		
		active=true;
	}

	public void StopParticles()
	{
		active=false;
	}
}
