/*
 * BuildScreens creates each screen's objects, child placements, cameras and animations, then fills
 * in the component fields. Sounds and Screens then drive the sound pool and these pieces over Host
 * time and print readings. Child, Anim and Prefab are the shared building steps. Playing, Popups,
 * Banners and Achievements turn the current state into one line each. The summary screen uses the
 * sprite font from BuildFontsAndMeters, so that builder must run first, and Build calls them in
 * that order. soundMgr comes from the main part.
 */
using System.Linq;
using UnityEngine;

// Scene "pieces", sounds and screens: the SoundMgr's pool; the title screen, summary screen,
// transition, dialog popups, server credit award, retrigger banners and achievements.
public sealed partial class PiecesScene
{
	public TitleScreen title;
	public SummaryScreen summary;
	public TransitionMgr transition;
	public DialogPopupMgr dialogs;
	public ServerCredits serverCredits;
	public RetriggerController retrigger;
	/// <summary>
	/// retriggerSpins and achievementAnims are the same arrays given to their controllers, so
	/// Banners and Achievements read the instances the controllers use.
	/// </summary>
	public RetriggerSpins[] retriggerSpins;
	public AchievementController achievements;
	public AcheivementAnim[] achievementAnims;
	public CoinDumper coinDumper;

	static GameObject Child(GameObject parent, string name)
	{
		// The new object is parented under parent. Its name matters, because the readers below
		// look objects up by name or print them.
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static Animation Anim(GameObject go, string clip, float length)
	{
		// The clip becomes the default and is also registered under its own name, so
		// IsPlaying(name) and Play(name) can find it. Because playAutomatically is off, nothing
		// starts on load.
		Animation anim = go.AddComponent<Animation>();
		anim.clip = Host.AnimationClip(clip, length);
		anim.AddClip(anim.clip, clip);
		anim.playAutomatically = false;
		return anim;
	}

	static GameObject Prefab(string name)
	{
		// The template is created inactive so it does not take part in the scene itself. Unity
		// names its Instantiate copies with "(Clone)", which is what Popups searches for.
		var go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	void BuildScreens()
	{
		var titleGo = new GameObject("TitleScreen");
		Child(titleGo, "TitleCamera").AddComponent<Camera>();
		title = titleGo.AddComponent<TitleScreen>();
		title.animComp = Anim(titleGo, "title_in", 1f);
		// animClip is the same clip as the Animation's default, so Screens can ask IsPlaying with
		// its name.
		title.animClip = title.animComp.clip;
		title.camPreWarms = new[] { Child(titleGo, "PreWarmCamera").AddComponent<Camera>() };

		var summaryGo = new GameObject("SummaryScreen");
		// The summary camera starts disabled; Screens prints its state after DoSummaryScreen.
		summaryGo.AddComponent<Camera>().enabled = false;
		summary = summaryGo.AddComponent<SummaryScreen>();
		// This is the sprite font made in BuildFontsAndMeters, so that builder must already have
		// run.
		summary.cf = font;
		summary.summaryClip = Host.AudioClip("summary", 2f);
		summary.creditPlacementTransform = Child(summaryGo, "Credits").transform;
		summary.multiplierPlacementTransform = Child(summaryGo, "Multiplier").transform;
		summary.totalPlacementTransform = Child(summaryGo, "Total").transform;
		// Each placement gets its own clip, named after it: pop_Credits, pop_Multiplier and
		// pop_Total.
		foreach (Transform t in new[] { summary.creditPlacementTransform, summary.multiplierPlacementTransform, summary.totalPlacementTransform })
		{
			Anim(t.gameObject, "pop_" + t.name, 0.5f);
		}
		summary.creditsRenderer = Child(summaryGo, "CreditsWonLabel").AddComponent<MeshRenderer>();
		summary.freeSpinRenderer = Child(summaryGo, "FreeSpinsWonLabel").AddComponent<MeshRenderer>();

		var transitionGo = new GameObject("TransitionMgr");
		transitionGo.AddComponent<Camera>();
		transition = transitionGo.AddComponent<TransitionMgr>();
		transition.transitionClip = Host.AudioClip("whoosh", 1f);
		// The wipe object is not parented; its clip comes from the Animation that Anim adds to it.
		transition.transitionObject = new GameObject("Wipe");
		transition.transitionAnimClip = Anim(transition.transitionObject, "wipe", 2f).clip;

		dialogs = new GameObject("DialogPopupMgr").AddComponent<DialogPopupMgr>();
		dialogs.bgPrefab = Prefab("DialogBg");
		dialogs.bgPrefab.AddComponent<MeshRenderer>();
		// The text and shadow templates are inactive objects holding a TextMesh, and the fields
		// keep the components rather than the objects.
		dialogs.tmPrefab = Prefab("DialogText").AddComponent<TextMesh>();
		dialogs.tmShadowPrefab = Prefab("DialogShadow").AddComponent<TextMesh>();
		dialogs.dialogOffset = new Vector3(0, -40, 0);

		var serverGo = new GameObject("ServerCredits");
		serverCredits = serverGo.AddComponent<ServerCredits>();
		serverCredits.tm = Child(serverGo, "AwardText").AddComponent<TextMesh>();
		serverCredits.tmShadow = Child(serverGo, "AwardShadow").AddComponent<TextMesh>();
		serverCredits.serverCamera = Child(serverGo, "AwardCamera").AddComponent<Camera>();
		serverCredits.particles = Child(serverGo, "Confetti").AddComponent<ParticleSystem>();

		retrigger = new GameObject("RetriggerController").AddComponent<RetriggerController>();
		// Two banner holders are made. Screens asks for three retriggers at once and reads how the
		// two holders handle them.
		retriggerSpins = new RetriggerSpins[2];
		for (int i = 0; i < retriggerSpins.Length; i++)
		{
			GameObject spinsGo = Child(retrigger.gameObject, "RetriggerSpins" + i);
			foreach (string banner in new[] { "05_MFSA", "08_MFSA", "15_MFSA", "20_MFSA" })
			{
				// Each holder gets four banner children, all with their renderer disabled. Banners
				// lists a holder's enabled renderers by name, so an empty list means nothing is
				// shown.
				Child(spinsGo, banner).AddComponent<MeshRenderer>().enabled = false;
			}
			// The "retrigger" clip is added to the holder before RetriggerSpins, on the same
			// object.
			Anim(spinsGo, "retrigger", 1f);
			retriggerSpins[i] = spinsGo.AddComponent<RetriggerSpins>();
			retriggerSpins[i].soundEffect = Host.AudioClip("retrigger", 1f);
		}
		retrigger.retriggerObjects = retriggerSpins;

		achievements = new GameObject("AchievementController").AddComponent<AchievementController>();
		coinDumper = Child(achievements.gameObject, "CoinDumper").AddComponent<CoinDumper>();
		// Two achievement objects share one CoinDumper, which Achievements reports as "coins".
		achievementAnims = new AcheivementAnim[2];
		for (int i = 0; i < achievementAnims.Length; i++)
		{
			GameObject animGo = Child(achievements.gameObject, "Achievement" + i);
			Anim(animGo, "achieve", 1f);
			AcheivementAnim a = achievementAnims[i] = animGo.AddComponent<AcheivementAnim>();
			a.coinDumper = coinDumper;
			a.soundEffect = Host.AudioClip("fanfare", 1f);
			a.bigWin = Child(animGo, "BigWin");
			a.biggestWin = Child(animGo, "BiggestWin");
			a.achieveBanner = Child(animGo, "AchievementBanner");
			a.achieveArr = new[] { Child(animGo, "Achievement_Spins100"), Child(animGo, "Achievement_Spins1000") };
			// Every banner, big-win and achievement child gets a MeshRenderer, so Achievements can
			// list the ones enabled.
			foreach (GameObject banner in a.achieveArr.Concat(new[] { a.bigWin, a.biggestWin, a.achieveBanner }))
			{
				banner.AddComponent<MeshRenderer>();
			}
		}
		achievements.achievementObjects = achievementAnims;
	}

	string Playing()
	{
		// Joins the clip names of the pool's sources that are playing, with commas, and gives an
		// empty string when none is playing.
		return string.Join(",", soundMgr.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name));
	}

	public void Sounds()
	{
		Show("-- sounds");
		Show("SoundMgr pool: " + soundMgr.GetComponents<AudioSource>().Length + " audio sources");
		soundMgr.PlaySound("win");
		soundMgr.PlaySoundOnce("music", true, 0.8f);
		// The same sound is asked for again under different letter case, and the line after the
		// step shows what plays.
		soundMgr.PlaySoundOnce("MUSIC", true, 0.8f);
		// Seeding first makes the choice between coin1 and coin2 the same on every run.
		Host.Seed(3);
		soundMgr.PlayRandomSound(new[] { "coin1", "coin2" });
		Host.Step();
		Show("PlaySound(win), PlaySoundOnce(music) twice, PlayRandomSound(coin1|coin2): playing " + Playing());
		Host.Run(1f);
		Show("after 1 s: playing " + Playing());
		soundMgr.FadeStopSound("music", 1f);
		Host.Run(0.5f);
		// Half-way through a 1 s fade, this reads the volume of the first source whose clip is
		// named music.
		Show("FadeStopSound(music, 1 s), after 0.5 s: music volume " + F(soundMgr.GetComponents<AudioSource>().First(s => s.clip != null && s.clip.name == "music").volume));
		// 0.5 s plus 0.6 s is 1.1 s, which is past the 1 s fade.
		Host.Run(0.6f);
		Show("after 1.1 s: playing \"" + Playing() + "\"");
		// Ten sounds are started in the same frame, alternating coin1 and coin2. The count printed
		// can be compared with the pool size from the first line.
		for (int i = 0; i < 10; i++)
		{
			soundMgr.PlaySound(i % 2 == 0 ? "coin1" : "coin2");
		}
		Show("10 sounds at once: playing " + soundMgr.GetComponents<AudioSource>().Count(s => s.isPlaying));
		soundMgr.FadeStopAll(0.25f);
		// 0.3 s is past the 0.25 s fade.
		Host.Run(0.3f);
		Show("FadeStopAll(0.25 s): playing \"" + Playing() + "\"");
		AudioClip ambience = Host.AudioClip("ambience", 5f);
		soundMgr.PlayClipUnmanaged(ambience, true);
		Host.Run(1f);
		// The source is taken before release, so the same source is inspected afterwards.
		AudioSource held = soundMgr.GetSourceFromClip(ambience);
		Show("unmanaged ambience: its source playing " + held.isPlaying + ", looping " + held.loop);
		soundMgr.ReleaseUnmanaged(ambience);
		Host.Step();
		Show("ReleaseUnmanaged(ambience): its source playing " + held.isPlaying);
	}

	public void Screens()
	{
		Show("-- screens");
		Show("TitleScreen visible " + title.TitleScreenVisible() + ", " + title.animClip.name + " playing " + title.animComp.IsPlaying(title.animClip.name));
		// Waits up to 6 s for the title object to deactivate, then prints the time it did.
		Host.RunUntil(() => !title.gameObject.activeSelf, 6f);
		Show("TitleScreen hid itself at t=" + F(Time.time) + ": visible " + title.TitleScreenVisible() + ", pre-warm camera " + title.camPreWarms[0].enabled);

		// The callback prints the time it fires, to compare with start.
		summary.SummaryOverCB = () => Show("SummaryOverCB at t=" + F(Time.time));
		float start = Time.time;
		// Asks for credits 250 times 3. The three "number" read-backs show what each placement
		// wrote.
		summary.DoSummaryScreen(SummaryScreen.ESummaryType.EST_credits, 250, 3);
		Host.Step();
		Show("SummaryScreen at t=" + F(start) + ": credits " + Text(summary.creditPlacementTransform) + " x " + Text(summary.multiplierPlacementTransform) +
			" = " + Text(summary.totalPlacementTransform) + ", camera " + summary.GetComponent<Camera>().enabled + ", " + summary.summaryClip.name + " playing " + soundMgr.SoundPlaying("summary"));
		Host.Run(6f);
		Show("summary over: total shows " + Text(summary.totalPlacementTransform));

		transition.screenObscuredCB = () => Show("screenObscuredCB at t=" + F(Time.time));
		transition.DoTransition();
		// Waits up to 3 s. screenObscuredCB prints when it fires during the transition.
		Host.RunUntil(() => !transition.Playing, 3f);
		Show("transition done at t=" + F(Time.time));

		// Two popups at the same place, lasting 2 s and 1 s. The reading at 1.3 s is past the 1 s
		// popup but not the 2 s one, and the reading at 2.3 s is past both.
		dialogs.DoDialog("Bonus round!", new Vector3(0, 100, 0), 2f);
		dialogs.DoDialog("5 free spins", new Vector3(0, 100, 0), 1f);
		Show("DialogPopupMgr: " + Popups());
		Host.Run(1.3f);
		Show("after 1.3 s: " + Popups());
		Host.Run(1f);
		Show("after 2.3 s: " + Popups());

		// A 5 s award: the readings come at about 2.1 s and 5.1 s.
		serverCredits.DoServerCreditAward("Server gift: 500 credits", 5f);
		Host.Step();
		Show("ServerCredits award: \"" + serverCredits.tm.text + "\", camera " + serverCredits.serverCamera.enabled + ", confetti " + serverCredits.particles.isPlaying);
		Host.Run(2.1f);
		Show("after 2 s: camera " + serverCredits.serverCamera.enabled + ", confetti " + serverCredits.particles.isPlaying);
		Host.Run(3f);
		Show("after 5 s: \"" + serverCredits.tm.text + "\", camera " + serverCredits.serverCamera.enabled);

		// Three retriggers for two holders. The following readings show how the extra request is
		// handled and what is left after 3.5 s.
		retrigger.ShowRetrigger(5);
		retrigger.ShowRetrigger(8);
		retrigger.ShowRetrigger(15);
		Host.Step(2);
		Show("ShowRetrigger(5), (8), (15) with two banners: " + Banners());
		Host.Run(3.5f);
		Show("after 3.5 s: " + Banners());
		retrigger.ShowRetrigger(15);
		retrigger.ShowRetrigger(20);
		Host.Step(2);
		Show("ShowRetrigger(15), (20): " + Banners());
		Host.Run(3.5f);

		// Two achievements are asked for back to back; the argument, labelled coins seconds, is
		// 2.0 and 1.0. They are sampled after 1.5, 3 and 5 s.
		achievements.ShowBigWin(2.0);
		achievements.ShowBiggestWin(1.0);
		Host.Step(2);
		Show("ShowBigWin(coins 2 s), ShowBiggestWin(coins 1 s): " + Achievements());
		Host.Run(1.5f);
		Show("after 1.5 s: " + Achievements());
		Host.Run(1.5f);
		Show("after 3 s: " + Achievements());
		Host.Run(2f);
		Show("after 5 s: " + Achievements());
	}

	string Popups()
	{
		// FindSceneObjectsOfType returns only active scene objects, so the inactive template is
		// never counted and only its clones match by name. The result is the count followed by
		// each quoted text.
		string[] texts = UnityEngine.Object.FindSceneObjectsOfType(typeof(TextMesh)).Cast<TextMesh>().Where(t => t.name == "DialogText(Clone)").Select(t => "\"" + t.text + "\"").ToArray();
		return texts.Length + " popups " + string.Join(" ", texts);
	}

	string Banners()
	{
		// For each holder this gives its name, whether it is playing, and the names of the enabled
		// renderers in its subtree. GetComponentsInChildren also includes the holder's own
		// renderer, if it has one.
		return string.Join("; ", retriggerSpins.Select(r => r.name + (r.playing ? " playing " : " idle ") +
			string.Join(",", r.GetComponentsInChildren<MeshRenderer>().Where(m => m.enabled).Select(m => m.name))));
	}

	string Achievements()
	{
		// The same form as Banners, followed by whether the shared coin dumper's particles are
		// playing.
		return string.Join("; ", achievementAnims.Select(a => a.name + (a.playing ? " playing " : " idle ") +
			string.Join(",", a.GetComponentsInChildren<MeshRenderer>().Where(m => m.enabled).Select(m => m.name)))) +
			"; coins " + (coinDumper.GetComponent<ParticleSystem>().isPlaying ? "pouring" : "stopped");
	}
}
