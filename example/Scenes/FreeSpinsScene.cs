/*
 * Builds the slot scene with a free-spin bonus attached and plays one free-spin round to its end,
 * printing each spin as it goes. Build passes AddWitch to SlotScene.Build as a callback, which
 * puts the bonus and its wheel, buckets, particles and banner on the object the slot hands it and
 * sets the witch field. Run seeds the slot's RandomMgr, sets ForceRetrigger and automaticPlay,
 * sets the bank's credits and clicks max spin. PlayRound then polls Spinning and RoundOver spin by
 * spin until the round ends, and the base slot is printed after WaitForReady.
 */
using System;
using System.Linq;
using UnityEngine;

// Scene "freespins": the slot scene with WitchFreeSpinFSM as its free-spin bonus game (ConfigMath.bonusGame),
// beside it its wheel (WheelSimpleFSM), five buckets (BucketController), the steam and bucket-magic particles and the
// free-spin banner whose Animation plays on a retrigger.
public sealed class FreeSpinsScene
{
	public SlotScene slot;
	public WitchFreeSpinFSM witch;

	public static FreeSpinsScene Build()
	{
		var s = new FreeSpinsScene();
		// The witch field is set inside the callback, not from Build's return value, so it stays
		// null unless SlotScene.Build invokes the callback.
		s.slot = SlotScene.Build(go => s.witch = AddWitch(go));
		return s;
	}

	/// <summary>
	/// Each bonus piece is made this way so that it sits in the hierarchy of the object it belongs
	/// to.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// <summary>
	/// Every Animation made here has playAutomatically off, so the bucket dump and the banner clip
	/// play only when something starts them.
	/// </summary>
	static WitchFreeSpinFSM AddWitch(GameObject go)
	{
		WitchFreeSpinFSM w = go.AddComponent<WitchFreeSpinFSM>();

		GameObject wheelGo = Child(go, "Wheel");
		w.wheel = wheelGo.AddComponent<WheelSimpleFSM>();
		w.wheel.wheelAwardCenter = Child(wheelGo, "AwardCenter").transform;
		w.wheel.wheelTopObject = wheelGo;

		// ToArray forces the lazy Select to run once, so exactly five buckets, Bucket0 to Bucket4,
		// are created and kept.
		w.bucketControllers = Enumerable.Range(0, 5).Select(i =>
		{
			BucketController bucket = Child(go, "Bucket" + i).AddComponent<BucketController>();
			bucket.bucketGo = Child(bucket.gameObject, "BucketArt");
			bucket.bucketGo.AddComponent<MeshRenderer>();
			Animation dump = bucket.bucketGo.AddComponent<Animation>();
			dump.clip = Host.AnimationClip("bucketdump", 2f);
			dump.playAutomatically = false;
			bucket.waterSystem = Child(bucket.gameObject, "Water").AddComponent<ParticleSystem>();
			return bucket;
		}).ToArray();

		w.steamPrefab = Child(go, "Steam").AddComponent<ParticleSystem>();
		w.bucketMagic = Child(go, "BucketMagic").AddComponent<ParticleSystem>();
		w.freeSpinGameObject = Child(go, "FreeSpinsBanner");
		Animation banner = w.freeSpinGameObject.AddComponent<Animation>();
		banner.clip = Host.AnimationClip("freespinsawarded", 2f);
		banner.playAutomatically = false;
		return w;
	}

	public string SpinsLeft()
	{
		return slot.bank.freeSpinText.text;
	}

	public bool Spinning()
	{
		// A reel counts as mid-spin when it is neither ready to spin nor done spinning; an empty
		// rgoList gives false.
		return witch.rgoList.Exists(r => !r.ReadyToSpin() && !r.DoneSpinning());
	}

	public bool RoundOver()
	{
		bool win;
		// The win flag is discarded, and only whether the bonus is done matters here.
		return witch.BonusDone(out win);
	}

	/// <summary>Plays the free-spin round out, printing each spin's stops, symbols, win on the round's bank, locked
	/// wilds and spins left; after the first retrigger the ForceRetrigger cheat is cleared.</summary>
	public void PlayRound()
	{
		Animation banner = witch.freeSpinGameObject.GetComponent<Animation>();
		// Each pass waits up to 30 s for a spin to start or the round to end, and the loop stops
		// when that wait fails or the round is over; spin numbers the printed lines from 1.
		for (int spin = 1; Host.RunUntil(() => Spinning() || RoundOver(), 30f) && !RoundOver(); ++spin)
		{
			// Credits are taken before the spin so that the printed win is the difference after
			// it.
			long before = slot.bank.CurrentCredits;
			bool retriggered = false;
			string left = SpinsLeft();
			Host.RunUntil(() => !Spinning(), 30f);
			// This waits from the end of one spin until the next starts or the round ends,
			// sampling each frame in between. The |= keeps a banner play that starts and stops
			// between spins, and left ends up as the last count seen before the next spin.
			Host.RunUntil(() =>
			{
				if (Spinning())
				{
					return true;
				}
				retriggered |= banner.isPlaying;
				left = SpinsLeft();
				return RoundOver();
			}, 30f);
			Console.WriteLine("[host] free spin " + spin + ": stops " + slot.Stops(witch) + ", symbols " + string.Join(" ", witch.rgoList.Select(r =>
				r.GetGameObjectAtIndex(-1).name + "/" + r.GetGameObjectAtIndex(0).name + "/" + r.GetGameObjectAtIndex(1).name)) + ", won " +
				(slot.bank.CurrentCredits - before) + ", round credits " + slot.bank.CurrentCredits + ", locked wilds " + witch.stuckWildHashList.Count +
				", spins left " + left + (retriggered ? ", retrigger: free-spin banner played" : string.Empty));
			// After the first retrigger that is seen, later spins run with ForceRetrigger off.
			if (retriggered && witch.ForceRetrigger)
			{
				Console.WriteLine("[host] ForceRetrigger cleared in the inspector");
				witch.ForceRetrigger = false;
			}
		}
	}

	public static void Run()
	{
		Host.Reset();
		FreeSpinsScene s = Build();
		s.slot.rng.SeedFromString("bonus217");
		s.witch.ForceRetrigger = true;
		s.witch.automaticPlay = true;
		// Two frames run before the pieces are counted; "Steam(Clone)" matches copies that
		// Instantiate makes of steamPrefab, since Unity adds that suffix.
		Host.Step(2);
		Console.WriteLine("[host] bonus game's pieces: wheel " + s.witch.wheel.name + ", buckets with bucketDoneCB " +
			s.witch.bucketControllers.Count(b => b.bucketDoneCB != null) + ", steam particles " +
			Resources.FindObjectsOfTypeAll(typeof(ParticleSystem)).Count(p => p.name == "Steam(Clone)"));
		Console.WriteLine("[host] the bank is set to 1000 credits (Banking.SetCredits)");
		s.slot.bank.SetCredits(1000);
		s.slot.bank.EndBangups();
		Host.Step();
		Console.WriteLine("[host] start: credits " + s.slot.Credits() + ", bonus game's ForceRetrigger and automaticPlay set; click max spin");
		Host.Click(s.slot.maxSpinButton);
		// The free-spin gadget showing marks the base spin as having started the bonus; the wait
		// gives up after 10 s.
		Host.RunUntil(() => s.slot.bank.freeSpinGadget.activeSelf, 10f);
		Console.WriteLine("[host] base spin: stops " + s.slot.Stops(s.slot.game) + ", free-spin gadget shown " + s.slot.bank.freeSpinGadget.activeSelf +
			", spins left " + s.SpinsLeft());
		s.PlayRound();
		Console.WriteLine("[host] round over: bonus game shows \"" + s.witch.lineBetText.text.Trim() + "\", GetCreditsWon " + s.witch.GetCreditsWon());
		s.slot.Print(s.slot.WaitForReady());
		Console.WriteLine("[host] free-spin gadget shown " + s.slot.bank.freeSpinGadget.activeSelf + ", total bet " + s.slot.totalBetMeter.GetComponent<UnityEngine.UI.Text>().text);
		Host.Reset();
	}
}
