/*
 * Drives a rainbow colour effect through global shader values and shader swaps. Update feeds the
 * object's x into _worldX1 whenever it moves while tracking is on. EffectEnable sets _minSat and
 * swaps between rainbow and unlit shaders on the listed materials and on tagged renderers. It also
 * plays or stops the Animation. FadeOffEffect raises _minSat over several frames before switching
 * the shaders back to unlit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TornadoShaderUpdate : MonoBehaviour 
{
	public Shader rainbowShader;			// for setting off and on the rainbow shader
	public Shader rainbowTransShader;
	public Shader unlitShader;
	public Shader unlitTransShader;
	public Material[] rainbowTransMaterials;

	private Renderer[] rainbowRenderers;
	private Renderer[] rainbowTransRenderers;
	private Vector3 oldPos;
	private bool effect;
	private bool track = true;

	public void Track(bool trk) { track = trk; }

	// find all the objects marked rainbow or rainbow_trans
	void FindRainbowObjects()
	{
		// Tagged objects are gathered once, at Start, so objects tagged later are not switched by
		// FlipShaders.
		GameObject[] robjs = GameObject.FindGameObjectsWithTag("RAINBOW");
		GameObject[] rtobjs = GameObject.FindGameObjectsWithTag("RAINBOW_TRANS");
		
		List<Renderer> rends = new List<Renderer>();
		foreach( GameObject obj in robjs )
		{
			rends.Add(obj.GetComponent<Renderer>());
		}
		rainbowRenderers = rends.ToArray();
		rends.Clear();

		foreach( GameObject obj in rtobjs )
		{
			rends.Add(obj.GetComponent<Renderer>());
		}
		rainbowTransRenderers = rends.ToArray();
		rends.Clear();
	}

	void Awake() 
	{
		if( unlitShader == null )
			unlitShader = Shader.Find("Unlit/Texture");
		if( unlitTransShader == null )
			unlitTransShader = Shader.Find("Unlit/Transparent");
	}

	// Use this for initialization
	void Start () 
	{
		FindRainbowObjects();
		oldPos = this.transform.position;
		EffectEnable(false);
	}

	// Update is called once per frame
	void Update () 
	{
		if( oldPos != this.transform.position && track ) 
		{
			Shader.SetGlobalFloat("_worldX1", this.transform.position.x);
			oldPos = this.transform.position;
		}
	}
	
	public void EffectEnable(bool en)
	{
		effect = en;
		// Any running fade is cancelled, so an explicit enable or disable always wins over
		// FadeOffRoutine.
		StopAllCoroutines();
		Shader.SetGlobalFloat("_minSat", en ? 0.1f : 1f);
		if( !en )
		{
			FlipShaders(false);
			GetComponent<Animation>().Stop();
		}
		else
		{
			FlipShaders(true);
			GetComponent<Animation>().Play();
		}
	}

	public void FadeOffEffect()
	{
		if( effect ) 
		{
			StartCoroutine( FadeOffRoutine() );
		}
	}

	IEnumerator FadeOffRoutine()
	{
		float val = 0.1f;
		// One step of 0.025 per frame from 0.1 reaches 1 after about 36 frames, and then 1 is set
		// exactly.
		while( val < 1f ) 
		{
			val += .025f;
			Shader.SetGlobalFloat("_minSat", val);
			yield return true;
		}
		Shader.SetGlobalFloat("_minSat", 1f);
		FlipShaders(false);
		effect = false;
	}

	private void FlipShaders(bool rainbow)
	{
		foreach( Material mat in rainbowTransMaterials )
		{
			mat.shader = rainbow ? rainbowTransShader : unlitTransShader;
		}

		foreach( Renderer rend in rainbowRenderers )
		{
			Shader shader = rainbow ? rainbowShader : unlitShader;
			// Changing sharedMaterial switches the shader for every renderer that uses that
			// material, not just this one.
			rend.sharedMaterial.shader = shader;
		}

		foreach( Renderer rend in rainbowTransRenderers )
		{
			Shader shader = rainbow ? rainbowTransShader : unlitTransShader;
			rend.sharedMaterial.shader = shader;
		}
	}
}
