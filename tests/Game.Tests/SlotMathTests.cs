/*
 * Builds tiny five-reel slots from rows of letters and checks that the line, ways, scatter, expand
 * and card evaluators pay exactly what those layouts should, and that seeded RandomMgr draws
 * repeat. Each letter row becomes one strip position per reel, so with every stop at 1 the window
 * shows the rows in the order written. The slot tests share one pay table: A x3 pays 50, A x4 pays
 * 100, K x3 pays 10, with W standing in for A and K. Each test sets its stops and bet before it
 * reads any wins.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The public calls the games rest on (RandomMgr, Evaluator, EvaluatorReel, EvaluatorCard).
// Reels are drawn as rows of letters: A=H1 B=H2 K=L1 Q=L2 J=L3 W=wild S=scatter; every reel stops at 1 and shows
// offsets -1 (top row) to rows-2, so its strip is its column.
public class SlotMathTests : HostTest
{
	static readonly ESymbols A = ESymbols.eSymH1, K = ESymbols.eSymL1, W = ESymbols.eSymWild, S = ESymbols.eSymBonus1;
	/// <summary>
	/// Stop 1 with the window from offset -1 puts strip position 0, the first row string, on the
	/// top row.
	/// </summary>
	static readonly List<int> Stops = new List<int> { 1, 1, 1, 1, 1 };
	/// <summary>
	/// A line is one offset per reel: Top reads the first row string and Middle reads the second.
	/// </summary>
	static readonly List<int> Top = new List<int> { -1, -1, -1, -1, -1 }, Middle = new List<int> { 0, 0, 0, 0, 0 };

	static ESymbols Sym(char c)
	{
		// Any letter not listed, 'S' included, maps to the scatter symbol.
		return c == 'A' ? A : c == 'B' ? ESymbols.eSymH2 : c == 'K' ? K : c == 'Q' ? ESymbols.eSymL2
			: c == 'J' ? ESymbols.eSymL3 : c == 'W' ? W : S;
	}

	static List<List<ESymbols>> Strips(params string[] rows)
	{
		// Turns rows into columns: reel r's strip is character r of every row, so "AKQ.." and
		// "BJW.." give reel 0 the strip A, B.
		return Enumerable.Range(0, 5).Select(r => rows.Select(row => Sym(row[r])).ToList()).ToList();
	}

	static List<Evaluator.SSymbolWindowOffset> Window(int rows)
	{
		// Offsets -1 to rows-2 span exactly the rows given; with 3 rows that is -1, 0 and 1, the
		// strip positions 0 to 2.
		return Enumerable.Range(0, 5).Select(r => new Evaluator.SSymbolWindowOffset(-1, rows - 2)).ToList();
	}

	static Pays Pay(int amt, ESymbols sym, int len)
	{
		// The pay's match is sym repeated len times, so Pay(50, A, 3) is A A A for 50.
		return new Pays(amt, Enumerable.Repeat(sym, len).ToArray());
	}

	static Evaluator LineEvaluator(List<List<int>> lines, List<ScatterPay> scatters, params string[] rows)
	{
		var pays = new List<Pays> { Pay(50, A, 3), Pay(100, A, 4), Pay(10, K, 3) };
		var ev = new Evaluator(null, Strips(rows), pays, lines, scatters, default, default, Window(rows.Length));
		ev.SetWild(W, new List<ESymbols> { A, K });
		return ev;
	}

	static EvaluatorReel WaysEvaluator(params string[] rows)
	{
		var pays = new List<Pays> { Pay(50, A, 3), Pay(10, K, 3) };
		var scatters = new List<ScatterPay> { new ScatterPay(S, ESymbols.eInvalid, 3, 5, 5, "FreeSpins") };
		var evr = new EvaluatorReel(null, Strips(rows), pays, scatters, Window(rows.Length));
		evr.SetWild(W, new List<ESymbols> { A, K });
		return evr;
	}

	static RandomMgr NewRng()
	{
		return new GameObject("RandomMgr").AddComponent<RandomMgr>();
	}

	static RandomMgr.SWeightedList Weights(params int[] valWeight)
	{
		return new RandomMgr.SWeightedList(Enumerable.Range(0, valWeight.Length / 2)
			.Select(i => new RandomMgr.SWeightValue(valWeight[2 * i], valWeight[2 * i + 1])).ToArray());
	}

	static int[] Draw(RandomMgr rng, RandomMgr.SWeightedList swl, int n)
	{
		// ToArray draws the values in order, so two arrays from the same seed compare position by
		// position.
		return Enumerable.Range(0, n).Select(i => rng.ValueFromWeighted(swl)).ToArray();
	}

	[Fact]
	public void SeededRandomMgrRepeatsItsWeightedSequenceAndResumesItFromSavedSeeds()
	{
		// Values 10, 20 and 30 with weights 1, 3 and 6.
		RandomMgr.SWeightedList swl = Weights(10, 1, 20, 3, 30, 6);
		RandomMgr rng = NewRng();
		rng.SeedFromString("crafty");
		int[] first = Draw(rng, swl, 10);
		rng.SaveSeeds();
		int[] next = Draw(rng, swl, 10);

		Host.Reset();						// the game quits (PlayerPrefs written) and starts again
		Host.PersistentDataPath = dataPath;
		// A new RandomMgr that is never seeded yields the draws that followed SaveSeeds, so the
		// saved seeds outlive the reset.
		Assert.Equal(next, Draw(NewRng(), swl, 10));

		RandomMgr again = NewRng();
		again.SeedFromString("crafty");
		Assert.Equal(first, Draw(again, swl, 10));
		Assert.NotEqual(first, next);
		// Across 20 draws, all three weighted values turn up at least once.
		Assert.Equal(new[] { 10, 20, 30 }, first.Concat(next).Distinct().OrderBy(v => v));
	}

	[Fact]
	public void WeightedDrawsFollowTheWeightsAndRangesStopBelowTheirTop()
	{
		RandomMgr rng = NewRng();
		rng.SeedFromString("weights");
		int[] counts = new int[4];
		// Value 1 has weight 0, 2 has weight 3 and 3 has weight 1, so 4000 draws should give about
		// 3000 twos and 1000 threes, checked to within 200.
		foreach (int v in Draw(rng, Weights(1, 0, 2, 3, 3, 1), 4000))
		{
			counts[v]++;
		}
		Assert.Equal(0, counts[1]);
		Assert.InRange(counts[2], 2800, 3200);
		Assert.InRange(counts[3], 800, 1200);

		// All 500 draws fall in -2 to 2, so GetRange excludes its upper bound 3.
		int[] range = Enumerable.Range(0, 500).Select(i => rng.GetRange(-2, 3)).Distinct().OrderBy(v => v).ToArray();
		Assert.Equal(new[] { -2, -1, 0, 1, 2 }, range);
	}

	[Fact]
	public void EvaluatorPaysALineWinAWildSubstitutedWinAndAScatter()
	{
		var scatters = new List<ScatterPay> { new ScatterPay(S, ESymbols.eInvalid, 3, 5, 5, "FreeSpins") };
		var bottom = new List<int> { 1, 1, 1, 1, 1 };
		Evaluator ev = LineEvaluator(new List<List<int>> { Middle, Top, bottom }, scatters,
			"AAAQJ",
			"KWKQJ",
			"SJSQS");
		// Three lines are bet at a line bet of 2, which each win reports as LineBet.
		ev.SetStopsAndBet(Stops, 3, 5, 2);

		Assert.Equal(new[] { "1:H1x3=50@2", "0:L1x3=10@2" }, ev.GetLinePayWins()
			.Select(w => w.LineIndex + ":" + w.Pay.Match[0].ToString().Substring(4) + "x" + w.Pay.Match.Length + "=" + w.Pay.Pay + "@" + w.LineBet)
			.OrderByDescending(s => s));
		ScatterPayWin scatter = Assert.Single(ev.GetScatterPayWins());
		Assert.Equal("FreeSpins", scatter.ScatterPay.BonusName);
		// The scatters sit on the bottom row of reels 0, 2 and 4.
		Assert.Equal(new[] { 0, 2, 4 }, scatter.StripIndices);
		Assert.Equal(3, scatter.NumSymbolsMatched);
	}

	[Fact]
	public void ALongerWinRemovesTheShorterOneOnItsPathAndLinesFromNumLinesBetOnDoNotPay()
	{
		var shared = new List<int> { 0, 0, 0, 1, 1 };
		Evaluator ev = LineEvaluator(new List<List<int>> { Top, shared, Middle }, new List<ScatterPay>(),
			"KQJKQ",
			"AAAAK",
			"QKQJJ");

		ev.SetStopsAndBet(Stops, 3, 5, 1);
		LinePayWin win = Assert.Single(ev.GetLinePayWins());
		Assert.Equal(2, win.LineIndex);
		Assert.Equal(100, win.Pay.Pay);

		ev.SetStopsAndBet(Stops, 2, 5, 1);
		win = Assert.Single(ev.GetLinePayWins());
		Assert.Equal(1, win.LineIndex);
		Assert.Equal(50, win.Pay.Pay);
	}

	[Fact]
	public void ASymbolSetToExpandIntoAnotherPaysAsThatSymbol()
	{
		Evaluator ev = LineEvaluator(new List<List<int>> { Middle }, new List<ScatterPay>(),
			"KQJKQ",
			"ABAQJ",
			"QKQJJ");
		// With H2 expanding into A, the middle row A B A pays as A x3.
		ev.SetWildExpand(ESymbols.eSymH2, A);
		ev.SetStopsAndBet(Stops, 1, 5, 1);

		Assert.Equal(50, Assert.Single(ev.GetLinePayWins()).Pay.Pay);
	}

	[Fact]
	public void ScatterCountsAreCappedAtMaxMatchLenAndTheWinForTheExactCountIsPaid()
	{
		var scatters = new List<ScatterPay>
		{
			new ScatterPay(S, ESymbols.eInvalid, 3, 3, 5, "FS3"),
			new ScatterPay(S, ESymbols.eInvalid, 4, 4, 20, "FS4"),
			new ScatterPay(S, ESymbols.eInvalid, 5, 5, 100, "FS5"),
		};
		Evaluator ev = LineEvaluator(new List<List<int>> { Middle }, scatters,
			"SKSQS",
			"AQJSK",
			"KJQKJ");
		// Reels 0, 2, 3 and 4 each show one scatter, a count of 4.
		ev.SetStopsAndBetForAnticipation(Stops, 1, 5, 1);

		// FS5 reports 4 because the count is 4, and FS3 reports 3 because its maximum is 3; both
		// are still listed.
		Assert.Equal(new[] { "FS5:4", "FS4:4", "FS3:3" },
			ev.GetScatterPayWinsForAnticipation().Select(w => w.ScatterPay.BonusName + ":" + w.NumSymbolsMatched));
		// Only FS4, whose range holds the count 4 exactly, pays.
		Assert.Equal("FS4", Assert.Single(ev.GetScatterPayWins()).ScatterPay.BonusName);
	}

	[Fact]
	public void EvaluatorReelPaysWaysTimesTheMatchingSymbolsPerReelAndReportsScatters()
	{
		// Reel 0 shows A twice, reel 1 shows A and W, reel 2 shows A once and reel 3 none, so A x3
		// wins; no K win forms because reel 2 has neither K nor W.
		EvaluatorReel evr = WaysEvaluator(
			"AKAQS",
			"AWJKQ",
			"KASSJ");
		evr.SetStopsAndBet(Stops, 5, 2);

		GroupPayWin ways = Assert.Single(evr.GetGroupedPayWins());
		LinePayWin pay = Assert.Single(ways.LinePayWinList);
		Assert.Equal(new[] { A, A, A }, pay.Pay.Match);
		Assert.Equal(50, pay.Pay.Pay);
		Assert.Equal(2, pay.LineBet);
		Assert.Equal(4, ways.LineMultiplier);			// 2 on reel 1 x (A + wild) on reel 2 x 1 on reel 3
		// The five cells are the 2 + 2 + 1 that built the four ways.
		Assert.Equal(5, ways.SymbolPositionsToAnimate.Count);

		ScatterPayWin scatter = Assert.Single(evr.GetScatterPayWins());
		// The scatters sit on reels 2, 3 and 4.
		Assert.Equal(new[] { 2, 3, 4 }, scatter.StripIndices);
		Assert.Same(scatter, Assert.Single(evr.GetScatterPayWinsForAnticipation()));
	}

	[Fact]
	public void SymbolsReplacedAfterTheSpinAreWhatTheWaysPay()
	{
		EvaluatorReel evr = WaysEvaluator(
			"KQJKQ",
			"ABAQJ",
			"QKQJJ");
		evr.SetStopsAndBet(Stops, 5, 1);
		// Reel 1 shows Q, B and K, with no A or W, so no ways win forms.
		Assert.Empty(evr.GetGroupedPayWins());

		// Exactly one cell, the B on reel 1, becomes a wild, and the next evaluation pays A x3
		// through it.
		Assert.Single(evr.ReplaceSymbols(ESymbols.eSymH2, W));
		Assert.Equal(50, Assert.Single(evr.GetGroupedPayWins()).LinePayWinList[0].Pay.Pay);
	}

	[Fact]
	public void AnExpandedReelInsideTheWinDoublesItsMultiplier()
	{
		EvaluatorReel evr = WaysEvaluator(
			"AAAQJ",
			"AKQJK",
			"AQKKQ",
			"AJJQJ");
		// Four rows: reel 0 shows A in every cell, reels 1 and 2 show A once and reel 3 has none.
		evr.SetExpandSymbol(A);
		evr.SetStopsAndBet(Stops, 5, 1);
		evr.CompleteEvaluation();

		// ExpandList is read after CompleteEvaluation, and only reel 0, the all-A reel, is marked.
		Assert.Equal(new[] { true, false, false, false, false }, evr.ExpandList.Select(e => e.Key));
		GroupPayWin ways = Assert.Single(evr.GetGroupedPayWins());
		// Ways are 4 x 1 x 1 = 4, and the expanded reel 0 inside the win gives the separate
		// multiplier of 2.
		Assert.Equal(4, ways.LineMultiplier);
		Assert.Equal(2, ways.Multiplier);
	}

	static SCard Card(string c)
	{
		if (c == "X")
		{
			return new SCard(ECardRank.eCard_Joker, ECardSuit.eSuit_Special);
		}
		// The rank is the index of the first character in "23456789TJQKA" and the suit the index
		// of the second in "cdhs", so "Ah" is rank 12, suit 2.
		ECardRank rank = (ECardRank)"23456789TJQKA".IndexOf(c[0]);
		return new SCard(rank, (ECardSuit)"cdhs".IndexOf(c[1]));
	}

	[Fact]
	public void EvaluatorCardRanksEachHandAndMultipliesByItsJokers()
	{
		RandomMgr rng = NewRng();
		rng.SeedFromString("cards");
		// Each hand pays 10 minus its enum value, so pays differ by hand.
		Dictionary<ECardHand, int> paytable = System.Enum.GetValues<ECardHand>().ToDictionary(h => h, h => 10 - (int)h);
		var card = new EvaluatorCard(rng, paytable, Weights(2, 1, 3, 1), Weights(0, 1));
		var hands = new (string, ECardHand)[]
		{
			("Ah Ad Ac As X", ECardHand.eHand_FiveOfKind),		("Th Jh Qh Kh Ah", ECardHand.eHand_RoyalFlush),
			("Th Jh X Kh Ah", ECardHand.eHand_RoyalFlush),		("5s 6s 7s 8s 9s", ECardHand.eHand_StraightFlush),
			("5s 6s X 8s 9s", ECardHand.eHand_StraightFlush),	("9h 9d 9c 9s Kh", ECardHand.eHand_FourOfKind),
			("9h 9d 9c X Kh", ECardHand.eHand_FourOfKind),		("Kh Kd Kc 2s 2h", ECardHand.eHand_FullHouse),
			("Kh Kd 2s 2h X", ECardHand.eHand_FullHouse),		("2c 5c 9c Jc Kc", ECardHand.eHand_Flush),
			("2c 5c X Jc Kc", ECardHand.eHand_Flush),			("4h 5d 6c 7s 8h", ECardHand.eHand_Straight),
			("4h 5d X 7s 8h", ECardHand.eHand_Straight),		("7h 7d 7c 2s Kh", ECardHand.eHand_ThreeOfKind),
			("7h 7d X 2s Kh", ECardHand.eHand_ThreeOfKind),		("7h 7d 2c 2s Kh", ECardHand.eHand_TwoPair),
			("7h 7d 2c 5s Kh", ECardHand.eHand_Pair),			("7h X 2c 5s Kh", ECardHand.eHand_Pair),
			("Ah 2d 3c 4s 5h", ECardHand.eHand_Straight),		("As 2s 3s X 5s", ECardHand.eHand_StraightFlush),
			("2h 5d 7c 9s Kh", ECardHand.eHand_NoMatch),
		};
		var drawn = new List<int>();
		foreach ((string text, ECardHand expected) in hands)
		{
			List<SCard> cards = text.Split(' ').Select(Card).ToList();
			// The joker takes the rank that makes the best hand, so "As 2s 3s X 5s" scores an
			// ace-low straight flush.
			Assert.Equal(expected, card.Evaluate(cards, out int[] multipliers, out int pay));
			for (int i = 0; i < cards.Count; ++i)
			{
				if (cards[i].rank == ECardRank.eCard_Joker)
				{
					drawn.Add(multipliers[i]);
				}
				else
				{
					Assert.Equal(1, multipliers[i]);
				}
			}
			// The pay is the table value times the product of every card multiplier; one joker
			// drawn as 3 triples the hand's pay.
			Assert.Equal(paytable[expected] * multipliers.Aggregate(1, (m, x) => m * x), pay);
		}
		// The only joker multipliers seen are 2 and 3, the values of the first weighted list, and
		// both occur.
		Assert.Equal(new[] { 2, 3 }, drawn.Distinct().OrderBy(m => m));
	}
}
