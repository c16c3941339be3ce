/*
 * Plays whole rounds in SlotScene with a string-seeded random generator, so stops and wins repeat
 * from run to run. Start builds the scene, optionally adding a bonus-game component, seeds the
 * generator and steps two frames before play. The tests follow the bank through bets and wins, an
 * unaffordable bet, an early stop, a restart, the win banners and a free-spin bonus whose credits
 * the base game multiplies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SlotGameTests : HostTest
{
	// A free-spin game whose award is doubled, to see the base game multiply the bonus credits.
	class DoublingFreeSpins : ReelControlFSM
	{
		/// <summary>
		/// A multiplier of 2 makes the base game add twice the bonus credits, as the last test
		/// checks.
		/// </summary>
		public override int GetMultiplierWon() { return 2; }
	}

	static SlotScene Start(string seed, System.Func<GameObject, ReelControlFSM> bonus = null)
	{
		SlotScene s = SlotScene.Build(bonus);
		s.rng.SeedFromString(seed);
		Host.Step(2);
		return s;
	}

	static bool Stopped(ReelControlFSM g)
	{
		// A reel counts as stopped once it is done spinning or ready again.
		return g.rgoList.TrueForAll(r => r.DoneSpinning() || r.ReadyToSpin());
	}

	[Fact]
	public void SeededSpinPaysWhatEvaluatorReelComputesForTheStopsAndMovesTheBankByBetAndWin()
	{
		SlotScene s = Start("slot");
		s.Spin("spin 1");
		Host.Click(s.rightBetButton);
		// Each right-bet click adds 10 to the total bet, 10 to 20 to 30, so spin 3 costs 30.
		Host.Click(s.rightBetButton);
		s.Spin("spin 2");
		long before = s.bank.CurrentCredits;

		s.Spin("spin 3");

		List<int> stops = s.game.rgoList.Select(r => r.GetStopAtIndex(0)).ToList();
		// The evaluator is rerun on the reels' top stops to work out the pay apart from the bank.
		s.game.evr.SetStopsAndBet(stops, 3, 3);
		s.game.evr.CompleteEvaluation();
		long expected = s.game.evr.GetGroupedPayWins().Sum(g => g.LinePayWinList[0].Pay.Pay * g.LinePayWinList[0].LineBet * g.Multiplier * g.LineMultiplier);
		Assert.True(expected > 0);
		// Bank after = before − 30 bet + recomputed win.
		Assert.Equal(before - 30 + expected, s.bank.CurrentCredits);
		Assert.Equal(s.bank.CurrentCredits.ToString(), s.Credits());
	}

	[Fact]
	public void NoSpinStartsWhenTheBankCannotCoverTheBet()
	{
		SlotScene s = Start("slot");
		s.bank.SetCredits(5);

		Host.Click(s.spinButton);
		Host.Step(10);

		Assert.All(s.game.rgoList, r => Assert.True(r.ReadyToSpin()));
		Assert.Equal(5, s.bank.CurrentCredits);
		Assert.Contains("Not enough credits for a bet of 10", Host.Log);
	}

	[Fact]
	public void SpinPressedWhileTheReelsTurnStopsThemEarly()
	{
		SlotScene s = Start("slot");
		float start = Time.time;
		Host.Click(s.spinButton);
		Host.RunUntil(() => Stopped(s.game), 5f);
		float normal = Time.time - start;
		s.WaitForReady();

		// pressed before the staggered reels have all started: the press waits for them, then stops them all
		start = Time.time;
		Host.Click(s.spinButton);
		// Four frames in, the reels have not all started; the second press must still stop them
		// early.
		Host.Step(4);
		Host.Click(s.spinButton);
		Host.RunUntil(() => Stopped(s.game), 5f);

		// Stopping early must save at least 0.3 seconds against the normal spin.
		Assert.True(Time.time - start < normal - 0.3f);
	}

	[Fact]
	public void TheBankAndBetSurviveARestart()
	{
		SlotScene s = Start("slot");
		Host.Click(s.rightBetButton);
		s.Spin("spin 1");
		long credits = s.bank.CurrentCredits;
		Assert.Equal(980, credits);
		Assert.True(PlayerPrefs.HasKey("SEED1"));
		var kept = new CALRERARandom();
		kept.InitSeeds((uint)PlayerPrefs.GetInt("SEED1"), (uint)PlayerPrefs.GetInt("SEED2"), (uint)PlayerPrefs.GetInt("SEED3"));

		Host.Reset();
		s = SlotScene.Build();
		// A generator loaded from the saved seeds and the rebuilt scene's generator give the same
		// next number.
		Assert.Equal(kept.GetRand(), s.rng.GetRand());
		Host.Step(2);

		Assert.Equal(credits, s.bank.CurrentCredits);
		Assert.Equal("20", s.totalBetMeter.GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void BigWinsShowTheirBannerAboveFiveTimesTheRateAndARecordShowsTheBiggestWin()
	{
		SlotScene s = Start("slot");
		Renderer biggest = s.biggestWinBanner.GetComponent<Renderer>();
		Renderer big = s.bigWinBanner.GetComponent<Renderer>();
		ParticleSystem coins = s.achievements.achievementObjects[0].coinDumper.GetComponent<ParticleSystem>();

		// 100 on a bet of 10 is 10 times, and the first win is the biggest so far, so only the
		// record banner shows.
		s.bank.AddWin(100, 10, s.achievements);
		Host.Step();
		Assert.True(biggest.enabled);
		Assert.False(big.enabled);
		Host.Run(5f);

		// 60 on 10 is 6 times, above five: the big-win banner and the coin dumper start.
		s.bank.AddWin(60, 10, s.achievements);
		Host.Step();
		Assert.True(big.enabled);
		Assert.True(coins.isPlaying);
		Host.Run(8f);

		// 50 on 10 is exactly 5 times, not above five, and no record: no banner, no coins.
		s.bank.AddWin(50, 10, s.achievements);
		Host.Step();
		Assert.False(big.enabled || biggest.enabled);
		Assert.False(coins.isPlaying);
	}

	[Fact]
	public void FreeSpinScattersHandTheRoundToTheBonusGameWhoseCreditsTimesMultiplierTheBaseAdds()
	{
		SlotScene s = Start("bonus217", go => go.AddComponent<DoublingFreeSpins>());
		s.bonusGame.automaticPlay = true;
		long baseCredits = 0;

		Host.Click(s.maxSpinButton);
		Assert.True(Host.RunUntil(() =>
		{
			// Taken every frame until the gadget appears, leaving the bank as it stood just before
			// the bonus.
			if (!s.bank.freeSpinGadget.activeSelf)
			{
				baseCredits = s.bank.CurrentCredits;
			}
			return s.bank.freeSpinGadget.activeSelf;
		}, 10f));
		// 8 free spins for 3 scatters; the first is already spinning
		Assert.Equal("7", s.bank.freeSpinText.text);

		bool win;
		Assert.True(Host.RunUntil(() => s.bonusGame.BonusDone(out win), 120f));
		long bonusCredits = s.bonusGame.GetCreditsWon();
		Assert.True(bonusCredits > 0);
		Host.Step(2);

		// The base adds the bonus credits times DoublingFreeSpins' multiplier of 2.
		Assert.Equal(baseCredits + 2 * bonusCredits, s.bank.CurrentCredits);
		Assert.Equal("\nBonus pays " + 2 * bonusCredits + " credits", s.lineBetText.text);
	}
}
