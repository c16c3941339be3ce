/*
 * The builder wires the glyph fonts, win text and meters by setting each component's fields
 * directly, and is called from Build while the scene loads, so Fonts and Meters only work after
 * that. The sprite font set up here is shared: BonusTally writes its amounts with it, and the
 * summary screen gets it too. Fonts and Meters drive these pieces with Host frames and seconds and
 * print what they show through Show. Layout and Text read the children a font creates, taking each
 * glyph's character from its object's name.
 */
using System.Linq;
using UnityEngine;

// Scene "pieces", fonts and meters: a CustomFont of glyph sprites, one of glyph GameObjects, a
// DeluxFont text; a credits Bangup, a TallyUp, a BonusTally.
public sealed partial class PiecesScene
{
	/// <summary>
	/// font lays out glyph sprites and goFont lays out glyph GameObjects; the two are built as
	/// mirror images of each other.
	/// </summary>
	public CustomFont font, goFont;
	public DeluxFont delux;
	public Bangup credits;
	public TallyUp tally;
	public BonusTally bonusTally;

	void BuildFontsAndMeters(GameObject cameraGo)
	{
		var fontGo = new GameObject("DigitFont");
		font = fontGo.AddComponent<CustomFont>();
		// Turns each character into a one-character string, giving 11 entries: "0" to "9" and "X".
		// numGlyphs below is built from this same sequence, so index n of both arrays refers to
		// the same glyph.
		font.glyphMap = "0123456789X".Select(c => c.ToString()).ToArray();
		// Each glyph sprite is named "GLYPH" followed by its character and sits under fontGo, so
		// Layout and Text can read the character back at index 5 of the name.
		font.numGlyphs = font.glyphMap.Select(g => Glyph(fontGo, g)).ToArray();
		// The sprite font gets an empty list of glyph GameObjects, not a null one; goFont below
		// gets the opposite arrangement.
		font.numGlyphGOs = new GameObject[0];

		var goFontGo = new GameObject("DigitGoFont");
		goFont = goFontGo.AddComponent<CustomFont>();
		// Only the first ten entries, the digits 0 to 9, are kept; "X" is left out.
		goFont.glyphMap = font.glyphMap.Take(10).ToArray();
		goFont.numGlyphs = new SpriteGameObject[0];
		// Each glyph sprite is created, then only its GameObject is kept in the array.
		goFont.numGlyphGOs = goFont.glyphMap.Select(g => Glyph(goFontGo, g).gameObject).ToArray();
		// The height and space width are set only on goFont; Fonts checks the space width with the
		// string "7 7".
		goFont.glyphGoHeight = 60;
		goFont.spaceWidth = 20;

		var textGo = new GameObject("WinText");
		TextMesh text = textGo.AddComponent<TextMesh>();
		text.fontSize = 48;
		text.anchor = TextAnchor.MiddleCenter;
		delux = textGo.AddComponent<DeluxFont>();
		delux.textMesh = text;
		// Fonts later reads a child named "shadow:WinText" and prints its local position and
		// colour next to the main text.
		delux.shadowOffset = new Vector3(3, -3, 1);

		var creditsGo = new GameObject("CreditsMeter");
		// The TextMesh goes on before Bangup, and Meters reads the shown count back from it with
		// GetComponent.
		creditsGo.AddComponent<TextMesh>();
		credits = creditsGo.AddComponent<Bangup>();
		// A count to 250 at 100 a second takes 2.5 s. That is why Meters samples after 1 s and
		// then allows up to 5 s for DoneBanging.
		credits.creditsPerSeconds = 100;
		credits.bangLoop = Host.AudioClip("bang_loop", 1f);
		credits.bangEnd = Host.AudioClip("bang_end", 0.5f);

		var tallyGo = new GameObject("FreeSpinTally");
		tallyGo.AddComponent<TextMesh>();
		tally = tallyGo.AddComponent<TallyUp>();
		tally.unitsPerSecond = 10;
		tally.tallyLoop = Host.AudioClip("tally_loop", 1f);
		tally.tallyEnd = Host.AudioClip("tally_end", 0.5f);

		var bonusGo = new GameObject("BonusTally");
		// The MeshRenderer is what Meters reads through GetComponent<Renderer>().enabled to tell
		// whether the tally is visible.
		bonusGo.AddComponent<MeshRenderer>();
		Animation bonusAnim = bonusGo.AddComponent<Animation>();
		bonusAnim.clip = Host.AnimationClip("bonustally_in", 1f);
		// The clip is not started on load, so the animation-playing reading in Meters reflects
		// Show.
		bonusAnim.playAutomatically = false;
		bonusTally = bonusGo.AddComponent<BonusTally>();
		// BonusTally writes its amount with the sprite font, and Text reads it back from the child
		// named "number".
		bonusTally.bonusTallyFont = font;
		bonusTally.song = Host.AudioClip("bonus_song", 3f);
	}

	/// <summary>
	/// The font parameter is the GameObject the glyph is parented under, not the CustomFont
	/// component.
	/// </summary>
	static SpriteGameObject Glyph(GameObject font, string glyph)
	{
		SpriteGameObject sgo = SpriteGameObject.CreateSpriteGameObject("GLYPH" + glyph, false);
		sgo.transform.parent = font.transform;
		return sgo;
	}

	// What a CustomFont string shows: each glyph (sprite GLYPHn, or its copy; "space") with its place.
	public static string Layout(GameObject numGo)
	{
		// Lists the children in order as 'c'@x,y. c is the character at index 5 of a "GLYPH..."
		// name, and a space for any other name. For example, a child GLYPH1 at local (12.5, 0)
		// becomes '1'@12.5,0.
		return string.Join(" ", Enumerable.Range(0, numGo.transform.childCount).Select(i => numGo.transform.GetChild(i)).Select(t =>
			"'" + (t.name.StartsWith("GLYPH") ? t.name[5] : ' ') + "'@" + F(t.localPosition.x) + "," + F(t.localPosition.y)));
	}

	public static string Text(Transform parent)
	{
		Transform numGo = parent.Find("number");
		// Returns "(none)" when there is no "number" child. Otherwise it joins the sixth character
		// of each child's name in order, so children GLYPH3, GLYPH5, GLYPH0 give "350". Every
		// child name must be at least six characters long.
		return numGo == null ? "(none)" : new string(Enumerable.Range(0, numGo.childCount).Select(i => numGo.GetChild(i).name[5]).ToArray());
	}

	public void Fonts()
	{
		Show("-- fonts");
		GameObject number = font.CreateNum(120);
		Show("CustomFont sprites, CreateNum(120) centred: " + Layout(number));
		GameObject down = font.CreateString("42", 1f, CustomFont.EFontAlign.efa_top_down);
		Show("CustomFont sprites, \"42\" top-down: " + Layout(down));
		GameObject spaced = goFont.CreateString("7 7", 0.5f);
		Show("CustomFont GameObjects, \"7 7\" centred at scale 0.5: " + Layout(spaced) + "; char width " + goFont.GetCharWidth('7'));
		font.DeleteNum(number);
		font.DeleteNum(down);
		goFont.DeleteNum(spaced);
		// Unity's bool operator turns false once an object is destroyed. The step gives a destroy
		// that happens at the end of a frame its frame before the check.
		Host.Step();
		Show("DeleteNum: strings gone: " + (!number && !down && !spaced));

		delux.text = "BIG WIN";
		// Find returns null when there is no child of that name, and the GetComponent call would
		// then throw.
		TextMesh shadow = delux.transform.Find("shadow:WinText").GetComponent<TextMesh>();
		Color shadowColor = shadow.GetComponent<Renderer>().sharedMaterial.GetColor("_Color");
		Color textColor = delux.GetComponent<Renderer>().sharedMaterial.GetColor("_Color");
		Show("DeluxFont: text \"" + delux.textMesh.text + "\" size " + delux.textMesh.fontSize + " colour " + textColor.r + "," + textColor.g + "," + textColor.b +
			"; shadow \"" + shadow.text + "\" size " + shadow.fontSize + " at " + shadow.transform.localPosition + " colour " +
			shadowColor.r + "," + shadowColor.g + "," + shadowColor.b);
	}

	public void Meters()
	{
		Show("-- meters");
		TextMesh meter = credits.GetComponent<TextMesh>();
		credits.SetCurrentCredits(0);
		// Resetting to 0 first means the count runs the full 0 to 250 from a known start.
		credits.SetDesiredCredits(250);
		Host.Run(1f);
		Show("Bangup to 250 at 100 a second, after 1 s: \"" + meter.text + "\", " + credits.bangLoop.name + " playing: " + soundMgr.SoundPlaying("bang_loop"));
		float start = Time.time;
		Host.RunUntil(credits.DoneBanging, 5f);
		// The added 1 s is the second already run before start was taken, so the printed time
		// counts from SetDesiredCredits.
		Show("Bangup done after " + F(Time.time - start + 1f) + " s: \"" + meter.text + "\", " + credits.bangEnd.name + " playing: " + soundMgr.SoundPlaying("bang_end"));
		Host.Click(credits.gameObject);
		Show("click on the meter (dollars off): \"" + meter.text + "\"");
		credits.SetDesiredCredits(1000);
		// After only three frames the count is still partway; counting keeps that text so it can
		// be compared with the value after EndBangup.
		Host.Step(3);
		string counting = meter.text;
		credits.EndBangup();
		Show("Bangup to 1000: \"" + counting + "\" after 3 frames, EndBangup: \"" + meter.text + "\"");

		TextMesh tallyText = tally.GetComponent<TextMesh>();
		// The listener's Tallyed handler records the tally's curScore when it is sent.
		tally.AddListener(listener.gameObject);
		tally.SetDesiredScore(20, 2f);
		Host.Run(1f);
		Show("TallyUp to 20 in 2 s, after 1 s: \"" + tallyText.text + "\"");
		Host.RunUntil(tally.DoneTallying, 3f);
		Show("TallyUp done: \"" + tallyText.text + "\"");

		bonusTally.Show(350);
		// One frame lets Show take effect before the renderer, "number" child, song and animation
		// are read.
		Host.Step();
		Show("BonusTally.Show(350): visible " + bonusTally.GetComponent<Renderer>().enabled + ", shows " + Text(bonusTally.transform) +
			", song playing " + bonusTally.GetComponent<AudioSource>().isPlaying + ", animation playing " + bonusTally.GetComponent<Animation>().isPlaying);
		bonusTally.Hide();
		Host.Step();
		Show("BonusTally.Hide(): visible " + bonusTally.GetComponent<Renderer>().enabled + ", shows " + Text(bonusTally.transform) +
			", song playing " + bonusTally.GetComponent<AudioSource>().isPlaying);
	}
}
