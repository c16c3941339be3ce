/*
 * Plays a frame animation on the object's renderer. Start loads frames only when the TextAsset
 * name ends in .mng, decoding each frame through CMngLoader into a Texture2D. Update then picks a
 * frame from elapsed game time.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class AnimatedTexture2D : MonoBehaviour {

	public enum ANIM_FORMAT
	{
		MNG = 0,
		DEFAULT = 1
	};
	
	public TextAsset _File;

	public int _FramesPerSecond;

	ANIM_FORMAT mAnimFormat;

	List<Texture2D> mFrames;

	CMngLoader mLoader;
	public void Start () {
		if (_File == null) {
			Debug.LogError("Animation Resource not found");
			return;
		}
		mAnimFormat = GetAnimFormat(_File.name);
		if (mAnimFormat == ANIM_FORMAT.MNG) {
			LoadMNGFile(_File);
		}
	}

	public void LoadMNGFile(TextAsset file) {
		Stream fs = new MemoryStream(file.bytes);
		mLoader = new CMngLoader();
		mLoader.Load(fs);
		mFrames = new List<Texture2D>();
		for (int i = 0; i < mLoader.NumFrames; ++i) {
			MemoryStream ms = mLoader.ToStream(i);
			// The 4×4 size is only a starting size, since LoadImage resizes the texture to the
			// decoded image.
			Texture2D tex = new Texture2D(4, 4);
			tex.LoadImage(ms.GetBuffer());
			mFrames.Add(tex);
		}
		// Overwrites the Inspector frame rate with the rate read from the file.
		_FramesPerSecond = mLoader.FramesPerSecond;
	}

	public void Update () {
		if (GetComponent<Renderer>() != null && mFrames != null && mFrames.Count > 0) {
			// For example, at Time.time 2.5 s, 10 fps and 8 frames: 25 % 8 shows frame 1.
			int index = (int)(Time.time*_FramesPerSecond) % mFrames.Count;
			GetComponent<Renderer>().material.mainTexture = mFrames[index];
		}
	}

	public ANIM_FORMAT GetAnimFormat(string name) {
		// The comparison is case-sensitive, and a DEFAULT format loads no frames, so nothing
		// plays.
		if (Path.GetExtension(name)==".mng"){
			return ANIM_FORMAT.MNG;
		}
		return ANIM_FORMAT.DEFAULT;
	}
}
