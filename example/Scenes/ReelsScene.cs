/*
 * Build makes the five reels, each initialised from a sprite that is destroyed right after. It
 * also makes the spin button and a ReelControl that is given that button and its sounds. Spin
 * seeds UnityEngine.Random, clicks the button, waits until every reel reports ReadyToSpin, then
 * reads each reel's centre symbol and samples reel 0's frame. Run does three spins with pauses in
 * between. The last one checks whether reel 0's centre symbol is lifted off and later put back.
 */
using System;
using System.Linq;
using UnityEngine;

// Scene "reels": five reels Reel0..Reel4 under one parent, a camera, ReelControl beside the reels with its
// five audio sources, and a spin button that ReelControl listens to.
public sealed class ReelsScene
{
	public ReelControl control;
	public ButtonScript spinButton;
	public ReelGameObject[] reels = new ReelGameObject[5];

	/// <summary>
	/// Eleven symbol names, SYM0 to SYM10, shared by all five reels.
	/// </summary>
	public static readonly string[] Strip = Enumerable.Range(0, 11).Select(i => "SYM" + i).ToArray();

	public static ReelsScene Build()
	{
		var scene = new ReelsScene();
		Host.LoadScene(() =>
		{
			var root = new GameObject("SlotRoot");
			var cameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraGo.transform.parent = root.transform;
			cameraGo.AddComponent<Camera>().orthographic = true;

			var reelsParent = new GameObject("Reels");
			reelsParent.transform.parent = root.transform;
			for (int i = 0; i < 5; i++)
			{
				var holder = new GameObject("Reel" + i);
				holder.transform.parent = reelsParent.transform;
				// (i - 2) * 210 places the reels at x -420, -210, 0, 210 and 420, centred on the
				// parent.
				holder.transform.localPosition = new Vector3((i - 2) * 210, 0, 0);
				var reelGo = new GameObject("ReelWheel");
				reelGo.transform.parent = holder.transform;
				ReelGameObject reel = reelGo.AddComponent<ReelGameObject>();
				reel.reelID = i;
				reel.spriteArray = Strip;
				reel.stopSound = Host.AudioClip("reelstop", 0.3f);
				SpriteGameObject reference = SpriteGameObject.CreateSpriteGameObject(Strip[0]);
				reel.Init(12, 3, reference);
				// The reference sprite is only needed for Init and is destroyed immediately
				// afterwards.
				UnityEngine.Object.DestroyImmediate(reference.gameObject);
				scene.reels[i] = reel;
			}

			SpriteGameObject button = SpriteGameObject.CreateSpriteGameObject("SPINBUTTON");
			button.name = "SpinButton";
			button.transform.parent = root.transform;
			scene.spinButton = button.gameObject.AddComponent<ButtonScript>();

			var controlGo = new GameObject("ReelControl");
			controlGo.transform.parent = reelsParent.transform;
			for (int i = 0; i < 5; i++)
			{
				// Five audio sources are added before ReelControl, on the same object.
				controlGo.AddComponent<AudioSource>();
			}
			scene.control = controlGo.AddComponent<ReelControl>();
			scene.control.spinButton = scene.spinButton;
			scene.control.ambientSound = Host.AudioClip("ambient", 30f);
			scene.control.spinSounds = new[] { Host.AudioClip("spin1", 1f), Host.AudioClip("spin2", 1f) };
			scene.control.bonusSound = Host.AudioClip("bonus", 2f);
			scene.control.bonusTrackSound = Host.AudioClip("bonustrack", 10f);
		});
		return scene;
	}

	public bool AllStopped()
	{
		// True when each reel is either ready to spin or done spinning.
		return reels.All(r => r.ReadyToSpin() || r.DoneSpinning());
	}

	public string Stops()
	{
		// Joins each reel's stop index at position 0, in reel order.
		return string.Join(",", reels.Select(r => r.GetStopAtIndex(0)));
	}

	/// <summary>Clicks spin with the engine's random generator seeded (ReelControl draws its stops from it), waits
	/// for the reels to stop and ReelControl to evaluate; returns the centre symbols as they stopped.</summary>
	public SpriteGameObject[] Spin(int seed)
	{
		Host.Seed(seed);
		Console.WriteLine("[host] click spin (UnityEngine.Random seed " + seed + ")");
		Host.Click(spinButton.gameObject);
		// Counts the reels that are not ready right after the click, that is, the reels that
		// started.
		Console.WriteLine("[host] reels spinning: " + reels.Count(r => !r.ReadyToSpin()) + " of 5");
		// Waits up to 10 s for every reel to be ready again.
		Host.RunUntil(() => reels.All(r => r.ReadyToSpin()), 10f);
		SpriteGameObject[] centre = reels.Select(r => r.GetGameObjectAtIndex(0)).ToArray();
		Console.WriteLine("[host] reels stopped at " + Stops() + " (" + string.Join(" ", centre.Select(c => c.name)) + ")");
		// reel 0's centre frame is taken first, then four more samples come, one per frame.
		string frames = " " + centre[0].curFrame;
		for (int i = 0; i < 4; i++)
		{
			Host.Step();
			frames += " " + centre[0].curFrame;
		}
		Console.WriteLine("[host] reel 0 centre symbol frame, then each frame after:" + frames);
		return centre;
	}

	public static void Run()
	{
		Host.Reset();
		ReelsScene scene = Build();
		Host.Step(2);

		scene.Spin(1);
		Host.Run(1f);

		scene.Spin(153);
		// The pause after seed 153 is longer, so whatever that spin starts can finish before the
		// next one.
		Host.Run(5.5f);

		// Index 0 is reel 0's centre symbol.
		SpriteGameObject lifted = scene.Spin(232)[0];
		Console.WriteLine("[host] bonus: " + lifted.name + " lifted off its reel: " + (lifted.transform.parent == null) +
			", rigidbody: " + (lifted.GetComponent<Rigidbody>() != null) + ", flipped copy: " + lifted.transform.GetChildCount());
		Host.Run(3.5f);
		// The same three checks are made again after 3.5 s.
		Console.WriteLine("[host] after the bonus: " + lifted.name + " back on its reel: " + (lifted.transform.parent != null) +
			", rigidbody: " + (lifted.GetComponent<Rigidbody>() != null) + ", flipped copy: " + lifted.transform.GetChildCount());
	}
}
