/*
 * Exercises the game's presentation pieces inside one built scene: sprites and their database,
 * animated textures, fonts, meters, sounds, screens, effects, buttons and device helpers. The
 * constructor builds PiecesScene and steps a frame so the pieces have started before any test
 * reads them. Tests then move time on with Host.Step, Host.Run and Host.RunUntil and read what the
 * pieces leave on meshes, renderers, text and audio sources. A listener in the scene records each
 * message it receives as a string, so callbacks are checked by comparing that list, and random
 * choices are fixed with Host.Seed first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The presentation pieces through the scene "pieces": one test per piece group, then the rules they rest on.
public class PiecesTests : HostTest
{
	readonly PiecesScene scene;

	public PiecesTests()
	{
		scene = PiecesScene.Build();
		Host.Step();
	}

	static float[] Xs(Vector3[] v)
	{
		// Bounding box of the vertices, as min x, max x, min y, max y.
		return new[] { v.Min(p => p.x), v.Max(p => p.x), v.Min(p => p.y), v.Max(p => p.y) };
	}

	static int Popups()
	{
		// Popups are counted by the name Unity gives an instantiated copy of DialogText.
		return UnityEngine.Object.FindSceneObjectsOfType(typeof(TextMesh)).Count(t => t.name == "DialogText(Clone)");
	}

	static int Texture(string name)
	{
		// The found flag is ignored; only the index is returned.
		SpriteGameObject.GetSpriteDatabase().FindTexture(name, out int index);
		return index;
	}

	static string[] Shown(Component root)
	{
		return root.GetComponentsInChildren<MeshRenderer>().Where(r => r.enabled).Select(r => r.name).ToArray();
	}

	[Fact]
	public void SpritesComeFromTheDatabaseAndCreateAnimationPlaysTheirFramesThroughEvents()
	{
		SpriteGameObject coin = scene.coin;
		// COIN 10 comes after COIN 2, so frames are ordered by their number, not as text.
		int[] coinFrames = { Texture("COIN 1"), Texture("COIN 2"), Texture("COIN 10") };
		Assert.Equal(coinFrames, coin.animDesc[0].frameIndexes);
		Assert.Equal(new[] { 64, 64 }, new[] { coin.width, coin.height });
		scene.panel.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_LowerRight;
		// With the lower-right origin the mesh spans x -120 to 0 and y 0 to 80, putting the
		// panel's lower-right corner at the object's origin.
		Assert.Equal(new[] { -120f, 0f, 0f, 80f }, Xs(scene.panel.GetComponent<MeshFilter>().sharedMesh.vertices));

		coin.CreateAnimation(new[] { coinFrames[2], coinFrames[1] }, "flip", WrapMode.Once);
		coin.anim["flip"].speed = 0.5f;
		coin.anim.Play("flip");
		List<int> FramesOver(int count)
		{
			var frames = new List<int>();
			for (int i = 0; i < count; i++)
			{
				Host.Step();
				frames.Add(coin.curFrame);
			}
			return frames;
		}
		// At half speed the second frame is held; with WrapMode.Once it stays showing and the
		// animation stops.
		Assert.Equal(new[] { coinFrames[2], coinFrames[1], coinFrames[1], coinFrames[1] }, FramesOver(4));
		Assert.False(coin.anim.isPlaying);

		// the database's base clip at the game's 30 frames a second: each frame in turn, one frame each
		coin.anim.Play("base");
		Assert.Equal(new[] { coinFrames[1], coinFrames[2], coinFrames[0], coinFrames[1], coinFrames[2], coinFrames[0] }, FramesOver(6));

		var script = (ScriptableScript)Resources.Load("TextureDescription", typeof(ScriptableScript));
		Assert.True(script.FindTexture("GLYPHX", out int index));
		Assert.Equal("GLYPHX", script.textureDescriptionArray[index].TextureName);
		// This FindTexture matches with case, unlike TextureMgr.LookupIndex below.
		Assert.False(script.FindTexture("glyphx"));
	}

	[Fact]
	public void GroupedAnimationsKeepEachRootOnceAndEveryTextureIsPacked()
	{
		Func<string, int, AnimDesc> desc = (name, frame) => new AnimDesc(name, new[] { frame }, new[] { Host.AnimationClip(name.ToLower(), 0.1f) });
		var db = new SpriteDatabase { textureDescriptionArray = SpriteGameObject.GetSpriteDatabase().textureDescriptionArray,
			animDescriptionArray = new[] { desc("HERO_IDLE", 0), desc("HERO_WIN", 1), desc("HERO_LOSE", 2), desc("COIN", 3) } };
		// The three HERO_ names share a root and form a set of three; COIN forms its own set of
		// one.
		Assert.Equal(new[] { 3, 1 }, db.GetAnimDescRootSet().Select(set => set.Count));

		var hero = new GameObject("hero").AddComponent<SpriteGameObject>();
		hero.spriteDatabase = db;
		hero.imageName = "HERO_IDLE";
		hero.groupAnimations = true;
		// With groupAnimations set, ReInit loads every clip in the image's root set, not only
		// HERO_IDLE's.
		hero.ReInit(true);
		Assert.Equal(new[] { "hero_idle", "hero_win", "hero_lose" }, hero.anim.Cast<AnimationState>().Select(s => s.name));

		var sun = new TextureDesc { textureName = "SUN", dimension = new Vector2(16, 16), texture = new Texture2D(16, 16) };
		Assert.Single(new SpriteDatabase { textureDescriptionArray = new[] { sun } }.AtlasTextures()[TextureFormat.RGBA32]);
	}

	[Fact]
	public void AnimatedTexture2DCyclesTheRenderersTextureThroughTheMngFramesAtItsRate()
	{
		Assert.Equal(10, scene.spinner._FramesPerSecond);
		byte[] levels = { 0, 128, 255 };
		for (int i = 0; i < 10; i++)
		{
			Host.Step();
			var tex = (Texture2D)scene.spinner.GetComponent<Renderer>().sharedMaterial.mainTexture;
			// The expected frame is floor(time × 10) mod 3: at time 0.25 that is frame 2, red 255.
			Assert.Equal(levels[(int)(Time.time * 10) % 3], tex.GetPixels32()[0].r);
		}
	}

	[Fact]
	public void CustomFontLaysOutNumbersAndDeluxFontShadowsItsText()
	{
		GameObject number = scene.font.CreateNum(120);
		// Digits sit 40 apart, centred on zero, at height 30.
		Assert.Equal("'1'@-60,30 '2'@-20,30 '0'@20,30", PiecesScene.Layout(number));
		Assert.All(number.GetComponentsInChildren<SpriteGameObject>(), g => Assert.True(g.Visible));
		GameObject down = scene.goFont.CreateString("42", 1f, CustomFont.EFontAlign.efa_top_down);
		// Top-down puts each character 60 below the one before.
		Assert.Equal("'4'@0,0 '2'@0,-60", PiecesScene.Layout(down));
		scene.font.DeleteNum(number);
		scene.goFont.DeleteNum(down);
		Host.Step();
		// After a frame the deleted objects are destroyed, and a destroyed UnityEngine.Object
		// converts to false.
		Assert.False(number);
		Assert.False(down);

		scene.delux.text = "BIG WIN";
		TextMesh shadow = scene.delux.transform.Find("shadow:WinText").GetComponent<TextMesh>();
		Assert.Equal("BIG WIN", scene.delux.textMesh.text);
		Assert.Equal("BIG WIN", shadow.text);
		Assert.Equal(48, shadow.fontSize);
		Assert.Equal(Color.black, shadow.GetComponent<Renderer>().sharedMaterial.GetColor("_Color"));
		// Only the shadow is black; the main text keeps its own colour.
		Assert.NotEqual(Color.black, scene.delux.GetComponent<Renderer>().sharedMaterial.GetColor("_Color"));
	}

	[Fact]
	public void MetersCountUpToTheirTargetsAndTellTheirListeners()
	{
		TextMesh meter = scene.credits.GetComponent<TextMesh>();
		scene.credits.SetCurrentCredits(0);
		scene.credits.SetDesiredCredits(250);
		Host.Run(1f);
		// From 0 toward 250, one second gives 100, so this meter counts 100 a second and plays
		// bang_loop while counting.
		Assert.Equal(100, scene.credits.curCredits);
		Assert.True(scene.soundMgr.SoundPlaying("bang_loop"));
		Assert.True(Host.RunUntil(scene.credits.DoneBanging, 2f));
		// In currency form 250 credits read as 2.5; a click switches the meter to the plain count.
		Assert.Equal(string.Format("{0:c}", 2.5), meter.text);
		Host.Click(scene.credits.gameObject);
		Assert.Equal("250", meter.text);
		scene.credits.SetDesiredCredits(1000);
		Host.Step();
		scene.credits.EndBangup();
		Assert.Equal("1000", meter.text);

		scene.tally.AddListener(scene.listener.gameObject);
		// 20 over 2 seconds is 10 a second, so the text reads 10 halfway, and Tallyed is heard
		// only once the target is reached.
		scene.tally.SetDesiredScore(20, 2f);
		Host.Run(1f);
		Assert.Equal("10", scene.tally.GetComponent<TextMesh>().text);
		Assert.Empty(scene.listener.heard);
		Host.Run(1.1f);
		Assert.Equal(new[] { "Tallyed(20)" }, scene.listener.heard);

		scene.bonusTally.Show(350);
		Assert.Equal("350", PiecesScene.Text(scene.bonusTally.transform));
		Assert.True(scene.bonusTally.GetComponent<Renderer>().enabled);
		scene.bonusTally.Hide();
		Host.Step();
		Assert.Equal("(none)", PiecesScene.Text(scene.bonusTally.transform));
		Assert.False(scene.bonusTally.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void SoundMgrPlaysSoundsByNameAndFadesThemOut()
	{
		SoundMgr sounds = scene.soundMgr;
		sounds.PlaySoundOnce("music", true);
		// Differing only in case, the second call starts nothing new, so three sources play in
		// all.
		sounds.PlaySoundOnce("MUSIC", true);
		sounds.PlaySound("win");
		Host.Seed(3);
		sounds.PlayRandomSound(new[] { "coin1", "coin2" });
		AudioSource[] playing = sounds.GetComponents<AudioSource>().Where(s => s.isPlaying).ToArray();
		Assert.Equal(3, playing.Length);
		Assert.Single(playing, s => s.clip.name == "music" && s.loop);
		Assert.Single(playing, s => s.clip.name.StartsWith("coin"));

		Host.Step();
		sounds.FadeStopSound("music", 1f);
		Host.Run(0.5f);
		// Halfway through a one-second fade the volume is near half, and the sound plays until the
		// fade ends.
		Assert.InRange(playing[0].volume, 0.4f, 0.6f);
		Assert.True(sounds.SoundPlaying("music"));
		Host.Run(0.6f);
		Assert.False(sounds.SoundPlaying("music"));

		sounds.PlaySound("music", true);
		sounds.PlaySound("win", true);
		sounds.FadeStopAll(0.25f);
		Host.Run(0.3f);
		Assert.DoesNotContain(sounds.GetComponents<AudioSource>(), s => s.isPlaying);
	}

	[Fact]
	public void ScreensShowTheirContentAndHideOnTheirTimers()
	{
		Assert.True(scene.title.TitleScreenVisible());
		Host.Run(4.1f);
		Assert.False(scene.title.TitleScreenVisible());
		Assert.False(scene.title.gameObject.activeSelf);

		bool over = false;
		scene.summary.SummaryOverCB = () => over = true;
		scene.summary.DoSummaryScreen(SummaryScreen.ESummaryType.EST_credits, 250, 3);
		// 250 credits times 3 gives the 750 total; the multiplier shows with an X.
		Assert.Equal(new[] { "250", "3X", "750" }, new[] { scene.summary.creditPlacementTransform, scene.summary.multiplierPlacementTransform,
			scene.summary.totalPlacementTransform }.Select(PiecesScene.Text));
		// The summary callback fires between 5 and 5.2 seconds, and the total is gone by 5.8.
		Host.Run(5f);
		Assert.False(over);
		Host.Run(0.2f);
		Assert.True(over);
		Host.Run(0.6f);
		Assert.Equal("(none)", PiecesScene.Text(scene.summary.totalPlacementTransform));

		float start = Time.time, obscured = -1;
		scene.transition.screenObscuredCB = () => obscured = Time.time - start;
		scene.transition.DoTransition();
		Assert.True(Host.RunUntil(() => !scene.transition.Playing, 2.2f));
		// The obscured callback fires about one second in; by 2.2 seconds the transition has ended
		// with its object and camera off.
		Assert.InRange(obscured, 1f, 1.05f);
		Assert.False(scene.transition.transitionObject.activeSelf);
		Assert.False(scene.transition.GetComponent<Camera>().enabled);

		scene.dialogs.DoDialog("Bonus round!", Vector3.zero, 2f);
		// The popups last 2 and 1 seconds: after 1.3 only the first remains, after 2.3 neither.
		scene.dialogs.DoDialog("5 free spins", Vector3.zero, 1f);
		Assert.Equal(2, Popups());
		Host.Run(1.3f);
		Assert.Equal(1, Popups());
		Host.Run(1f);
		Assert.Equal(0, Popups());

		scene.serverCredits.DoServerCreditAward("500 credits", 5f);
		Assert.True(scene.serverCredits.serverCamera.enabled);
		Assert.Equal("500 credits", scene.serverCredits.tmShadow.text);
		Host.Run(5.1f);
		Assert.False(scene.serverCredits.serverCamera.enabled);
		Assert.Equal("", scene.serverCredits.tm.text);

		scene.retrigger.ShowRetrigger(8);
		scene.retrigger.ShowRetrigger(20);
		scene.retrigger.ShowRetrigger(15);
		Host.Step(2);
		// Of 8, 20 and 15 only 8 and 20 show, each named with a two-digit count.
		Assert.Equal(new[] { "08_MFSA", "20_MFSA" }, Shown(scene.retrigger));
		Host.Run(3.5f);
		Assert.Empty(Shown(scene.retrigger));

		scene.achievements.ShowBigWin(2.0);
		Host.Step(2);
		Assert.Equal(new[] { "BigWin" }, Shown(scene.achievements));
		Assert.True(scene.coinDumper.GetComponent<ParticleSystem>().isPlaying);
		Host.Run(2f);
		Assert.False(scene.coinDumper.GetComponent<ParticleSystem>().isPlaying);
		Host.Run(1.5f);
		Assert.Empty(Shown(scene.achievements));
	}

	[Fact]
	public void EffectsRunToTheirEndsAndCallBack()
	{
		var reached = new List<string>();
		scene.tornado.reachedStopCB = stop => reached.Add(stop + "@" + scene.tornado.transform.position.x);
		Host.Seed(7);
		scene.tornado.Perform(new List<int> { 1, 3 });
		Host.Step(2);
		Assert.Equal(0.1f, Host.ShaderGlobal("_minSat"));
		Assert.Equal("Custom/Rainbow", scene.rainbow.sharedMaterial.shader.name);
		Assert.True(Host.RunUntil(() => reached.Count == 3, 20f));
		// With seed 7 and stops 1 and 3, three stops are reported, at x -200, 200 and -700.
		Assert.Equal(new[] { "0@-200", "1@200", "-1@-700" }, reached);
		scene.tornado.FadeOffEffect();
		Host.Run(1.5f);
		// _minSat is 0.1 while the effect runs and back to 1 after the fade, when the rainbow's
		// transparent object uses Unlit/Transparent.
		Assert.Equal(1f, Host.ShaderGlobal("_minSat"));
		Assert.Equal("Unlit/Transparent", scene.rainbowTrans.sharedMaterial.shader.name);

		bool bucketDone = false;
		scene.bucket.bucketDoneCB = () => bucketDone = true;
		scene.bucket.DoBucket();
		Host.Run(2.1f);
		Assert.True(scene.bucket.waterSystem.isPlaying);
		Assert.False(bucketDone);
		Host.Run(0.5f);
		// The water is playing at 2.1 seconds and the done callback fires by 2.6.
		Assert.True(bucketDone);

		scene.mover.RegisterMoveStarted(scene.listener);
		scene.mover.MoveCard(new Vector3(-300, 0, 0), new Vector3(300, 0, 0), 600f, 0.5f);
		Host.Run(0.45f);
		Assert.Empty(scene.listener.heard);
		Host.Run(0.1f);
		// MoveStarted is heard between 0.45 and 0.55 seconds after MoveCard, and the move ends
		// exactly at its target.
		Assert.Equal(new[] { "MoveStarted(MovingCoin)" }, scene.listener.heard);
		Assert.True(Host.RunUntil(() => scene.mover.DoneMoving, 1.1f));
		Assert.Equal(new Vector3(300, 0, 0), scene.mover.transform.position);

		scene.tracer.StartParticles(new[] { new Vector3(0, 0, 0), new Vector3(40, 0, 0), new Vector3(40, 40, 0), new Vector3(0, 40, 0), new Vector3(0, 0, 0) });
		Host.Step();
		Assert.Equal(10, scene.tracer.particleSystem.particleCount);
		Assert.Equal("(40.0, 32.0, 0.0)", scene.tracer.particleSystem.transform.position.ToString());
		scene.tracer.StopParticles();
		Host.Step();
		// Ten particles follow the five points, and stopping keeps those already emitted.
		Assert.Equal(10, scene.tracer.particleSystem.particleCount);
	}

	[Fact]
	public void ButtonsTellTheirListenersOnClicksAndTouches()
	{
		ButtonScript spin = scene.spinButton;
		spin.AddListener(scene.listener.gameObject);
		scene.denomButton.AddListener(scene.listener.gameObject);
		Host.MouseDown(spin.gameObject);
		Host.Step(2);
		Assert.Equal(23, spin.GetComponent<SpriteGameObject>().curFrame);
		Host.MouseUp(spin.gameObject);
		Host.Step(2);
		Assert.Equal(22, spin.GetComponent<SpriteGameObject>().curFrame);
		// The spin button shows frame 22 up, 23 pressed and 24 disabled; ButtonPressed is sent on
		// release.
		Assert.Equal(new[] { "ButtonPressed(SpinButton)" }, scene.listener.heard);

		Host.Click(scene.autoButton.gameObject);
		Assert.True(scene.autoButton.ButtonState);
		Host.Click(scene.autoButton.gameObject);
		Assert.False(scene.autoButton.ButtonState);

		spin.Enable(false);
		Host.Click(spin.gameObject);
		Assert.Equal(24, spin.GetComponent<SpriteGameObject>().curFrame);
		Assert.Single(scene.listener.heard);
		spin.Enable(true);

		scene.denomButton.Init(25);
		Host.Click(scene.denomButton.gameObject);
		// From 25, one click moves the denomination to 100, and only its sprite shows.
		Assert.Equal(100, scene.denomButton.GetDenom());
		Assert.Equal(new[] { "DENOM100" }, scene.denomButton.denomSprites.Where(s => s.Visible).Select(s => s.name));
		Host.Tap(spin.gameObject);
		Assert.Equal(new[] { "ButtonPressed(SpinButton)", "DenomPressed(100)", "ButtonPressed(SpinButton)" }, scene.listener.heard);

		// a touch that slides off the button still releases it, so the next tap counts
		Host.Tap(spin.gameObject, new Vector2(0, 150));
		Assert.Equal(22, spin.GetComponent<SpriteGameObject>().curFrame);
		Host.Tap(spin.gameObject);
		Assert.Equal(5, scene.listener.heard.Count);
	}

	[Fact]
	public void DeviceHelpersFollowTheDeviceAndTheEditor()
	{
		try
		{
			Host.Reset();
			// Host.Reset drops the constructor's scene so the new one is built under this device
			// model.
			Host.DeviceModel = "KFSOWI";
			PiecesScene kindle = PiecesScene.Build();
			Host.Step();
			Host.DeviceOrientation = DeviceOrientation.LandscapeLeft;
			Host.Step();
			// On this model a landscape-left device gives a LandscapeRight screen, and the
			// screenshot object is switched off.
			Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
			Assert.False(kindle.screenShot.gameObject.activeSelf);

			Host.DeviceModel = "Desktop";
			Host.IsEditor = true;
			AmazonOrientation other = null;
			ScreenShot shot = null;
			Host.LoadScene(() =>
			{
				other = new GameObject("other").AddComponent<AmazonOrientation>();
				shot = new GameObject("shot").AddComponent<ScreenShot>();
			});
			Host.Step();
			// In the editor on desktop, AmazonOrientation deactivates its object while ScreenShot
			// stays active.
			Assert.False(other.gameObject.activeSelf);
			Assert.True(shot.gameObject.activeSelf);

			int calls = Host.DrawCalls;
			kindle.cameraWindow.OnDrawGizmos();
			Assert.Equal(calls + 1, Host.DrawCalls);
			// Every GUI button now reports a click, so the scene's link button opens its URL.
			Host.GuiButton = label => true;
			Host.Step();
			Assert.Equal(new[] { "http://itween.pixelplacement.com" }, Host.OpenedUrls);
			kindle.materialDump.doit = true;
			Host.Step();
			Assert.Contains("[Error] DUMP: material ReelFrame,ReelFrame (Material)", Host.Log);
		}
		finally
		{
			// Restored even when an assert fails, so later tests start on desktop outside the
			// editor.
			Host.DeviceModel = "Desktop";
			Host.IsEditor = false;
		}
	}

	[Fact]
	public void MetersClampAtTheTargetAndDropToALowerOne()
	{
		scene.credits.creditsPerSeconds = 100000;
		scene.credits.SetCurrentCredits(10);
		scene.credits.SetDesiredCredits(250);
		Host.Step();
		// At 100000 a second one frame would pass 250, yet the meter stops at 250 exactly and
		// plays bang_end once.
		Assert.Equal(250, scene.credits.curCredits);
		Assert.True(scene.credits.DoneBanging());
		Assert.Single(scene.soundMgr.GetComponents<AudioSource>(), s => s.isPlaying && s.clip.name == "bang_end");
		scene.credits.SetDesiredCredits(100);
		Host.Step();
		// A lower target is taken at once instead of counted down.
		Assert.Equal(100, scene.credits.curCredits);

		scene.tally.SetCurrentScore(10);
		scene.tally.SetDesiredScore(40, 0.5f);
		// (40 − 10) / 0.5 s = 60 units a second.
		Assert.Equal(60f, scene.tally.unitsPerSecond);
		Host.Run(0.6f);
		Assert.Equal(40, scene.tally.curScore);
		scene.tally.SetDesiredScore(5, 1f);
		Host.Step();
		Assert.Equal(5, scene.tally.curScore);
		// a tap on the tally tells its listeners once and keeps the score
		scene.tally.AddListener(scene.listener.gameObject);
		Host.Click(scene.tally.gameObject);
		Assert.Equal(5, scene.tally.curScore);
		Assert.Equal(new[] { "Tallyed(5)" }, scene.listener.heard);
	}

	[Fact]
	public void FontWidthsAddUpWithScaleSpacingAndSpaces()
	{
		// At scale 2 the characters sit 80 apart at height 60, twice the unscaled 40 and 30.
		Assert.Equal("'1'@-90,60 'X'@-10,60", PiecesScene.Layout(scene.font.CreateString("1X", 2f)));
		// A negative number is laid out without its sign.
		Assert.Equal("'5'@-20,30", PiecesScene.Layout(scene.font.CreateNum(-5)));
		Assert.Equal(44, scene.goFont.GetCharWidth('7'));
		// The space takes a slot like a digit: the three sit 32 apart, though '7' reports a width
		// of 44.
		Assert.Equal("'7'@-32,30 ' '@0,30 '7'@32,30", PiecesScene.Layout(scene.goFont.CreateString("7 7")));
	}

	[Fact]
	public void TextureMgrOrdersFramesByNumberAndRefusesMissingNames()
	{
		var textures = new TextureMgr(SpriteGameObject.GetSpriteDatabase().textureDescriptionArray);
		// 'Coin 7' matches without case and returns every COIN frame in number order.
		Assert.Equal(new[] { Texture("COIN 1"), Texture("COIN 2"), Texture("COIN 10") }, textures.GetFrames("Coin 7"));
		Assert.Equal(Texture("COIN 10"), textures.LookupIndex("coin 10"));
		// a repeated name is skipped and each later name keeps its own index
		Func<string, int, TextureDesc> desc = (name, width) => new TextureDesc { textureName = name, dimension = new Vector2(width, 24) };
		// The repeated SUN is skipped, yet RING keeps index 2, its place in the input array.
		var repeated = new TextureMgr(new[] { desc("SUN", 16), desc("SUN", 16), desc("RING", 48) });
		Assert.Equal(2, repeated.LookupIndex("ring"));
		Assert.Equal(48, repeated.GetWidth(repeated.LookupIndex("ring")));
		// A missing name is logged upper-cased, then throws.
		Assert.ThrowsAny<ApplicationException>(() => textures.LookupIndex("dragon"));
		Assert.Contains("[Error] ERROR - cannot find texture named <DRAGON>.", Host.Log);
	}

	[Fact]
	public void CMngLoaderSplitsTheMngIntoPngFramesAtItsTickRate()
	{
		byte[] mng = ((TextAsset)Resources.Load("BlankFrames.mng", typeof(TextAsset))).bytes;
		var loader = new CMngLoader();
		loader.Load(new MemoryStream(mng));
		Assert.Equal(3, loader.NumFrames);
		Assert.Equal(10, loader.FramesPerSecond);
		MemoryStream frame = loader.ToStream(2);
		// Each frame comes out as its own PNG stream; frame 2 decodes with red 255.
		Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, frame.GetBuffer().Take(4));
		var tex = new Texture2D(4, 4);
		Assert.True(tex.LoadImage(frame.GetBuffer()));
		Assert.Equal(255, tex.GetPixels32()[0].r);
		// A lone PNG frame is not an MNG, so Load throws.
		Assert.Throws<InvalidDataException>(() => new CMngLoader().Load(new MemoryStream(frame.ToArray())));
	}

	[Fact]
	public void SoundPoolRunsOutAtNineSourcesAndTakesThemBackWhenDone()
	{
		AudioClip ambience = Host.AudioClip("ambience", 5f);
		// The unmanaged clip holds one source, so of nine coin1 plays one finds none: one warning,
		// nine sources playing.
		scene.soundMgr.PlayClipUnmanaged(ambience, true);
		for (int i = 0; i < 9; i++)
		{
			scene.soundMgr.PlaySound("coin1");
		}
		Assert.Single(Host.Log, "[Warning] Ran out of audio sources!");
		Assert.Equal(9, scene.soundMgr.GetComponents<AudioSource>().Count(s => s.isPlaying));
		scene.soundMgr.ReleaseUnmanaged(ambience);
		scene.soundMgr.PlaySound("win");
		Assert.True(scene.soundMgr.SoundPlaying("win"));
		// By 0.6 seconds the coin plays have ended, so eight more fit without a second warning.
		Host.Run(0.6f);
		for (int i = 0; i < 8; i++)
		{
			scene.soundMgr.PlaySound("coin2");
		}
		Assert.Single(Host.Log, "[Warning] Ran out of audio sources!");

		// a fade-down play with every source busy plays nothing and fades nothing
		scene.soundMgr.PlaySound("coin2");
		AudioClip spin = Host.AudioClip("spin", 5f);
		scene.soundMgr.PlayOrResetClipWaitAndFadeDown(new[] { spin }, 1f, 1f, 0.5f, 0.5f);
		Host.Step();
		Assert.DoesNotContain(scene.soundMgr.GetComponents<AudioSource>(), s => s.clip == spin);
	}
}
