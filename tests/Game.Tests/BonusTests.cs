/*
 * Drives the bonus scenes through HostTest's simulated frame loop and checks what each pays and
 * shows. Each test builds a scene, steps two frames before using its components, seeds or
 * configures it, starts the bonus, then clicks objects and runs simulated time until a condition
 * holds within a cap. It then asserts credits, multipliers, animation states and label text.
 * StartPick and PickGem share the set-up and the wait, pick, wait cycle of the gem pick bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BonusTests : HostTest
{
	/// <summary>
	/// Kept in row order: the first test picks characters[row] for rows 0 to 3 and checks it
	/// against allowed[row], so reordering breaks the match.
	/// </summary>
	static readonly OutcomeFSM.EResult[] characters = { OutcomeFSM.EResult.ER_char_dorothy, OutcomeFSM.EResult.ER_char_scarecrow, OutcomeFSM.EResult.ER_char_tinman, OutcomeFSM.EResult.ER_char_lion };

	/// <summary>
	/// Seeds and starts only after two frames; the last InitBonus argument 3 matches the
	/// three-scatter values the first test expects, and betPerLine scales them, as dorothy's 50
	/// becomes 100 at a bet of 2.
	/// </summary>
	static PickScene StartPick(string seed, int betPerLine)
	{
		PickScene scene = PickScene.Build();
		Host.Step(2);
		scene.rng.SeedFromString(seed);
		scene.pick.InitBonus(5, betPerLine, 3);
		scene.pick.StartBonus(0);
		return scene;
	}

	/// <summary>Picks a gem hiding one of the results once gems can be picked; returns its value.</summary>
	static int PickGem(PickScene scene, params OutcomeFSM.EResult[] results)
	{
		bool win;
		// Fails the test unless some gem becomes touchable within 15 simulated seconds.
		Assert.True(Host.RunUntil(() => scene.Gems().Any(g => g.Touchable), 15f));
		Assert.False(scene.pick.BonusDone(out win));
		// First throws when no gem hides one of the results, so callers must ask for a result
		// still on the board; the value is read before the click.
		PickObjectTouch gem = scene.Gems().First(g => results.Contains(scene.Outcome(g).OutcomeResult));
		int value = scene.Outcome(gem).OutcomeValue;
		Host.Click(gem.gameObject);
		// This wait is not asserted, because the last pick of a game may end the bonus instead of
		// enabling more gems.
		Host.RunUntil(() => scene.pick.BonusDone(out win) || scene.Gems().Any(g => g.Touchable), 15f);
		return value;
	}

	[Fact]
	public void PickBonusHandedOnThroughIBonusPaysTheCharactersOfEachRowTimesTheFinalPicksMultiplier()
	{
		PickScene scene = StartPick("n", 2);
		// ConfigMath's values for three scatters: dorothy 50/60, scarecrow 60/70, tinman 80/90, lion 100/150, x bet.
		int[][] allowed = { new[] { 100, 120 }, new[] { 120, 140 }, new[] { 160, 180 }, new[] { 200, 300 } };
		long sum = 0;
		for (int row = 0; row < 4; row++)
		{
			int value = PickGem(scene, characters[row]);
			Assert.Contains(value, allowed[row]);
			sum += value;
		}
		PickGem(scene, OutcomeFSM.EResult.ER_power_courage);

		bool win;
		Assert.True(Host.RunUntil(() => scene.pick.BonusDone(out win), 10f));
		// Credits are the plain sum of the four character picks, for instance 100 + 140 + 160 +
		// 200 = 600; the courage pick's multiplier 5 is reported apart and does not change the win
		// meter.
		Assert.Equal(sum, scene.pick.GetCreditsWon());
		Assert.Equal(5, scene.pick.GetMultiplierWon());
		Assert.Equal(sum.ToString(), scene.pick.winMeter.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void PickWitchIsWashedAwayByABucketFoundEarlierElseEndsTheBonus()
	{
		PickScene scene = StartPick("p", 1);
		bool win;
		// The bucket picked first lets the witch picked next pass, so the bonus keeps running with
		// touchable gems.
		PickGem(scene, OutcomeFSM.EResult.ER_unfail);
		PickGem(scene, OutcomeFSM.EResult.ER_fail);
		Assert.False(scene.pick.BonusDone(out win));
		Assert.True(scene.Gems().Any(g => g.Touchable));
		long credits = PickGem(scene, characters[0]);

		// A second witch with no further bucket ends the bonus; only the one character counts, and
		// with no power pick the multiplier stays 1.
		PickGem(scene, OutcomeFSM.EResult.ER_fail);
		Assert.True(Host.RunUntil(() => scene.pick.BonusDone(out win), 10f));
		Assert.Equal(credits, scene.pick.GetCreditsWon());
		Assert.Equal(1, scene.pick.GetMultiplierWon());
	}

	[Fact]
	public void PickSimulationDrawsEachRowUntilItsCharacterOrTheWitch()
	{
		PickScene scene = PickScene.Build();
		Host.Step(2);
		scene.rng.SeedFromString("s");
		// Characters worth 1, every other box 0 and no buckets: a game the witch did not end found all four characters.
		Func<int, RandomMgr.SWeightedList> only = v => new RandomMgr.SWeightedList(new[] { new RandomMgr.SWeightValue(v, 1) });
		RandomMgr.SWeightedList[] row = Enumerable.Range(0, 8).Select(i => only(i < 4 ? 0 : 1)).ToArray();
		scene.pick.SetMath(new[] { row, row, row }, Enumerable.Range(0, 4).Select(i => only(1)).ToArray());
		for (int game = 0; game < 200; game++)
		{
			Assert.Contains(scene.pick.SimGame(0, 5, 1, 3, false), new long[] { 0, 1, 2, 3, 12, 20, 40 });
		}
	}

	[Fact]
	public void WheelButtonSpinsTheCreditWheelToAPlaceHoldingTheDrawnValueThenTheMultiplierWheel()
	{
		Host.Seed(5);
		WheelScene scene = WheelScene.Build();
		Host.Step(2);
		scene.rng.SeedFromString("wheel");
		scene.wheel.InitBonus(5, 2, 4);
		scene.wheel.StartBonus(0);
		Host.Run(0.5f);
		Host.Click(scene.status.button.gameObject);

		bool win;
		Assert.True(Host.RunUntil(() => scene.wheel.BonusDone(out win), 60f));
		long credits = scene.wheel.GetCreditsWon();
		// The credit wheel's values are per line bet: at a bet of 2 a win of 50 is the wheel value
		// 25.
		Assert.Contains(credits / 2, new long[] { 5, 10, 25, 50, 100, 250, 500 });
		// StopAt maps a wheel's rotation to one of its places, 10 on the credit wheel; the inner
		// multiplier wheel's 8 places need innerWheelStopAngleOffset and their label is the
		// multiplier followed by x.
		int creditPlace = WheelScene.StopAt(scene.wheel.wheelAwardCenter, 10, 0f);
		Assert.Equal(credits.ToString(), ThreePickScene.FontText(scene.wheel.wheelAwardXfms[creditPlace]));
		int multPlace = WheelScene.StopAt(scene.wheel.wheelMultiplierCenter, 8, scene.wheel.innerWheelStopAngleOffset);
		Assert.Equal(scene.wheel.GetMultiplierWon() + "x", ThreePickScene.FontText(scene.wheel.wheelMultiplierXfms[multPlace]));
		Assert.Equal(credits.ToString(), scene.status.winMeter.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void SimpleWheelStopsOnItsTargetAfterTheButtonOrAFastSwipe()
	{
		SimpleWheelScene scene = SimpleWheelScene.Build();
		Host.Step(2);
		scene.wheel.SpinWheel(WheelSimpleFSM.EWheelPosition.EWP_5);
		Host.Step(2);
		Host.Click(scene.spinButton.gameObject);
		Assert.True(Host.RunUntil(() => scene.wheel.BonusDone(), 60f));
		Assert.Equal(WheelSimpleFSM.EWheelPosition.EWP_5, scene.Shown());

		Host.Run(1.5f);
		scene.wheel.SpinWheel(WheelSimpleFSM.EWheelPosition.EWP_9);
		Host.Step(2);
		// A drag of 150 in 0.2 seconds is fast enough to spin the wheel to its target, as the
		// button does.
		scene.Swipe(150f, 0.2f);
		Assert.True(Host.RunUntil(() => scene.wheel.BonusDone(), 60f));
		Assert.Equal(WheelSimpleFSM.EWheelPosition.EWP_9, scene.Shown());
	}

	[Fact]
	public void SimpleWheelIgnoresASwipeSlowerThanItsThreshold()
	{
		SimpleWheelScene scene = SimpleWheelScene.Build();
		Host.Step(2);
		scene.wheel.SpinWheel(WheelSimpleFSM.EWheelPosition.EWP_3);
		Host.Step(2);
		// A drag of 90 over a whole second is too slow: the wheel keeps the angle the drag left it
		// at and never finishes.
		scene.Swipe(90f, 1f);
		float dragged = scene.wheel.wheelAwardCenter.localEulerAngles.z;
		Host.Run(3f);
		Assert.Equal(dragged, scene.wheel.wheelAwardCenter.localEulerAngles.z);
		Assert.False(scene.wheel.BonusDone());
	}

	[Fact]
	public void SimpleWheelStartedAsABonusSpinsToASpaceAndStops()
	{
		SimpleWheelScene scene = SimpleWheelScene.Build();
		Host.Step(2);
		scene.wheel.InitBonus(5, 1, 3);
		scene.wheel.StartBonus(0);
		Host.Step(2);
		Host.Click(scene.spinButton.gameObject);
		Assert.True(Host.RunUntil(() => scene.wheel.BonusDone(), 60f));
	}

	[Fact]
	public void SimpleWheelSimulationPaysAWheelValueTimesTheBet()
	{
		SimpleWheelScene scene = SimpleWheelScene.Build();
		Host.Step(2);
		RandomMgr.SWeightedList values = new RandomMgr.SWeightedList(new[] { new RandomMgr.SWeightValue(25, 1), new RandomMgr.SWeightValue(500, 1) });
		// The two allowed results are 100 plus the drawn value times the bet of 2: 25 gives 150
		// and 500 gives 1100.
		scene.wheel.SetMath(new[] { new[] { 10, 25, 500 }, new[] { 2 } }, new[] { values }, null);
		Assert.Contains(scene.wheel.SimGame(100, 5, 2, 3), new[] { 150, 1100 });
	}

	[Fact]
	public void PickControlPooperEndsThePickingRevealsTheRestGreyedAndRestartsTheBonus()
	{
		Host.Seed(4);
		PickControlScene scene = PickControlScene.Build();
		Host.Run(0.5f);
		int i = 0;
		// Pick returns true on the pooper; until then each pick adds 150, so after i picks the
		// total is 150 * i.
		while (!scene.Pick(i++))
		{
			Assert.Equal(150 * i, scene.control.totalCreditsWon);
		}
		Assert.True(Host.RunUntil(() => scene.picks.Skip(i).All(p => p.GetComponent<Animation>().IsPlaying("grey_reveal") || p.GetComponent<Animation>().IsPlaying("grey_pooper")), 5f));
		// The pooper at index i - 1 pays nothing, so the total stays at the picks before it.
		Assert.Equal(150 * (i - 1), scene.control.totalCreditsWon);
		// Greyed reveals show 150 and a greyed pooper shows an empty label.
		Assert.All(Enumerable.Range(i, 25 - i), k => Assert.Equal(scene.picks[k].GetComponent<Animation>().IsPlaying("grey_reveal") ? "150" : "", scene.Text(k)));
		int touched = Host.Log.Count(l => l.StartsWith("BonusItemTouched"));
		Host.Click(scene.picks[24]);
		// A click on a greyed pick no longer reaches BonusItemTouched.
		Assert.Equal(touched, Host.Log.Count(l => l.StartsWith("BonusItemTouched")));

		// The bonus restarts on its own, and one frame later every label is cleared.
		Assert.True(Host.RunUntil(() => scene.control.gamesPlayed == 1, 5f));
		Host.Step();
		Assert.All(Enumerable.Range(0, 25), k => Assert.Equal("", scene.Text(k)));
		Host.Run(0.5f);
		scene.Pick(0);
		Assert.Equal(touched + 1, Host.Log.Count(l => l.StartsWith("BonusItemTouched")));
	}

	[Fact]
	public void PickControlBoardPickedToTheEndWithoutAPooperCountsTheLastAward()
	{
		Host.Seed(1);
		PickControlScene scene = PickControlScene.Build();
		// Limits the board to three picks, so it runs out before any pooper appears.
		scene.control.goPickArray = scene.picks.Take(3).ToArray();
		Host.Run(0.5f);
		for (int i = 0; i < 3; i++)
		{
			Assert.False(scene.Pick(i));
		}
		Assert.True(Host.RunUntil(() => scene.control.gamesPlayed == 1, 5f));
		// All three picks count, 3 * 150 = 450, including the last one that ends the board.
		Assert.Equal(450, scene.control.totalCreditsWon);
	}

	[Fact]
	public void ThreePickRevealsTheClickedChipsValueThenTheOthersThenCompletes()
	{
		Host.Seed(1);
		ThreePickScene scene = ThreePickScene.Build();
		Host.Step(2);
		scene.threePick.StartIt(new List<int> { 8, 10, 15 });
		Host.Run(1f);
		ButtonScript chip = scene.chips[0];
		// The expected value is looked up by the parent's index in chipHelpers, not by the chip's
		// index in chips.
		int place = Array.IndexOf(scene.threePick.chipHelpers, chip.transform.parent.gameObject);
		Host.Click(chip.gameObject);
		Host.Step();

		Assert.Equal(place, scene.threePick.GetPickIndex());
		Assert.False(chip.GetComponent<SpriteGameObject>().Visible);
		Assert.Equal(2, scene.chips.Count(c => c.GetComponent<SpriteGameObject>().Visible));
		Assert.Equal(new[] { 8, 10, 15 }[place].ToString(), ThreePickScene.FontText(chip.transform.parent));
		Assert.True(scene.threePick.pickedText.Visible);
		// After 2.1 more seconds the other two chips are revealed as well, and the bonus must
		// complete within 3 seconds.
		Host.Run(2.1f);
		Assert.Equal(0, scene.chips.Count(c => c.GetComponent<SpriteGameObject>().Visible));
		Assert.True(Host.RunUntil(() => scene.threePick.Complete(), 3f));
	}

	[Fact]
	public void PyramidDoorClickPicksItsBoxShowsTheAwardAndCallsBackDone()
	{
		PyramidScene scene = PyramidScene.Build();
		Host.Step(2);
		scene.Deal(new[] { 50, 250, 100 });
		Host.Click(scene.doors[2]);
		Assert.True(Host.RunUntil(() => scene.boxes[2].Done, 3f));
		Host.Step(2);

		// Door 2 calls back picked, then done, with 0, 0 and 2, and its box shows the third dealt
		// value, 100.
		Assert.Equal(new[] { "callbackPicked(0,0,2)", "callbackDone(0,0,2)" }, scene.calls);
		Assert.Equal("100", scene.Award(2));
		Assert.False(scene.doors[2].GetComponent<Renderer>().enabled);
		// Once a box is open, a click on another door opens nothing and adds no callback.
		Host.Click(scene.doors[0]);
		Host.Run(1f);
		Assert.False(scene.boxes[0].Done);
		Assert.Equal(2, scene.calls.Count);
	}
}
