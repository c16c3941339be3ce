/*
 * Builds the wheel bonus scene in code and plays one bonus, printing where each wheel stops and
 * what it pays. Build hangs ten award and eight multiplier places under their centre objects and
 * builds the status screen's button and win meter. It hands these, with the clips and DigitFont's
 * font, to WheelFSM. Play starts the bonus and clicks the spin button. For each wheel it waits
 * until a place's first child plays "pop" and prints that place beside the one StopAt computes
 * from the centre's angle. It ends once BonusDone holds and prints credits times multiplier.
 */
using System;
using System.Linq;
using UnityEngine;

// Scene "wheel": WheelFSM with its credit wheel (ten award places) and multiplier wheel (eight), the wheel
// camera on its animated rig, the BonusStatusScreen with its spin button and win meter, the CustomFont the values are
// written in, a SoundMgr, a RandomMgr and ConfigMath (which gives the wheel its values and weights).
// The base game hands the bonus on through IBonus: Run does the same.
public sealed class WheelScene
{
	public WheelFSM wheel;
	public BonusStatusScreen status;
	public RandomMgr rng;

	static Transform[] Places(string name, int count, Transform parent)
	{
		// Children are named name0 up to name{count-1} and returned in index order, so an array
		// index is the place number that StopAt and Stopped report.
		return Enumerable.Range(0, count).Select(i =>
		{
			var place = new GameObject(name + i);
			place.transform.parent = parent;
			return place.transform;
		}).ToArray();
	}

	static SpriteGameObject Sprite(string image, string name, Transform parent)
	{
		SpriteGameObject sgo = SpriteGameObject.CreateSpriteGameObject(image);
		sgo.name = name;
		sgo.transform.parent = parent;
		return sgo;
	}

	public static WheelScene Build()
	{
		var scene = new WheelScene();
		Host.LoadScene(() =>
		{
			// SoundMgr, RandomMgr and ConfigMath are created without a parent, outside the
			// WheelBonus root.
			new GameObject("SoundMgr").AddComponent<SoundMgr>().sounds = new AudioClip[0];
			scene.rng = new GameObject("RandomMgr").AddComponent<RandomMgr>();
			new GameObject("ConfigMath").AddComponent<ConfigMath>();

			var root = new GameObject("WheelBonus");
			var rig = new GameObject("WheelCameraRig");
			rig.transform.parent = root.transform;
			Animation rigAnim = rig.AddComponent<Animation>();
			// The reset clip is registered by name, while the multiplier clip is the rig's default
			// clip.
			rigAnim.AddClip(Host.AnimationClip("Anime_WheelCamera_Reset", 0.1f), "Anime_WheelCamera_Reset");
			rigAnim.clip = Host.AnimationClip("Anime_WheelCamera_Multiplier", 0.75f);
			var cameraGo = new GameObject("WheelCamera");
			cameraGo.transform.parent = rig.transform;
			var awardCenter = new GameObject("WheelAwardCenter");
			awardCenter.transform.parent = root.transform;
			var multParent = new GameObject("WheelMultiplierParent");
			multParent.transform.parent = root.transform;
			multParent.AddComponent<Animation>().clip = Host.AnimationClip("MultiplierIntro", 1f);
			var multCenter = new GameObject("WheelMultiplierCenter");
			multCenter.transform.parent = multParent.transform;

			var statusGo = new GameObject("BonusStatusScreen");
			statusGo.transform.parent = root.transform;
			statusGo.AddComponent<Camera>();
			scene.status = statusGo.AddComponent<BonusStatusScreen>();
			scene.status.buttonBase = Sprite("SYM0", "ButtonBase", statusGo.transform);
			scene.status.button = Sprite("SPINBUTTON", "SpinButton", scene.status.buttonBase.transform).gameObject.AddComponent<ButtonScript>();
			scene.status.pickText = Sprite("SYM1", "PickText", statusGo.transform);
			scene.status.skullTransition = Sprite("SYM2", "SkullTransition", statusGo.transform);
			scene.status.princessTransition = Sprite("SYM3", "PrincessTransition", statusGo.transform);
			var meterGo = new GameObject("WinMeter");
			meterGo.transform.parent = statusGo.transform;
			meterGo.AddComponent<TextMesh>();
			scene.status.winMeter = meterGo.AddComponent<Bangup>();
			scene.status.winMeter.winMeter = true;

			scene.wheel = root.AddComponent<WheelFSM>();
			WheelFSM w = scene.wheel;
			w.wheelAwardCenter = awardCenter.transform;
			w.wheelAwardXfms = Places("Award", 10, awardCenter.transform);
			w.wheelMultiplierCenter = multCenter.transform;
			// Ten award places and eight multiplier places give StopAt steps of 36 and 45 degrees.
			w.wheelMultiplierXfms = Places("Multiplier", 8, multCenter.transform);
			w.wheelMultiplierParent = multParent.transform;
			w.wheelStopAnim = Host.AnimationClip("pop", 1f);
			w.awardFont = ThreePickScene.DigitFont(root.transform);
			w.wheelCamera = cameraGo.AddComponent<Camera>();
			w.statusScreen = scene.status;
			w.wheelLoopClip = Host.AudioClip("wheel_loop", 1f);
			w.wheelStopClip = Host.AudioClip("wheel_stop", 0.5f);
			w.musicClip = Host.AudioClip("wheel_music", 30f);
			w.blingClip = Host.AudioClip("bling", 0.5f);
			w.acc = 300f;
			w.maxVel = 400f;
			w.teaseVel = 60f;
		});
		return scene;
	}

	/// <summary>The place under the pointer of a wheel: the wheel turns by the place's angle (plus the offset) to show it.</summary>
	public static int StopAt(Transform center, int places, float offset)
	{
		// Subtracts the offset, divides by the step and rounds to the nearest place. C# % keeps
		// the sign, so adding places and taking % again wraps negatives. E.g. 8 places at 350 deg,
		// offset 0: 350 / 45 = 7.78 rounds to 8, and 8 % 8 = 0; an angle minus offset of -50 gives
		// -1.11, rounded to -1, and (-1 % 8 + 8) % 8 = 7.
		float step = 360f / places;
		return ((int)Math.Round((center.localEulerAngles.z - offset) / step) % places + places) % places;
	}

	string Stopped(string wheelName, Transform center, Transform[] places, float offset)
	{
		Host.RunUntil(() => places.Any(p => p.GetChild(0).GetComponent<Animation>().IsPlaying("pop")), 60f);
		// The popped place is the first one in array order whose first child is playing "pop".
		int popped = Array.FindIndex(places, p => p.GetChild(0).GetComponent<Animation>().IsPlaying("pop"));
		return "[host] " + wheelName + " stopped at " + center.localEulerAngles.z.ToString("0.0") + " deg: place " + StopAt(center, places.Length, offset) +
			" under the pointer, place " + popped + " pops, showing " + ThreePickScene.FontText(places[popped]);
	}

	public void Play(int numScatters, int betPerLine)
	{
		Console.WriteLine("[host] InitBonus(5, " + betPerLine + ", " + numScatters + "), StartBonus(0)");
		bool win;
		wheel.InitBonus(5, betPerLine, numScatters);
		wheel.StartBonus(0);
		Host.Run(0.5f);
		Console.WriteLine("[host] credit wheel: " + string.Join(" ", wheel.wheelAwardXfms.Select(p => ThreePickScene.FontText(p))) +
			"; multiplier wheel: " + string.Join(" ", wheel.wheelMultiplierXfms.Select(p => ThreePickScene.FontText(p))) + "; click the spin button");
		Host.Click(status.button.gameObject);
		Console.WriteLine(Stopped("credit wheel", wheel.wheelAwardCenter, wheel.wheelAwardXfms, 0f));
		// The credit win meter must finish banging, with 5 s passed as the limit, before the
		// multiplier wheel is awaited.
		Host.RunUntil(() => status.winMeter.DoneBanging(), 5f);
		Console.WriteLine("[host] win meter " + status.winMeter.GetComponent<TextMesh>().text);
		// Only the multiplier wheel's pointer uses innerWheelStopAngleOffset; the credit wheel is
		// read with offset 0.
		Console.WriteLine(Stopped("multiplier wheel", wheel.wheelMultiplierCenter, wheel.wheelMultiplierXfms, wheel.innerWheelStopAngleOffset));
		Host.RunUntil(() => wheel.BonusDone(out win), 10f);
		Console.WriteLine("[host] BonusDone: GetCreditsWon " + wheel.GetCreditsWon() + " x GetMultiplierWon " + wheel.GetMultiplierWon() +
			" = " + wheel.GetCreditsWon() * wheel.GetMultiplierWon());
	}

	public static void Run()
	{
		Host.Reset();
		Host.Seed(5);
		WheelScene scene = Build();
		Host.Step(2);
		// The RandomMgr is seeded from "wheel" after the first two steps and before the bonus is
		// started.
		scene.rng.SeedFromString("wheel");
		// Four scatters and a bet of 2 per line, with 5 as InitBonus's first argument.
		scene.Play(4, 2);
	}
}
