/*
 * Builds the pick bonus from code: managers, a camera rig, road path clips, gem places, prefabs,
 * sprites, a win meter and materials. Play starts the bonus as the base game would through
 * InitBonus and StartBonus. It then loops, clicking the first touchable gem, waiting for the win
 * meter to finish and printing what was revealed, until BonusDone. Run plays two bonuses with
 * different seeds and scatter counts, reseeding the RandomMgr before each.
 */
using System;
using System.Linq;
using UnityEngine;

// Scene "pick": PickBonusFSM with its five gem places a row and four final places, the gem and award
// prefabs, the road, wizard and character sprites, its camera rig (CameraAnimController), the win meter, the
// CustomFont awards are written in, a SoundMgr, a RandomMgr and ConfigMath (which gives the bonus its row values).
// The base game hands the bonus on through IBonus: Run does the same.
public sealed class PickScene
{
	public PickBonusFSM pick;
	public RandomMgr rng;

	/// <summary>
	/// Prefabs sit at z = 5000 with an unlit material, and the Animation is added only when a clip
	/// name is given; its clip lasts 0.5 s.
	/// </summary>
	static GameObject Prefab(string name, string clip = null, WrapMode wrap = WrapMode.Once)
	{
		var go = new GameObject(name);
		go.transform.localPosition = new Vector3(0, 0, 5000);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(new Shader { name = "Unlit/Texture" });
		if (clip != null)
		{
			go.AddComponent<Animation>().clip = Host.AnimationClip(clip, 0.5f, wrap);
		}
		return go;
	}

	static SpriteGameObject Sprite(string image, string name, Transform parent)
	{
		SpriteGameObject sgo = SpriteGameObject.CreateSpriteGameObject(image);
		sgo.name = name;
		sgo.transform.parent = parent;
		return sgo;
	}

	static Transform[] Places(string name, int count, float y, Transform parent)
	{
		return Enumerable.Range(0, count).Select(i =>
		{
			var place = new GameObject(name + i);
			place.transform.parent = parent;
			// With integer count / 2, x = (i - count / 2) * 160. Five places span -320 to 320, and
			// four span -320 to 160.
			place.transform.localPosition = new Vector3((i - count / 2) * 160, y, 0);
			return place.transform;
		}).ToArray();
	}

	public static PickScene Build()
	{
		var scene = new PickScene();
		Host.LoadScene(() =>
		{
			new GameObject("SoundMgr").AddComponent<SoundMgr>().sounds = new[] { Host.AudioClip("bonus_music_vb", 20f), Host.AudioClip("bling", 0.5f) };
			scene.rng = new GameObject("RandomMgr").AddComponent<RandomMgr>();
			new GameObject("ConfigMath").AddComponent<ConfigMath>();

			var root = new GameObject("PickBonus");
			root.AddComponent<Camera>();
			var rig = new GameObject("CameraRig");
			rig.transform.parent = root.transform;
			rig.AddComponent<Animation>().AddClip(Host.AnimationClip("CameraUp", 1f), "CameraUp");
			var cam3D = new GameObject("Camera3D");
			cam3D.transform.parent = rig.transform;
			var road = new GameObject("Road");
			road.transform.parent = root.transform;
			Animation roadAnim = road.AddComponent<Animation>();
			// The road's Animation and pathAnims get the same four clips, Path1 to Path4, each
			// added under its own name.
			AnimationClip[] paths = Enumerable.Range(1, 4).Select(i => Host.AnimationClip("Path" + i, 1f)).ToArray();
			foreach (AnimationClip clip in paths) roadAnim.AddClip(clip, clip.name);
			var meterGo = new GameObject("WinMeter");
			meterGo.transform.parent = root.transform;
			meterGo.AddComponent<TextMesh>();

			scene.pick = root.AddComponent<PickBonusFSM>();
			PickBonusFSM p = scene.pick;
			p.pickTransforms = Places("Gem", 5, 0, root.transform);
			p.finalPickTransforms = Places("Final", 4, 200, root.transform);
			p.pickObject = Prefab("Gem", "GemIdle", WrapMode.Loop);
			p.pickObject.AddComponent<BoxCollider>();
			p.pickObject.AddComponent<PickObjectTouch>();
			p.pickParticleBurst = new GameObject("PickBurst").AddComponent<ParticleSystem>();
			p.witchSteam = new GameObject("WitchSteam").AddComponent<ParticleSystem>();
			p.backgroundBaseObject = road;
			p.pathAnims = paths;
			p.camera3DScene = cam3D.AddComponent<Camera>();
			p.cam = p.camera3DScene;
			p.camAnimController = rig.AddComponent<CameraAnimController>();
			p.creditAwardPrefab = new GameObject("CreditAward");
			p.creditAwardPrefab.AddComponent<Animation>().clip = Host.AnimationClip("CreditScaleIn", 0.5f);
			// Eight outcome prefabs are made, one per name in the order given.
			p.outcomeCharAwardPrefabs = new[] { "Scarecrow", "Tinman", "Lion", "Dorothy", "Shoes", "Brain", "Heart", "Courage" }.Select(n => Prefab(n)).ToArray();
			p.outcomePoopPrefab = Prefab("Witch");
			p.outcomeUnPoopPrefab = Prefab("Bucket");
			p.poopTransition = Sprite("SYM6", "PoopTransition", root.transform);
			p.charactersFrame = Sprite("SYM7", "CharactersFrame", root.transform);
			p.gemFrame = Sprite("SYM8", "GemFrame", root.transform);
			p.wizardFrame = Sprite("SYM9", "WizardFrame", root.transform);
			p.characterSymbols = Enumerable.Range(1, 4).Select(i => Sprite("SYM" + i, "Character" + i, root.transform)).ToArray();
			// The four characters sit at y 300 with x at -400, -200, 0 and 200.
			for (int i = 0; i < 4; i++) p.characterSymbols[i].transform.localPosition = new Vector3((i - 2) * 200, 300, 0);
			p.bucketObject = Sprite("SYM10", "BucketSave", root.transform);
			p.winMeter = meterGo.AddComponent<Bangup>();
			p.winMeter.winMeter = true;
			p.goldCustomFont = ThreePickScene.DigitFont(root.transform);
			p.highLightMat = new Material(new Shader { name = "Highlight" });
			p.greyedMat = new Material(new Shader { name = "Greyed" });
			p.bwShader = new Shader { name = "BlackAndWhite" };
		});
		return scene;
	}

	/// <summary>The gems on show (a row's or the final ones).</summary>
	public PickObjectTouch[] Gems()
	{
		// Places are read row first, left to right, then the final places. A place counts only if
		// it holds a PickObjectTouch whose renderer is enabled.
		return pick.pickTransforms.Concat(pick.finalPickTransforms).Select(t => t.GetComponentInChildren<PickObjectTouch>())
			.Where(g => g != null && g.rend.enabled).ToArray();
	}

	/// <summary>The outcome under a gem's place.</summary>
	public OutcomeFSM Outcome(PickObjectTouch gem)
	{
		return gem.transform.parent.GetComponentsInChildren<OutcomeFSM>().First();
	}

	int Buckets()
	{
		// "BucketSave(" matches copies of bucketObject, which carry a suffix, and leaves out the
		// original sprite named "BucketSave".
		return UnityEngine.Object.FindSceneObjectsOfType(typeof(SpriteGameObject)).Cast<SpriteGameObject>().Count(b => b.name.StartsWith("BucketSave(") && b.Visible);
	}

	/// <summary>Hands the bonus on as the base game does, then picks the leftmost gem each time gems can be picked.</summary>
	public void Play(int numScatters, int betPerLine)
	{
		Console.WriteLine("[host] InitBonus(5, " + betPerLine + ", " + numScatters + "), StartBonus(0)");
		bool win;
		// InitBonus must come before StartBonus, and a Step follows so the bonus can run a frame
		// before gems are looked for.
		pick.InitBonus(5, betPerLine, numScatters);
		pick.StartBonus(0);
		Host.Step();
		// Each pass waits up to 15 s for a touchable gem or the end of the bonus, and the loop
		// ends when the wait fails or the bonus is done.
		while (Host.RunUntil(() => pick.BonusDone(out win) || Gems().Any(g => g.Touchable), 15f) && !pick.BonusDone(out win))
		{
			// Because Gems lists places left to right, the first touchable gem is the leftmost one
			// that can be picked.
			PickObjectTouch gem = Gems().First(g => g.Touchable);
			Transform place = gem.transform.parent;
			// The place and outcome are taken before the click, so they still describe the picked
			// gem afterwards.
			OutcomeFSM outcome = Outcome(gem);
			Host.Click(gem.gameObject);
			string shown = outcome.OutcomeResult + (outcome.OutcomeValue > 0 ? " " + ThreePickScene.FontText(outcome.textOb.transform) : "");
			// The report waits until the win meter has stopped counting and the bonus has either
			// ended or offered new gems.
			Host.RunUntil(() => pick.winMeter.DoneBanging() && (pick.BonusDone(out win) || Gems().Any(g => g.Touchable)), 15f);
			Console.WriteLine("[host] pick " + place.name + ": " + shown + ", win meter " + pick.winMeter.GetComponent<TextMesh>().text + ", characters shown " + pick.characterSymbols.Count(c => c.Visible) + ", bucket saves shown " + Buckets());
		}
		Console.WriteLine("[host] BonusDone: GetCreditsWon " + pick.GetCreditsWon() + " x GetMultiplierWon " + pick.GetMultiplierWon() +
			" = " + pick.GetCreditsWon() * pick.GetMultiplierWon());
	}

	public static void Run()
	{
		Host.Reset();
		PickScene scene = Build();
		// Two frames run before the first seed, and each Play is preceded by its own seed.
		Host.Step(2);
		scene.rng.SeedFromString("m");
		scene.Play(3, 2);
		Host.Run(1f);
		scene.rng.SeedFromString("n");
		scene.Play(5, 1);
	}
}
