using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Scene "pyramid": a row of three pyramid boxes (PyrBoxTouched) with their two doors (PyrDoorTouched),
// the "attach" node their award is pushed out on, an OutcomeFSM per box and the CustomFont awards are written in.
// The pyramid game that deals the boxes is not in src/: Run calls the boxes as it would.
public sealed class PyramidScene
{
	public PyrBoxTouched[] boxes = new PyrBoxTouched[3];
	public GameObject[] doors = new GameObject[3];
	public OutcomeFSM[] outcomes = new OutcomeFSM[3];
	public CustomFont font;
	public GameObject creditAwardPrefab, poopPrefab;

	public static PyramidScene Build()
	{
		var scene = new PyramidScene();
		Host.LoadScene(() =>
		{
			var root = new GameObject("Pyramid");
			scene.font = ThreePickScene.DigitFont(root.transform);
			scene.creditAwardPrefab = new GameObject("CreditAward");
			Animation scaleIn = scene.creditAwardPrefab.AddComponent<Animation>();
			scaleIn.clip = Host.AnimationClip("CreditScaleIn", 0.5f);
			scene.poopPrefab = new GameObject("Poop");
			scene.poopPrefab.AddComponent<MeshRenderer>().sharedMaterial = new Material(new Shader { name = "Unlit/Texture" });
			for (int k = 0; k < 3; k++)
			{
				var boxGo = new GameObject("Box_0_0_" + k);
				boxGo.transform.parent = root.transform;
				// Boxes sit at x -3, 0 and 3.
				boxGo.transform.localPosition = new Vector3((k - 1) * 3, 0, 0);
				boxGo.AddComponent<Animation>().AddClip(Host.AnimationClip("door_open", 1f), "door_open");
				foreach (string side in new[] { "LeftDoor", "RightDoor" })
				{
					var door = new GameObject(side);
					door.transform.parent = boxGo.transform;
					door.AddComponent<MeshRenderer>();
					door.AddComponent<BoxCollider>();
					door.AddComponent<PyrDoorTouched>().boxGO = boxGo;
					// Keeps the first door made, LeftDoor, as the box's door. Run clicks it as
					// "the left door".
					scene.doors[k] = scene.doors[k] ?? door;
				}
				var attach = new GameObject("attach");
				attach.transform.parent = boxGo.transform;
				Animation push = attach.AddComponent<Animation>();
				push.clip = Host.AnimationClip("AwardPushOut", 0.5f);
				push.AddClip(push.clip, "AwardPushOut");
				scene.boxes[k] = boxGo.AddComponent<PyrBoxTouched>();
				scene.boxes[k].k = k;
				scene.outcomes[k] = new GameObject("Outcome" + k).AddComponent<OutcomeFSM>();
			}
		});
		return scene;
	}

	public readonly List<string> calls = new List<string>();

	/// <summary>Deals the row as the pyramid game does: each box gets its outcome and award, the callbacks (a pick makes
	/// the other boxes untouchable and shows the award) and is reset; a frame later the boxes can be touched.</summary>
	public void Deal(int[] values)
	{
		for (int k = 0; k < 3; k++)
		{
			PyrBoxTouched box = boxes[k];
			// Each deal gives every outcome fresh prefabs and a new greyed material.
			outcomes[k].SetTextAndAwardPrefabs(font, creditAwardPrefab, new GameObject[0], poopPrefab, poopPrefab, null, new Material(new Shader { name = "Greyed" }), null, null);
			box.Outcome = outcomes[k];
			// values needs at least three entries.
			box.Outcome.OutcomeValue = values[k];
			// A pick makes every box untouchable, then shows the award of the box whose index kk
			// the callback passes.
			box.callbackPicked = (i, j, kk) =>
			{
				calls.Add("callbackPicked(" + i + "," + j + "," + kk + ")");
				foreach (PyrBoxTouched b in boxes) b.Touchable = false;
				boxes[kk].showAward = true;
			};
			box.callbackDone = (i, j, kk) => calls.Add("callbackDone(" + i + "," + j + "," + kk + ")");
			box.Reset();
		}
		// The boxes become touchable only a frame after Reset.
		Host.Step();
		foreach (PyrBoxTouched b in boxes) b.Touchable = true;
	}

	public string Award(int k)
	{
		return ThreePickScene.FontText(outcomes[k].textOb.transform);
	}

	public static void Run()
	{
		Host.Reset();
		PyramidScene scene = Build();
		Host.Step(2);

		Console.WriteLine("[host] deal the row: awards 50, 250, 100");
		scene.Deal(new[] { 50, 250, 100 });
		Console.WriteLine("[host] click the left door of box 1");
		Host.Click(scene.doors[1]);
		// The wait is capped at 3 s.
		Host.RunUntil(() => scene.boxes[1].Done, 3f);
		Host.Step(2);
		Console.WriteLine("[host] " + string.Join(", ", scene.calls) + "; box 1 Done " + scene.boxes[1].Done + ", award shown " + scene.Award(1) +
			", doors shown " + scene.doors[1].GetComponent<Renderer>().enabled + ", other boxes Done " + scene.boxes[0].Done + " " + scene.boxes[2].Done);

		Console.WriteLine("[host] click box 0's door after the pick (not touchable), then reveal the others");
		// After the pick every box is untouchable. The call count printed afterwards shows whether
		// this click added one.
		Host.Click(scene.doors[0]);
		scene.boxes[0].DoReveal();
		scene.boxes[2].DoReveal();
		Host.Step(3);
		Console.WriteLine("[host] calls " + scene.calls.Count + "; revealed: " + string.Join(", ", Enumerable.Range(0, 3).Select(k => "box " + k + " " + scene.Award(k) + " Done " + scene.boxes[k].Done)));
	}
}
