/*
 * Build makes the camera, sound pool, random manager and wheel, with the spin button as a child of
 * the wheel, and sets the wheel's positions and speeds. Run first sets a target with SpinWheel and
 * then starts the wheel, once by clicking and once by swiping, waiting for BonusDone each time.
 * Shown turns the award centre's z angle into a position. Swipe moves the mouse along an arc over
 * the button and holds the press down on the wheel.
 */
using System;
using System.Linq;
using UnityEngine;

// Scene "simplewheel": WheelSimpleFSM with its wheel of twelve positions, a start-spin button, the
// camera its swipes are measured with, a SoundMgr and a RandomMgr.
public sealed class SimpleWheelScene
{
	public WheelSimpleFSM wheel;
	public ButtonScript spinButton;

	public static SimpleWheelScene Build()
	{
		var scene = new SimpleWheelScene();
		Host.LoadScene(() =>
		{
			var root = new GameObject("SimpleWheelRoot");
			var cameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
			cameraGo.transform.parent = root.transform;
			Camera cam = cameraGo.AddComponent<Camera>();
			cam.orthographic = true;
			// An orthographic size of 384 shows 768 world units from top to bottom.
			cam.orthographicSize = 384;
			new GameObject("SoundMgr").AddComponent<SoundMgr>().sounds = new[] { Host.AudioClip("wheel_sfx_beep", 0.1f), Host.AudioClip("KT_SFX_ONESHOT", 0.5f) };
			new GameObject("RandomMgr").AddComponent<RandomMgr>();

			var wheelGo = new GameObject("WheelSimple");
			wheelGo.transform.parent = root.transform;
			var center = new GameObject("WheelAwardCenter");
			center.transform.parent = wheelGo.transform;
			SpriteGameObject button = SpriteGameObject.CreateSpriteGameObject("SPINBUTTON");
			button.name = "SpinButton";
			button.transform.parent = wheelGo.transform;
			button.transform.localPosition = new Vector3(0, -250, 0);
			scene.spinButton = button.gameObject.AddComponent<ButtonScript>();

			scene.wheel = wheelGo.AddComponent<WheelSimpleFSM>();
			scene.wheel.wheelAwardCenter = center.transform;
			// The twelve positions are the enum values 0 to 11 in order, so the index into
			// wheelSyms is the enum value.
			scene.wheel.wheelSyms = Enumerable.Range(0, 12).Select(i => (WheelSimpleFSM.EWheelPosition)i).ToArray();
			scene.wheel.wheelSpinSigns = new Renderer[0];
			scene.wheel.startSpinButton = scene.spinButton;
			scene.wheel.acc = 300f;
			scene.wheel.maxVel = 400f;
			scene.wheel.teaseVel = 60f;
		});
		return scene;
	}

	/// <summary>The position under the pointer: the wheel turns clockwise by the position's angle to show it.</summary>
	public WheelSimpleFSM.EWheelPosition Shown()
	{
		// Twelve positions give 30 degrees each. A z of 152 gives 5.07, which rounds to 5. A z of
		// 350 gives 11.67, which rounds to 12, and 12 modulo 12 wraps to 0.
		float step = 360f / wheel.wheelSyms.Length;
		int index = (int)Math.Round(wheel.wheelAwardCenter.localEulerAngles.z / step) % wheel.wheelSyms.Length;
		return wheel.wheelSyms[index];
	}

	/// <summary>A swipe over the top of the button from left to right, arcDegrees in the given seconds.</summary>
	public void Swipe(float arcDegrees, float seconds)
	{
		Vector3 pivot = Camera.main.WorldToScreenPoint(spinButton.transform.position);
		// At least one frame is used. At a 1/60 s frame time, 0.2 s gives 12 frames.
		int frames = Math.Max(1, (int)Math.Round(seconds / Host.FrameTime));
		// The angle runs counter-clockwise from screen +x, 150 pixels around the button. With a
		// 90-degree arc the swipe goes from 135 down to 45, which is over the top from left to
		// right.
		float start = 90f + arcDegrees / 2;
		Func<float, Vector3> at = a => pivot + new Vector3(150f * Mathf.Cos(a * Mathf.Deg2Rad), 150f * Mathf.Sin(a * Mathf.Deg2Rad), 0);
		Host.MousePosition = at(start);
		// The press goes to the wheel's object, not the button's, and one frame passes before any
		// move.
		Host.MouseDown(wheel.gameObject);
		Host.Step();
		for (int i = 1; i <= frames; i++)
		{
			// Frame i moves i/frames of the arc, so the last frame ends exactly at start minus
			// arcDegrees.
			Host.MousePosition = at(start - arcDegrees * i / frames);
			Host.Step();
		}
		// Release is followed by one frame.
		Host.MouseUp(wheel.gameObject);
		Host.Step();
	}

	public void WaitForStop()
	{
		// Waits up to 60 s for BonusDone, then prints the angle and the position Shown reads from
		// it.
		Host.RunUntil(() => wheel.BonusDone(), 60f);
		Console.WriteLine("[host] wheel stopped at " + wheel.wheelAwardCenter.localEulerAngles.z.ToString("0.0") + " deg: " + Shown());
	}

	public static void Run()
	{
		Host.Reset();
		// The seed is set before Build, so the wheel's random draws repeat from run to run.
		Host.Seed(7);
		SimpleWheelScene scene = Build();
		Host.Step(2);

		Console.WriteLine("[host] SpinWheel(EWP_5), click the spin button");
		scene.wheel.SpinWheel(WheelSimpleFSM.EWheelPosition.EWP_5);
		Host.Step(2);
		Host.Click(scene.spinButton.gameObject);
		scene.WaitForStop();
		Host.Run(1.5f);

		Console.WriteLine("[host] SpinWheel(EWP_9), a slow drag (90 deg in 1 s), then a fast swipe (150 deg in 0.2 s)");
		scene.wheel.SpinWheel(WheelSimpleFSM.EWheelPosition.EWP_9);
		Host.Step(2);
		scene.Swipe(90f, 1f);
		// The angle is captured right after the slow drag, before the extra second, so the two
		// readings can be compared.
		string dragged = scene.wheel.wheelAwardCenter.localEulerAngles.z.ToString("0.0");
		Host.Run(1f);
		Console.WriteLine("[host] the slow drag turned the wheel to " + dragged + " deg; 1 s later it is at " +
			scene.wheel.wheelAwardCenter.localEulerAngles.z.ToString("0.0") + " deg (no spin)");
		scene.Swipe(150f, 0.2f);
		scene.WaitForStop();
	}
}
