using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FreeSpinTests : HostTest
{
	// "bonus217": the base game's first max-bet spin shows three free-spin scatters (8 free spins).
	static FreeSpinsScene Start(bool automaticPlay, bool forceRetrigger = false)
	{
		FreeSpinsScene s = FreeSpinsScene.Build();
		s.slot.rng.SeedFromString("bonus217");
		s.witch.automaticPlay = automaticPlay;
		s.witch.ForceRetrigger = forceRetrigger;
		Host.Step(2);
		// Enough credits for the max bet, which the bank check below takes as 50.
		s.slot.bank.SetCredits(1000);
		Host.Click(s.slot.maxSpinButton);
		Assert.True(Host.RunUntil(() => s.slot.bank.freeSpinGadget.activeSelf, 10f));
		return s;
	}

	// Runs through the next free spin until the spin after it starts or the round is over, calling eachFrame on
	// the frames after its reels stopped.
	static void FinishSpin(FreeSpinsScene s, Action eachFrame = null)
	{
		Assert.True(Host.RunUntil(() => s.Spinning(), 10f));
		Assert.True(Host.RunUntil(() => !s.Spinning(), 10f));
		Host.RunUntil(() =>
		{
			if (eachFrame != null)
			{
				eachFrame();
			}
			return s.Spinning() || s.RoundOver();
		}, 20f);
	}

	[Fact]
	public void TheBaseGamesScattersStartARoundThatPlaysItsSpinsAndHandsItsCreditsBack()
	{
		FreeSpinsScene s = Start(true);
		Assert.Equal("8", s.slot.bank.freeSpinText.text);

		int spins = 0;
		while (!s.RoundOver())
		{
			++spins;
			FinishSpin(s);
		}
		long won = s.witch.GetCreditsWon();
		Assert.Equal(8, spins);
		Assert.True(won > 0);
		Assert.True(Host.RunUntil(() => s.slot.maxSpinButton.interactable, 10f));

		// the base bank: 1000 - the max bet 50 + the 3 scatters' pay 10, then the round's credits
		Assert.Equal(960 + won, s.slot.bank.CurrentCredits);
		Assert.Equal("\nBonus pays " + won + " credits", s.slot.lineBetText.text);
		Assert.False(s.slot.bank.freeSpinGadget.activeSelf);
		Assert.Equal("50", s.slot.totalBetMeter.GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void ThreeScattersInAFreeSpinRetriggerTheRoundAndAddItsSpins()
	{
		// ForceRetrigger puts two scatters on every free spin; the second spin brings a third
		FreeSpinsScene s = Start(true, true);
		Animation banner = s.witch.freeSpinGameObject.GetComponent<Animation>();
		int spins = 0;
		string atStop = null, afterAward = null;
		// Capped at 8 spins, so a missing retrigger ends the loop instead of running on.
		while (afterAward == null && ++spins < 8)
		{
			// Reset each spin, so atStop holds the count seen on the first frame after that spin's
			// reels stopped.
			atStop = null;
			FinishSpin(s, () =>
			{
				atStop = atStop ?? s.slot.bank.freeSpinText.text;
				if (banner.isPlaying && afterAward == null)
				{
					afterAward = s.slot.bank.freeSpinText.text;
				}
			});
		}

		Assert.Equal(2, spins);
		// Two of 8 spins used leaves 6; the retrigger's 8 more make 14.
		Assert.Equal("6", atStop);
		Assert.Equal("14", afterAward);
	}

	// Clicks spin and waits until the free spin stopped and was evaluated; false if no spin started.
	static bool ClickSpin(FreeSpinsScene s)
	{
		Host.Click(s.slot.spinButton);
		// Not asserted, since a click after the spins run out starts nothing.
		bool started = Host.RunUntil(() => s.Spinning(), 3f);
		Assert.True(Host.RunUntil(() => !s.Spinning(), 10f));
		// Time for the stopped spin to be evaluated and its wilds locked before the next click.
		Host.Run(4f);
		return started;
	}

	[Fact]
	public void AWildThatShowsStaysLockedAsAWildOnTheNextSpins()
	{
		FreeSpinsScene s = Start(false);
		var locked = new List<KeyValuePair<int, int>>();
		int heldOverOtherSymbols = 0;
		for (int spin = 0; spin < 4; ++spin)
		{
			Assert.True(ClickSpin(s));
			List<KeyValuePair<int, int>> wilds = s.witch.evr.GetSymbols(ESymbols.eSymWild);
			foreach (KeyValuePair<int, int> pos in locked)
			{
				ReelGameObject reel = s.witch.rgoList[pos.Key];
				// A locked place must show the wild object even where the reel strip holds another
				// symbol.
				Assert.Equal("w", reel.GetGameObjectAtIndex(-pos.Value).name);
				Assert.Contains(pos, wilds);
				if (s.witch.evr.GetSymbol(pos.Key, reel.GetStopAtIndex(-pos.Value)) != ESymbols.eSymWild)
				{
					++heldOverOtherSymbols;
				}
			}
			// Places locked after this spin are checked on the next one.
			locked = s.witch.stuckWildHashList.ToList();
		}
		// At least 3 times a lock covered a non-wild symbol, so the wilds come from locking and
		// not chance.
		Assert.True(heldOverOtherSymbols >= 3);
	}

	[Fact]
	public void TheRoundEndsWhenItsSpinsRunOutAndNoMoreSpinsStart()
	{
		FreeSpinsScene s = Start(false);
		for (int spin = 0; spin < 8; ++spin)
		{
			Assert.True(ClickSpin(s));
		}
		Assert.Equal("0", s.slot.bank.freeSpinText.text);

		// the ninth click starts no free spin; the tally ends the round
		Assert.False(ClickSpin(s));
		Assert.True(s.RoundOver());
		// The third word is the amount: "\nBonus pays 120 credits" gives 120.
		long won = long.Parse(s.slot.lineBetText.text.Split(' ')[2]);
		Assert.Equal("\nFree spins won " + won + " credits", s.witch.lineBetText.text);
		Assert.Empty(s.witch.stuckWildHashList);
		Assert.False(s.slot.bank.freeSpinGadget.activeSelf);
	}
}
