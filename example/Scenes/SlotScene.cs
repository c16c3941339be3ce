/*
 * Builds the slot scene's object tree in code and drives it through a scripted run, printing what
 * the game shows. Build creates its objects under one root inside the callback given to
 * Host.LoadScene. It wires the reels, bank buttons, meters, banners and tornado into their
 * components and keeps the pieces the run needs in public fields, which are set only inside that
 * callback. Run seeds the RandomMgr and clicks buttons through Host.Click. Spin, WaitForReady and
 * Print then poll the base game until its max-spin button is interactable again, and report stops,
 * symbols, messages and meters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Scene "slot": the base game ReelControlFSM with its five reels and ConfigMath, RandomMgr, SoundMgr,
// Banking with its buttons and meters, MenuScreen, CALRERAGameCenter, CALRERAPump, the tornado and the achievements.
public sealed class SlotScene
{
	public ReelControlFSM game;
	public ReelControlFSM bonusGame;
	public ConfigMath config;
	public RandomMgr rng;
	public Banking bank;
	/// <summary>
	/// Taken from game.lineBetText once Setup has created it; WaitForReady polls its text for each
	/// message the base game writes.
	/// </summary>
	public TextMesh lineBetText;
	/// <summary>
	/// Each meter's GameObject also holds the Text that Credits, Spin and Print read as the shown
	/// value.
	/// </summary>
	public Bangup creditMeter, winMeter, totalBetMeter;
	public Button spinButton, maxSpinButton, buyButton, leftBetButton, rightBetButton;
	public AchievementController achievements;
	public GameObject bigWinBanner, biggestWinBanner;

	/// <summary>The scene; addBonusGame, if given, adds the free-spin game (ConfigMath.bonusGame) to its object.</summary>
	public static SlotScene Build(Func<GameObject, ReelControlFSM> addBonusGame = null)
	{
		// The SlotScene is returned as soon as Host.LoadScene returns. ConfigMath is added after
		// both games are set up, so its baseGame and bonusGame refer to games whose reels already
		// exist.
		var s = new SlotScene();
		Host.LoadScene(() =>
		{
			var root = new GameObject("Slot");
			var cameraGo = Child(root, "Main Camera");
			cameraGo.tag = "MainCamera";
			cameraGo.AddComponent<Camera>().orthographic = true;

			s.rng = Child(root, "RandomMgr").AddComponent<RandomMgr>();
			Child(root, "GameCenter").AddComponent<CALRERAGameCenter>();
			Child(root, "MessagePump").AddComponent<CALRERAPump>();
			SoundMgr sounds = Child(root, "SoundMgr").AddComponent<SoundMgr>();
			sounds.sounds = new[] { Host.AudioClip("bling", 1f), Host.AudioClip("Bonus", 2f), Host.AudioClip("base_feature_tornado_intro", 2f),
				Host.AudioClip("base_feature_tornado_loop", 3f), Host.AudioClip("steam_fx", 1f), Host.AudioClip("gemGlowvC", 1f) };

			MenuScreen menu = Child(root, "MenuScreen").AddComponent<MenuScreen>();
			menu.fantasyModeButton = Child(menu.gameObject, "FantasyMode").AddComponent<ButtonScript>();

			s.BuildBank(Child(root, "Canvas"));
			s.BuildAchievements(Child(root, "Achievements"));
			BuildTornado(Child(root, "Tornado"));

			s.game = Child(root, "BaseGame").AddComponent<ReelControlFSM>();
			s.Setup(s.game, "Reel");
			s.lineBetText = s.game.lineBetText;
			if (addBonusGame != null)
			{
				GameObject bonusGo = Child(root, "BonusGame");
				s.bonusGame = addBonusGame(bonusGo);
				s.Setup(s.bonusGame, "BonusReel");
			}

			s.config = Child(root, "ConfigMath").AddComponent<ConfigMath>();
			s.config.baseGame = s.game;
			s.config.bonusGame = s.bonusGame;
		});
		return s;
	}

	/// <summary>
	/// Setting transform.parent keeps the new object's world position at the origin, so callers
	/// that need a place set localPosition or position afterwards, as Setup and BuildTornado do.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	void Setup(ReelControlFSM g, string reelName)
	{
		for (int i = 0; i < 5; i++)
		{
			// Holders sit at x = (i - 2) * 210, i.e. -420, -210, 0, 210 and 420, centring the row
			// on the game object; reels are added to rgoList in reelID order.
			GameObject holder = Child(g.gameObject, reelName + i);
			holder.transform.localPosition = new Vector3((i - 2) * 210, 0, 0);
			ReelGameObject reel = Child(holder, "Wheel").AddComponent<ReelGameObject>();
			reel.reelID = i;
			SpriteGameObject reference = SpriteGameObject.CreateSpriteGameObject("9");
			reel.Init(12, 3, reference);
			// The reference sprite only serves Init and is removed with DestroyImmediate in this
			// same call, not at the end of the frame.
			UnityEngine.Object.DestroyImmediate(reference.gameObject);
			g.rgoList.Add(reel);
		}
		g.lineBetText = Child(g.gameObject, "LineBetText").AddComponent<TextMesh>();
		g.lineBetText.text = string.Empty;
		g.symbolAnimation = Host.AnimationClip("symbolwin", 0.5f, WrapMode.Loop);
		g.spinSounds = new[] { Host.AudioClip("reelspin", 1.5f) };
	}

	void BuildBank(GameObject canvas)
	{
		canvas.AddComponent<Canvas>();
		bank = canvas.AddComponent<Banking>();
		bank.mainCanvasGO = canvas;
		bank.maxSpinButton = maxSpinButton = UiButton(canvas, "MaxSpin");
		bank.spinButton = spinButton = UiButton(canvas, "Spin");
		bank.buyButton = buyButton = UiButton(canvas, "Buy");
		// Buy is the only button given a listener here, so clicking it calls
		// bank.DisplayInAppMenu.
		bank.buyButton.onClick.AddListener(bank.DisplayInAppMenu);
		bank.menuButton = UiButton(canvas, "Menu");
		bank.leftBetButton = leftBetButton = UiButton(canvas, "BetDown");
		bank.rightBetButton = rightBetButton = UiButton(canvas, "BetUp");
		bank.creditsButton = UiButton(canvas, "CreditsButton");
		bank.betButton = UiButton(canvas, "BetButton");
		bank.winButton = UiButton(canvas, "WinButton");
		bank.creditMeter = creditMeter = Meter(canvas, "Credits", false);
		bank.winMeter = winMeter = Meter(canvas, "Win", true);
		bank.totalBetMeter = totalBetMeter = Meter(canvas, "TotalBet", false);
		bank.freeSpinGadget = Child(canvas, "FreeSpinGadget");
		bank.freeSpinText = Child(bank.freeSpinGadget, "FreeSpinText").AddComponent<Text>();
		bank.freeSpinGadget.SetActive(false);
	}

	static Button UiButton(GameObject parent, string name)
	{
		return Child(parent, name).AddComponent<Button>();
	}

	static Bangup Meter(GameObject parent, string name, bool isWinMeter)
	{
		GameObject go = Child(parent, name);
		// The Text is added first, before the Bangup, and is what this scene reads as the meter's
		// value; only the win meter gets winMeter true.
		go.AddComponent<Text>();
		Bangup meter = go.AddComponent<Bangup>();
		meter.winMeter = isWinMeter;
		return meter;
	}

	void BuildAchievements(GameObject go)
	{
		// One AcheivementAnim is the only entry of achievementObjects; its three banner children
		// each get a MeshRenderer, so WaitForReady can test Renderer.enabled on the two win
		// banners.
		achievements = go.AddComponent<AchievementController>();
		AcheivementAnim anim = Child(go, "Achievement").AddComponent<AcheivementAnim>();
		anim.soundEffect = Host.AudioClip("achievement", 1f);
		Animation banner = anim.gameObject.AddComponent<Animation>();
		banner.clip = Host.AnimationClip("achievement", 2f);
		banner.AddClip(banner.clip, banner.clip.name);
		anim.bigWin = bigWinBanner = Child(anim.gameObject, "BigWin");
		anim.biggestWin = biggestWinBanner = Child(anim.gameObject, "BiggestWin");
		anim.achieveBanner = Child(anim.gameObject, "Banner");
		foreach (GameObject b in new[] { anim.bigWin, anim.biggestWin, anim.achieveBanner })
		{
			b.AddComponent<MeshRenderer>();
		}
		anim.coinDumper = Child(go, "Coins").AddComponent<CoinDumper>();
		achievements.achievementObjects = new[] { anim };
	}

	static void BuildTornado(GameObject go)
	{
		TornadoController tornado = go.AddComponent<TornadoController>();
		Child(go, "Funnel").AddComponent<MeshRenderer>();
		GameObject effect = Child(go, "Effect");
		effect.AddComponent<Animation>().clip = Host.AnimationClip("rainbow", 1f, WrapMode.Loop);
		tornado.tornadoUpdate = effect.AddComponent<TornadoShaderUpdate>();
		tornado.reelStops = Enumerable.Range(0, 5).Select(i =>
		{
			Transform t = Child(go, "Stop" + i).transform;
			// Stops share the reel holders' x values, -420 to 420 in steps of 210, and the sides
			// sit at -700 and 700; these are world positions because position, not localPosition,
			// is set.
			t.position = new Vector3((i - 2) * 210, 0, 0);
			return t;
		}).ToArray();
		tornado.leftSide = Child(go, "Left").transform;
		tornado.leftSide.position = new Vector3(-700, 0, 0);
		tornado.rightSide = Child(go, "Right").transform;
		tornado.rightSide.position = new Vector3(700, 0, 0);
	}

	public string Credits()
	{
		return creditMeter.GetComponent<Text>().text;
	}

	public string Stops(ReelControlFSM g)
	{
		// Stop index 0 of each reel in rgoList order, comma-joined, e.g. "3,7,0,11,5".
		return string.Join(",", g.rgoList.Select(r => r.GetStopAtIndex(0)));
	}

	/// <summary>Runs until the game is ready for the next spin (its bet buttons come back), collecting what
	/// lineBetText and the achievement banners show on the way and when the reels stopped.</summary>
	public List<string> WaitForReady(float maxSeconds = 60f)
	{
		var shown = new List<string>();
		float start = Time.time;
		float stopped = -1f;
		Host.RunUntil(() =>
		{
			// Each distinct non-blank text is kept once, in the order first seen, so a message
			// that stays up for many frames appears a single time.
			string text = lineBetText.text.Trim();
			if (text.Length > 0 && !shown.Contains(text))
			{
				shown.Add(text);
			}
			foreach (GameObject banner in new[] { bigWinBanner, biggestWinBanner })
			{
				if (banner.GetComponent<Renderer>().enabled && !shown.Contains("banner " + banner.name))
				{
					shown.Add("banner " + banner.name);
				}
			}
			// Only the first time at which every reel is done spinning or ready is kept; if that
			// never happens, stopped stays -1 and the first line reads "reels stopped after -1.00
			// s".
			if (stopped < 0 && game.rgoList.TrueForAll(r => r.DoneSpinning() || r.ReadyToSpin()))
			{
				stopped = Time.time - start;
			}
			return maxSpinButton.interactable;
		}, maxSeconds);
		shown.Insert(0, "reels stopped after " + stopped.ToString("0.00") + " s");
		return shown;
	}

	/// <summary>Clicks spin and waits for the spin, its wins and their cycle; prints what the game showed.</summary>
	public void Spin(string label)
	{
		Console.WriteLine("[host] " + label + ": click spin with " + Credits() + " credits, total bet " + totalBetMeter.GetComponent<Text>().text);
		Host.Click(spinButton);
		Print(WaitForReady());
	}

	public void Print(List<string> shown)
	{
		Console.WriteLine("[host]   stops " + Stops(game) + ", symbols " + string.Join(" ", game.rgoList.Select(r =>
			r.GetGameObjectAtIndex(-1).name + "/" + r.GetGameObjectAtIndex(0).name + "/" + r.GetGameObjectAtIndex(1).name)) + ", " + string.Join(" | ", shown));
		// The meters are printed only after EndBangups and one more step, so the credit and win
		// texts are those left after EndBangups.
		bank.EndBangups();
		Host.Step();
		Console.WriteLine("[host]   credits meter " + Credits() + ", win meter " + winMeter.GetComponent<Text>().text);
	}

	public static void Run()
	{
		Host.Reset();
		SlotScene s = Build();
		s.rng.SeedFromString("slot");
		Host.Step(2);
		Console.WriteLine("[host] start: credits " + s.Credits() + ", total bet " + s.totalBetMeter.GetComponent<Text>().text);

		s.Spin("spin 1");
		Console.WriteLine("[host] click Buy (no server here)");
		Host.Click(s.buyButton);
		Console.WriteLine("[host] click bet up twice");
		Host.Click(s.rightBetButton);
		Host.Click(s.rightBetButton);
		s.Spin("spin 2");

		Console.WriteLine("[host] spin 3: click spin, then spin again while the reels turn (skill stop)");
		Host.Click(s.spinButton);
		// The second click comes five steps into the spin; Print is then called directly with
		// WaitForReady's list, because Spin would click again.
		Host.Step(5);
		Host.Click(s.spinButton);
		s.Print(s.WaitForReady());

		s.Spin("spin 4");
		Console.WriteLine("[host] the bank is set to 25 credits (Banking.SetCredits), below the bet");
		s.bank.SetCredits(25);
		Host.Step();
		Console.WriteLine("[host] click spin with " + s.Credits() + " credits, total bet " + s.totalBetMeter.GetComponent<Text>().text);
		Host.Click(s.spinButton);
		Host.Step(30);
		// Counts the reels that are neither ready nor done thirty steps after the click, showing
		// whether a spin started with 25 credits.
		Console.WriteLine("[host]   reels spinning: " + s.game.rgoList.Count(r => !r.ReadyToSpin() && !r.DoneSpinning()) + ", credits " + s.Credits());
		Console.WriteLine("[host] click bet down twice");
		Host.Click(s.leftBetButton);
		Host.Click(s.leftBetButton);
		s.Spin("spin 5");
		Host.Reset();
	}
}
