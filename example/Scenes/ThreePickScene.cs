/*
 * Builds a three-pick bonus scene in code, runs one pick and prints what each place shows.
 * DigitFont makes a CustomFont whose glyphs are blank meshes named by their character. FontText
 * reads a drawn number back from the names of its glyph copies, so values can be checked without
 * rendering. Build hangs one chip under each of three helper objects and hands the helpers, chips,
 * texts, font and clips to a ThreePickFSM. Run starts it with three values, clicks the first chip
 * and polls Complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Scene "threepick": ThreePickFSM on its panel sprite, three chips (ButtonScripts) on three helper
// places, the "pick" / "picked" texts and the CustomFont its values are written in.
public sealed class ThreePickScene
{
	public ThreePickFSM threePick;
	public ButtonScript[] chips;

	/// <summary>A CustomFont of glyph objects 0-9 and x (blank meshes 40 wide), as the bonus scenes hold one.</summary>
	public static CustomFont DigitFont(Transform parent)
	{
		var fontGo = new GameObject("CustomFont");
		fontGo.transform.parent = parent;
		CustomFont font = fontGo.AddComponent<CustomFont>();
		// One glyph name per character of "0123456789x", in that order; numGlyphs is left empty,
		// so only the GameObject glyphs are given.
		font.glyphMap = "0123456789x".Select(c => c.ToString()).ToArray();
		font.numGlyphs = new SpriteGameObject[0];
		font.numGlyphGOs = font.glyphMap.Select(g =>
		{
			var glyph = new GameObject(g);
			glyph.transform.parent = fontGo.transform;
			// Vertices span x -20 to 20 and y -30 to 30, a 40 by 60 quad that matches
			// glyphGoHeight 60.
			glyph.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { new Vector3(-20, -30, 0), new Vector3(20, -30, 0), new Vector3(20, 30, 0), new Vector3(-20, 30, 0) } };
			glyph.AddComponent<MeshRenderer>();
			return glyph;
		}).ToArray();
		font.glyphGoHeight = 60;
		font.spaceWidth = 20;
		return font;
	}

	/// <summary>The text a CustomFont string object shows (its glyph copies in order), "" when none.</summary>
	public static string FontText(Transform parent)
	{
		// The last direct child named "number" is used, so the most recently drawn copy counts; a
		// null parent or no such child gives "".
		Transform number = parent == null ? null : parent.Cast<Transform>().LastOrDefault(t => t.name == "number");
		// Joins the first character of each child's name in child order, e.g. children named "1"
		// and "5" give "15".
		return number == null ? "" : string.Concat(number.Cast<Transform>().Select(g => g.name.Substring(0, 1)));
	}

	public static ThreePickScene Build()
	{
		var scene = new ThreePickScene();
		Host.LoadScene(() =>
		{
			var root = new GameObject("ThreePickRoot");
			CustomFont font = DigitFont(root.transform);
			scene.chips = new ButtonScript[3];
			var helpers = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				helpers[i] = new GameObject("ChipHelper" + i);
				helpers[i].transform.parent = root.transform;
				// Helpers sit at x -200, 0 and 200, and each chip is the only child of its helper.
				helpers[i].transform.localPosition = new Vector3((i - 1) * 200, 0, 0);
				SpriteGameObject chip = SpriteGameObject.CreateSpriteGameObject("SPINBUTTON");
				chip.name = "Chip" + i;
				chip.transform.parent = helpers[i].transform;
				scene.chips[i] = chip.gameObject.AddComponent<ButtonScript>();
			}
			SpriteGameObject pickText = SpriteGameObject.CreateSpriteGameObject("SYM1");
			SpriteGameObject notPickedText = SpriteGameObject.CreateSpriteGameObject("SYM2");
			SpriteGameObject panel = SpriteGameObject.CreateSpriteGameObject("SYM0");
			panel.name = "ThreePick";
			panel.transform.parent = root.transform;
			scene.threePick = panel.gameObject.AddComponent<ThreePickFSM>();
			scene.threePick.chipHelpers = helpers;
			scene.threePick.chips = scene.chips;
			scene.threePick.pickedText = pickText;
			scene.threePick.notPickedText = notPickedText;
			scene.threePick.customFont = font;
			scene.threePick.scaleUpAnimation = Host.AnimationClip("ScaleUp", 0.5f);
			scene.threePick.wooshSound = Host.AudioClip("woosh", 0.5f);
			scene.threePick.pickSound = Host.AudioClip("pick", 0.3f);
		});
		return scene;
	}

	public string Shown()
	{
		// A place reads "chip" while any ButtonScript under it has a visible sprite; otherwise it
		// reads the digits FontText finds there, or an empty string.
		return string.Join(", ", threePick.chipHelpers.Select((h, i) => "place " + i + ": " +
			(h.GetComponentsInChildren<ButtonScript>().Any(b => b.GetComponent<SpriteGameObject>().Visible) ? "chip" : FontText(h.transform))));
	}

	public static void Run()
	{
		Host.Reset();
		Host.Seed(1);
		ThreePickScene scene = Build();
		Host.Step(2);

		Console.WriteLine("[host] StartIt(8, 10, 15)");
		scene.threePick.StartIt(new List<int> { 8, 10, 15 });
		Host.Run(1f);
		// The values under the chips are read even while the chips still cover them.
		Console.WriteLine("[host] " + scene.Shown() + "; values under the chips: " + string.Join(" ", scene.threePick.chipHelpers.Select(h => FontText(h.transform))));
		ButtonScript chip = scene.chips[0];
		Console.WriteLine("[host] click " + chip.name + " (on " + chip.transform.parent.name + ")");
		Host.Click(chip.gameObject);
		Host.Step();
		Console.WriteLine("[host] GetPickIndex " + scene.threePick.GetPickIndex() + "; " + scene.Shown() + "; picked text shown: " + scene.threePick.pickedText.Visible);
		// After 2.1 s, RunUntil polls Complete with a 3 s limit, then 1.5 s more pass before
		// counting active chips and places still showing a value.
		Host.Run(2.1f);
		Console.WriteLine("[host] " + scene.Shown() + "; Complete " + scene.threePick.Complete());
		Host.RunUntil(() => scene.threePick.Complete(), 3f);
		Console.WriteLine("[host] Complete " + scene.threePick.Complete());
		Host.Run(1.5f);
		Console.WriteLine("[host] after completing: chips active " + scene.chips.Count(c => c.gameObject.activeSelf) + ", values shown " + scene.threePick.chipHelpers.Count(h => FontText(h.transform).Length > 0));
	}
}
