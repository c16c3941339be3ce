/*
 * Build creates the camera, sound pool, listener, sprites and spinner inside the callback given to
 * Host.LoadScene, then calls the other parts' builders. Fonts come before screens because the
 * summary screen uses the font. Run resets Host, sets the device model and editor flag, builds,
 * and steps one frame. It then runs each demonstration in a fixed order, and each prints through
 * Show. Fields such as soundMgr and the fonts are shared by all parts and are only set inside that
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Scene "pieces": the presentation pieces, each built as its Unity scene holds it and called as a game
// calls it. This part: the camera, the SoundMgr, the games' listener, sprites and textures; the other parts
// hold fonts and meters, sounds, screens and effects, buttons and device helpers.
public sealed partial class PiecesScene
{
	public SoundMgr soundMgr;
	public PiecesListener listener;
	public SpriteGameObject coin, panel;
	public AnimatedTexture2D spinner;

	public static PiecesScene Build()
	{
		var scene = new PiecesScene();
		Host.LoadScene(() =>
		{
			// The MainCamera tag is what lets Camera.main find this camera, for example for the
			// wheel scene's screen points.
			var cameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraGo.transform.position = new Vector3(0, 0, -100);
			Camera cam = cameraGo.AddComponent<Camera>();
			cam.orthographic = true;
			// An orthographic size is half the visible height in world units, so one unit matches
			// one pixel; a 768-pixel screen gives 384. Screen.height / 2 is integer division.
			cam.orthographicSize = Screen.height / 2;

			scene.soundMgr = new GameObject("SoundMgr").AddComponent<SoundMgr>();
			// Sounds, Meters and Screens later use these names, such as win, coin1, coin2 and
			// music, as they are listed here.
			scene.soundMgr.sounds = new[] { Host.AudioClip("win", 1f), Host.AudioClip("coin1", 0.5f), Host.AudioClip("coin2", 0.5f),
				Host.AudioClip("music", 20f), Host.AudioClip("splashfx", 1f), Host.AudioClip("base_feature_tornado_intro", 1f),
				Host.AudioClip("base_feature_tornado_loop", 2f) };
			scene.listener = new GameObject("GameListener").AddComponent<PiecesListener>();

			scene.coin = SpriteGameObject.CreateSpriteGameObject("COIN");
			// Created at y -500 as the SPINBUTTON sprite, then renamed Panel. Sprites uses it to
			// compare origin flags.
			scene.panel = SpriteGameObject.CreateSpriteGameObject("SPINBUTTON", new Vector3(0, -500, 0));
			scene.panel.name = "Panel";
			var spinnerGo = new GameObject("Spinner");
			spinnerGo.AddComponent<MeshRenderer>();
			scene.spinner = spinnerGo.AddComponent<AnimatedTexture2D>();
			scene.spinner._File = Resources.Load("BlankFrames.mng", typeof(TextAsset)) as TextAsset;

			// The builders run in this order: fonts first, because BuildScreens hands the summary
			// screen the font.
			scene.BuildFontsAndMeters(cameraGo);
			scene.BuildScreens();
			scene.BuildEffects();
			scene.BuildButtons(cameraGo);
		});
		return scene;
	}

	public static void Run()
	{
		Host.Reset();
		// Device model and editor flag are set before Build, so the pieces see them from load on.
		Host.DeviceModel = "Amazon KFTHWI";
		Host.IsEditor = false;
		PiecesScene scene = Build();
		// One frame lets the new components run their first frame before the demonstrations start.
		Host.Step();
		scene.Screens();
		scene.Effects();
		scene.Sprites();
		scene.Fonts();
		scene.Meters();
		scene.Sounds();
		scene.Buttons();
		scene.Device();
	}

	static void Show(string line)
	{
		Console.WriteLine("[host] " + line);
	}

	static string F(float v)
	{
		// Prints up to two decimals and drops trailing zeros: 1.5 gives "1.5", 2.0 gives "2" and
		// 0.333 gives "0.33". The current culture's decimal separator is used.
		return v.ToString("0.##");
	}

	// The mesh box of a sprite, in its own space.
	static string Box(SpriteGameObject sgo)
	{
		// Takes the minimum and maximum vertex x and y of the shared mesh. Corners at (-50,-25)
		// and (50,25) give "x -50..50, y -25..25".
		Vector3[] v = sgo.GetComponent<MeshFilter>().sharedMesh.vertices;
		return "x " + F(v.Min(p => p.x)) + ".." + F(v.Max(p => p.x)) + ", y " + F(v.Min(p => p.y)) + ".." + F(v.Max(p => p.y));
	}

	string Frames(int count)
	{
		string frames = "";
		for (int i = 0; i < count; i++)
		{
			Host.Step();
			// After each frame the coin's current frame is recorded, marked "(stopped)" once its
			// Animation no longer plays.
			frames += " " + coin.curFrame + (coin.anim.isPlaying ? "" : "(stopped)");
		}
		return frames;
	}

	public void Sprites()
	{
		Show("-- sprites");
		Show("sprite " + coin.name + ": " + coin.width + "x" + coin.height + ", frames " + string.Join(",", coin.animDesc[0].frameIndexes) +
			", showing " + coin.curFrame + ", clips " + string.Join(",", coin.anim.Cast<AnimationState>().Select(s => s.name)));
		foreach (SpriteGameObject.ESpriteImageOriginFlags flag in new[] { SpriteGameObject.ESpriteImageOriginFlags.ESIOF_UpperLeft,
			SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center, SpriteGameObject.ESpriteImageOriginFlags.ESIOF_LowerRight })
		{
			// Setting Flags changes the sprite's origin; the mesh box is printed after each
			// change.
			panel.Flags = flag;
			Show("sprite SPINBUTTON " + panel.width + "x" + panel.height + " origin " + flag + ": mesh " + Box(panel));
		}

		// Stopping first makes "base" start from its beginning.
		coin.anim.Stop();
		coin.anim.Play("base");
		Show("COIN playing \"base\" at 30 frames a second, frame each frame:" + Frames(7));
		// The new clip uses the third frame, then the second, of the first animation description,
		// so that description needs at least three frames.
		int[] flip = { coin.animDesc[0].frameIndexes[2], coin.animDesc[0].frameIndexes[1] };
		coin.CreateAnimation(flip, "flip", WrapMode.Once);
		// At half speed, each frame of "flip" should hold about twice as long as one played at
		// full speed.
		coin.anim["flip"].speed = 0.5f;
		coin.anim.Play("flip");
		Show("COIN playing \"flip\" made with CreateAnimation(" + flip[0] + "," + flip[1] + ") at half speed, each frame:" + Frames(5));

		var textures = new TextureMgr(SpriteGameObject.GetSpriteDatabase().textureDescriptionArray);
		int coin10 = textures.LookupIndex("coin 10");
		Show("TextureMgr: " + textures.TextureCount() + " textures; frames of \"coin\": " + string.Join(",", textures.GetFrames("coin")) +
			"; \"COIN 10\" is texture " + coin10 + ", " + textures.GetWidth(coin10) + "x" + textures.GetHeight(coin10));
		// Looking up a name with no texture throws, and the exception type is printed.
		try
		{
			textures.LookupIndex("dragon");
		}
		catch (Exception e)
		{
			Show("TextureMgr lookup of \"dragon\" refused: " + e.GetType().Name);
		}
		var script = Resources.Load("TextureDescription", typeof(ScriptableScript)) as ScriptableScript;
		int found;
		// found receives the index only when FindTexture returns true.
		bool has = script.FindTexture("GLYPHX", out found);
		Show("ScriptableScript.FindTexture(GLYPHX): " + has + " at " + found + "; FindTexture(dragon): " + script.FindTexture("dragon"));

		Show("AnimatedTexture2D " + spinner._File.name + ": " + spinner._FramesPerSecond + " frames a second");
		var shown = new List<string>();
		// For nine frames, the red channel of the texture's first pixel is recorded to show which
		// frame the spinner is on.
		for (int i = 0; i < 9; i++)
		{
			Host.Step();
			var tex = (Texture2D)spinner.GetComponent<Renderer>().sharedMaterial.mainTexture;
			shown.Add(tex.GetPixels32()[0].r.ToString());
		}
		Show("spinner texture (grey level of its pixel) each frame: " + string.Join(" ", shown));
	}
}

/// <summary>The games' side of the pieces' messages (what a game's object does with ButtonPressed, Tallyed...):
/// records and prints what it is sent.</summary>
public sealed class PiecesListener : MonoBehaviour, IMoveStartedCallBack
{
	/// <summary>
	/// Every message received is kept in order, as well as printed.
	/// </summary>
	public List<string> heard = new List<string>();

	void Hear(string what)
	{
		heard.Add(what);
		Console.WriteLine("[host] game listener got " + what + " at t=" + Time.time.ToString("0.00"));
	}

	void ButtonPressed(ButtonScript button)
	{
		// Private and called by name, the way Unity messages are; there is no direct call to it in
		// this code.
		Hear("ButtonPressed(" + button.name + ")");
	}

	void DenomPressed(DenomButton button)
	{
		Hear("DenomPressed(" + button.GetDenom() + ")");
	}

	void Tallyed(TallyUp tally)
	{
		Hear("Tallyed(" + tally.curScore + ")");
	}

	/// <summary>
	/// Public because IMoveStartedCallBack requires it.
	/// </summary>
	public void MoveStarted(SgoMove move)
	{
		Hear("MoveStarted(" + move.name + ")");
	}
}
