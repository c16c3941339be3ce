/*
 * Start turns ConfigMath's reel definitions into per-bet stop weights, reel sprites and an
 * EvaluatorReel. Button callbacks only set flags; the FSM, stepped each frame in Update, reads
 * them through the transition methods and does its work in each state's DoBeforeEntering. A spin
 * runs Ready, Spinning (optionally SkillStop), Tornado and Eval, then moves on to an added
 * free-spin award, a bonus, win cycling or straight back to Ready. The base and bonus instances
 * share one spin button: Playing lets only the instance whose round is live act on it, and the
 * bonus instance's Update does nothing until StartBonus opens its round. The free-spin round plays
 * on a bank of its own, and that bank's final balance is the bonus award.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The slot game: spins its reels to weighted stops, pays EvaluatorReel's ways wins through Banking, cycles them with
/// CyclePlayer and hands a scatter-named bonus to the IBonus that plays it. As the bonus game (ConfigMath.bonusGame) it
/// is itself the free-spin bonus: its round plays on a bank of its own.
/// </summary>
public class ReelControlFSM : MonoBehaviour, IBonus
{
	/// <summary>
	/// Scatter pays carry this bonus name; ScatterBonus looks it up in bonusDict, where Start maps
	/// it to ConfigMath's bonus game.
	/// </summary>
	protected const string		cFreeSpinBonusName		= "FreeSpins";
	private const string		cBankName				= "CrittersBase";
	private const string		cFreeSpinBankName		= "CrittersFreeSpins";
	private const string		cBetIndexKey			= "BetIndex";
	/// <summary>
	/// Bets are 1 to 5 reels at 10 credits each, so TotalBet runs from 10 to 50. The reel count
	/// also picks the column of stop weights and the tornado's event table.
	/// </summary>
	private const int			cMaxReelsBet			= 5;
	private const int			cCreditsPerReel			= 10;
	private const int			cRefillCredits			= 1000;
	/// <summary>
	/// Each unlocked reel spins this long and starts 0.15 seconds after the previous unlocked reel.
	/// </summary>
	private const float			cSpinDuration			= 1.2f;
	private const float			cSpinStagger			= 0.15f;

	// free spins awarded by the number of free-spin scatters
	private static readonly int[]	cFreeSpinsAwarded		= { 0, 0, 0, 8, 15, 20 };

	// ways pays for 3, 4 and 5 of a kind, and the free-spin scatter's pays for 3, 4 and 5
	private static readonly int[]	cLowPays				= { 2, 5, 10 };
	private static readonly int[]	cHighPays				= { 5, 15, 40 };
	private static readonly int[]	cScatterPays			= { 2, 5, 20 };

	public List<ReelGameObject>		rgoList;
	public TextMesh					lineBetText;
	public AnimationClip			symbolAnimation;
	public AudioClip[]				spinSounds;
	public ExpandController[]		expandingSymbolsH1;
	public ExpandController[]		expandingSymbolsH2;
	public ExpandController[]		expandingSymbolsH3;
	public ExpandController[]		expandingSymbolsH4;
	/// <summary>
	/// When set, ButtonPressedAndBankTransition starts spins without a press, but still only while
	/// a bet or free spin is available.
	/// </summary>
	public bool						automaticPlay;

	// set by ConfigMath
	public ConfigMath.SSymbolNameWeights[][]			reelDefsArr;
	/// <summary>
	/// Read under the names TORNADO_EVENT_1 to TORNADO_EVENT_5, TORNADO_WILD_COUNT and
	/// TORNADO_REEL_INDEX; when null, no tornado is drawn.
	/// </summary>
	public Dictionary<string, RandomMgr.SWeightedList>	weightedListDict;

	public EvaluatorReel			evr;
	/// <summary>
	/// Seconds left in the current timed state: states set it, Update counts it down and
	/// TimerWaitTransition fires once it drops below zero.
	/// </summary>
	public float					sleepWait;
	public SoundMgr					soundMgr;
	/// <summary>
	/// Holds (reel, row) positions kept as wilds across spins; the set ignores duplicates, which is
	/// how CheckForAndLockAnyWilds reports only new ones.
	/// </summary>
	public HashSet<KeyValuePair<int, int>>	stuckWildHashList	= new HashSet<KeyValuePair<int, int>>();
	/// <summary>
	/// Spins left in the free-spin round; StartSpin uses one per spin and retriggers add to it.
	/// </summary>
	public int						numFreeSpins;

	protected FSMSystem<ReelControlFSM>		fsm;
	protected ReadyState					readyState;
	protected ScatterPayWin[]				scatterPayWins;
	/// <summary>
	/// Reels that are not respun; their entry in stopsList carries over to the next spin.
	/// </summary>
	protected List<int>						lockedReelList		= new List<int>();
	/// <summary>
	/// One stop index per reel, filled with zeros in Start so that CheatCheck and SimGame can write
	/// to it by index.
	/// </summary>
	protected List<int>						stopsList			= new List<int>();
	protected CyclePlayer					cycleResults;
	protected RandomMgr						rng;
	protected Banking						bank;
	protected Dictionary<ESymbols, ExpandController[]>	expandingSymbolsDict	= new Dictionary<ESymbols, ExpandController[]>();

	private Dictionary<string, ESymbols>	nameToSymbolMap;
	private List<Pays>						payDefs;
	private List<ScatterPay>				scatterPays;
	private List<RandomMgr.SWeightedList[]>	reelWeights			= new List<RandomMgr.SWeightedList[]>();
	private List<GroupPayWin>				linePayGroup		= new List<GroupPayWin>();
	/// <summary>
	/// This spin's tornado positions in draw order; the index passed to TornadoReachedStop refers
	/// to this order.
	/// </summary>
	private List<KeyValuePair<int, int>>	tornadoWilds		= new List<KeyValuePair<int, int>>();
	private Dictionary<string, IBonus>		bonusDict			= new Dictionary<string, IBonus>();
	private ConfigMath						config;
	private TornadoController				tornado;
	private AchievementController			achievementController;
	/// <summary>
	/// Non-null from BonusState until BonusCreditAward; while it is set, the base game's Playing is
	/// false and its buttons do nothing.
	/// </summary>
	private IBonus							activeBonus;
	private int								numReelsBet			= 1;
	private int								lineBet				= 1;
	/// <summary>
	/// This spin's ways wins plus scatterCreditsWon.
	/// </summary>
	private long							creditsWon;
	private long							scatterCreditsWon;
	private bool							spinPressed;
	private bool							freeSpinRound;
	private bool							bonusRoundDone;
	private bool							tornadoDone;
	/// <summary>
	/// True when this instance is ConfigMath's bonusGame; it then registers only the spin button
	/// and runs only during a round.
	/// </summary>
	private bool							isBonusGame;

	/// <summary>
	/// Returns null when there is no ConfigMath in the scene.
	/// </summary>
	public static ReelControlFSM FindMgr(bool baseGame)
	{
		ConfigMath cm = FindObjectOfType(typeof(ConfigMath)) as ConfigMath;
		if (cm == null)
		{
			return null;
		}
		return baseGame ? cm.baseGame : cm.bonusGame;
	}

	#region Setup

	/// <summary>
	/// Maps reel-definition names to symbols. Start indexes it with every stop's name, so an
	/// unmapped name throws; SpriteName reads it backwards.
	/// </summary>
	protected virtual void InitNameToSymbolMap()
	{
		nameToSymbolMap = new Dictionary<string, ESymbols>();
		nameToSymbolMap.Add("9", ESymbols.eSymL1);
		nameToSymbolMap.Add("10", ESymbols.eSymL2);
		nameToSymbolMap.Add("j", ESymbols.eSymL3);
		nameToSymbolMap.Add("q", ESymbols.eSymM1);
		nameToSymbolMap.Add("k", ESymbols.eSymM2);
		nameToSymbolMap.Add("c", ESymbols.eSymH1);
		nameToSymbolMap.Add("d", ESymbols.eSymH2);
		nameToSymbolMap.Add("g", ESymbols.eSymH3);
		nameToSymbolMap.Add("b", ESymbols.eSymH4);
		nameToSymbolMap.Add("w", ESymbols.eSymWild);
		nameToSymbolMap.Add("o", ESymbols.eSymBonus1);
		nameToSymbolMap.Add("m", ESymbols.eSymWild2);
	}

	/// <summary>
	/// Each of the nine paying symbols gets three ways pays (3, 4 and 5 of a kind). The scatter
	/// gets three pays whose minimum and maximum length are equal, so each scatter count matches
	/// exactly one pay.
	/// </summary>
	protected virtual void InitPayDefs()
	{
		payDefs		= new List<Pays>();
		foreach (ESymbols sym in new ESymbols[] { ESymbols.eSymL1, ESymbols.eSymL2, ESymbols.eSymL3, ESymbols.eSymM1, ESymbols.eSymM2 })
		{
			AddWaysPays(sym, cLowPays);
		}
		foreach (ESymbols sym in new ESymbols[] { ESymbols.eSymH1, ESymbols.eSymH2, ESymbols.eSymH3, ESymbols.eSymH4 })
		{
			AddWaysPays(sym, cHighPays);
		}

		scatterPays	= new List<ScatterPay>();
		for (int i = 0; i < cScatterPays.Length; ++i)
		{
			scatterPays.Add(new ScatterPay(ESymbols.eSymBonus1, ESymbols.eInvalid, i + 3, i + 3, cScatterPays[i], cFreeSpinBonusName));
		}
	}

	/// <summary>
	/// Entry i needs i + 3 of the symbol; for example, cHighPays[2] = 40 pays for five of a kind.
	/// </summary>
	private void AddWaysPays(ESymbols sym, int[] pays)
	{
		for (int i = 0; i < pays.Length; ++i)
		{
			ESymbols[] match = new ESymbols[i + 3];
			for (int j = 0; j < match.Length; ++j)
			{
				match[j] = sym;
			}
			payDefs.Add(new Pays(pays[i], match));
		}
	}

	/// <summary>
	/// Ready goes to Spinning on a press with credits, Spinning or SkillStop goes to Tornado once
	/// the reels stop, and Tornado goes to Eval. Eval then branches to a free-spin award, a bonus,
	/// win cycling or Ready. In a free-spin round, Ready goes to the tally once no spins are left.
	/// </summary>
	public virtual void InitFSM()
	{
		fsm = new FSMSystem<ReelControlFSM>();

		readyState = new ReadyState();
		SpinningState spinningState = new SpinningState();
		SkillStopState skillStopState = new SkillStopState();
		TornadoState tornadoState = new TornadoState();
		EvalState evalState = new EvalState();
		CycleResultsState cycleResultsState = new CycleResultsState();
		BonusState bonusState = new BonusState();
		BonusCreditAward bonusAward = new BonusCreditAward();
		AddFreeSpinState addFreeSpinState = new AddFreeSpinState();
		ShowNumFreeSpins showNumFreeSpins = new ShowNumFreeSpins();
		FreeSpinTallyUpState freeSpinTallyUpState = new FreeSpinTallyUpState();

		fsm.AddState(readyState);
		fsm.AddState(spinningState);
		fsm.AddState(skillStopState);
		fsm.AddState(tornadoState);
		fsm.AddState(evalState);
		fsm.AddState(cycleResultsState);
		fsm.AddState(bonusState);
		fsm.AddState(bonusAward);
		fsm.AddState(addFreeSpinState);
		fsm.AddState(showNumFreeSpins);
		fsm.AddState(freeSpinTallyUpState);

		readyState.AddTransition(FreeSpinCompleteTransition, freeSpinTallyUpState);
		readyState.AddTransition(ButtonPressedAndBankTransition, spinningState);

		spinningState.AddTransition(SkillStopTransition, skillStopState);
		spinningState.AddTransition(DoneSpinningTransition, tornadoState);
		skillStopState.AddTransition(DoneSpinningTransition, tornadoState);
		tornadoState.AddTransition(TornadoDoneTransition, evalState);

		evalState.AddTransition(AddFreeSpinsTransition, addFreeSpinState);
		evalState.AddTransition(BonusTransition, bonusState);
		evalState.AddTransition(CreditWinTransition, cycleResultsState);
		evalState.AddTransition(ScatterWinTransition, cycleResultsState);
		evalState.AddTransition(NextTransition, readyState);

		addFreeSpinState.AddTransition(TimerWaitTransition, showNumFreeSpins);
		showNumFreeSpins.AddTransition(TimerWaitTransition, readyState);
		cycleResultsState.AddTransition(CycleWaitTransition, readyState);
		bonusState.AddTransition(BonusDoneTransition, bonusAward);
		bonusAward.AddTransition(TimerWaitTransition, readyState);
		freeSpinTallyUpState.AddTransition(TimerWaitTransition, readyState);

		cycleResults = new CyclePlayer();
	}

	/// <summary>
	/// Runs before Start, so the symbol map, pay tables and FSM exist before Start builds the
	/// evaluator from them.
	/// </summary>
	public virtual void Awake()
	{
		bank					= Banking.FindMgr();
		soundMgr				= SoundMgr.FindMgr();
		rng						= RandomMgr.FindMgr();
		tornado					= FindObjectOfType(typeof(TornadoController)) as TornadoController;
		achievementController	= FindObjectOfType(typeof(AchievementController)) as AchievementController;

		InitNameToSymbolMap();
		InitPayDefs();
		InitFSM();
	}

	/// <summary>
	/// Needs reelDefsArr set by ConfigMath and at least one rgoList entry per reel definition. Each
	/// stop's weights array needs one entry per bet size (five), because column col reads
	/// weights[stop][col].
	/// </summary>
	public virtual void Start()
	{
		config					= FindObjectOfType(typeof(ConfigMath)) as ConfigMath;
		isBonusGame				= config != null && config.bonusGame == this;
		if (config != null && config.bonusGame != null)
		{
			bonusDict[cFreeSpinBonusName] = config.bonusGame;
		}

		Dictionary<string, SymbolAnimationSetting> animDict = new Dictionary<string, SymbolAnimationSetting>();
		List<List<ESymbols>> strips = new List<List<ESymbols>>();
		List<Evaluator.SSymbolWindowOffset> offsets = new List<Evaluator.SSymbolWindowOffset>();
		for (int reel = 0; reel < reelDefsArr.Length; ++reel)
		{
			List<ESymbols> strip = new List<ESymbols>();
			string[] names = new string[reelDefsArr[reel].Length];
			List<int[]> weights = new List<int[]>();
			for (int stop = 0; stop < names.Length; ++stop)
			{
				names[stop] = reelDefsArr[reel][stop].symName;
				weights.Add(reelDefsArr[reel][stop].weights);
				strip.Add(nameToSymbolMap[names[stop]]);
				// Every symbol loops its base animation; a name seen on several reels simply
				// overwrites its entry with the same setting.
				animDict[names[stop]] = new SymbolAnimationSetting { AnimName = "base", BlendAnimName = string.Empty, AnimSpeed = 1f,
					AnimSpeed2 = 1f, AnimWrapMode1 = WrapMode.Loop, AnimWrapMode2 = WrapMode.Loop };
			}

			// Builds one weighted list of stop indices per bet size. For example, with 3 reels
			// bet, spins draw from columns[2], where stop s has weight weights[s][2].
			RandomMgr.SWeightedList[] columns = new RandomMgr.SWeightedList[cMaxReelsBet];
			for (int col = 0; col < cMaxReelsBet; ++col)
			{
				RandomMgr.SWeightValue[] values = new RandomMgr.SWeightValue[names.Length];
				for (int stop = 0; stop < names.Length; ++stop)
				{
					values[stop] = new RandomMgr.SWeightValue(stop, weights[stop][col]);
				}
				columns[col] = new RandomMgr.SWeightedList(values);
			}
			reelWeights.Add(columns);

			rgoList[reel].SpriteArray = names;
			rgoList[reel].SpriteWeightArray = weights;
			rgoList[reel].InitReel();
			strips.Add(strip);
			// Window rows -1 to 1 around the stop, giving three visible rows per reel.
			offsets.Add(new Evaluator.SSymbolWindowOffset(-1, 1));
			stopsList.Add(0);
		}
		foreach (ReelGameObject rgo in rgoList)
		{
			rgo.SetSymbolAnimations(animDict);
		}

		evr = new EvaluatorReel(rng, strips, payDefs, scatterPays, offsets);
		// The wild substitutes for the first symbol of every ways pay, which covers the nine
		// paying symbols but not the scatter.
		List<ESymbols> wildMatches = new List<ESymbols>();
		foreach (Pays p in payDefs)
		{
			if (!wildMatches.Contains(p.Match[0]))
			{
				wildMatches.Add(p.Match[0]);
			}
		}
		evr.SetWild(ESymbols.eSymWild, wildMatches);
		foreach (ESymbols sym in expandingSymbolsDict.Keys)
		{
			evr.SetExpandSymbol(sym);
		}
		SetupEval();

		// Both instances register the spin button; Playing decides which one acts on it.
		bank.RegisterButtonPress(Banking.EBankElement.eSpinButton, SpinPressed);
		if (!isBonusGame)
		{
			bank.RegisterButtonPress(Banking.EBankElement.eMaxSpinButton, MaxSpinPressed);
			bank.RegisterButtonPress(Banking.EBankElement.eLeftBetArrow, BetDownPressed);
			bank.RegisterButtonPress(Banking.EBankElement.eRightBetArrow, BetUpPressed);

			bank.InitBank(cBankName, true);
			bank.SetBank(cBankName);
			bank.InitInappPurchaseSystems();
			// Restores the stored bet index, which SetBet clamps to 0-4.
			SetBet(CALRERAGameCenter.GetInt32(cBetIndexKey, 0));
			// Adds 1000 credits when not even the smallest bet of 10 can be made.
			if (!bank.CanMakeAnyBet(cCreditsPerReel))
			{
				RefillCredits(true);
			}
			EnableBetButtons(true);
		}
	}

	public virtual void Update()
	{
		// The bonus instance stays idle until StartBonus sets freeSpinRound, and again after
		// EndFreeSpinRound clears it.
		if (fsm == null || (isBonusGame && !freeSpinRound))
		{
			return;
		}
		fsm.Update(this);
		cycleResults.Update();
		sleepWait -= Time.deltaTime;
	}

	#endregion

	#region Bets and buttons

	private int TotalBet
	{
		get { return numReelsBet * cCreditsPerReel; }
	}

	private double CreditsPerSecond
	{
		get { return TotalBet; }
	}

	private bool Playing
	{
		// The bonus instance reacts only during its round, and the base instance only while no
		// bonus is active.
		get { return isBonusGame ? freeSpinRound : activeBonus == null; }
	}

	private void SetBet(int betIndex)
	{
		// Clamps, then adds one: index -1 gives 1 reel and index 7 gives 5, so betting down at 1
		// reel or up at 5 leaves the bet unchanged. The line bet equals the reel count.
		numReelsBet = Mathf.RoundToInt(Mathf.Clamp(betIndex, 0, cMaxReelsBet - 1)) + 1;
		lineBet = numReelsBet;
		CALRERAGameCenter.SetInt32(cBetIndexKey, numReelsBet - 1);
		bank.UpdateTotalBetMeter(TotalBet);
	}

	private void EnableBetButtons(bool en)
	{
		bank.EnableMenuButtons(en);
		bank.EnableElement(Banking.EBankElement.eMaxSpinButton, en);
		// The spin button stays on because a press during a spin skill-stops the reels and a press
		// during win cycling ends it.
		bank.EnableElement(Banking.EBankElement.eSpinButton, true);
	}

	private void SpinPressed()
	{
		if (Playing)
		{
			spinPressed = true;
		}
	}

	private void MaxSpinPressed()
	{
		if (Playing)
		{
			SetBet(cMaxReelsBet - 1);
			spinPressed = true;
		}
	}

	private void BetDownPressed()
	{
		if (Playing)
		{
			// numReelsBet - 2 is the index of one reel fewer; BetUpPressed passes numReelsBet, the
			// index of one reel more.
			SetBet(numReelsBet - 2);
		}
	}

	private void BetUpPressed()
	{
		if (Playing)
		{
			SetBet(numReelsBet);
		}
	}

	public void RefillCredits(bool save)
	{
		bank.AddCredits(cRefillCredits);
		bank.SaveCredits(save);
		Debug.Log("Refilled " + cRefillCredits + " credits");
	}

	#endregion

	#region Spin and evaluation

	/// <summary>
	/// A free spin costs nothing and uses one of numFreeSpins. A base spin takes TotalBet from the
	/// bank and turns the bet buttons off until ReadyState turns them back on.
	/// </summary>
	private void StartSpin()
	{
		spinPressed = false;
		HideLines();
		ShowExpands(false);
		if (freeSpinRound)
		{
			--numFreeSpins;
			UpdateFreeSpinDisplay();
		}
		else
		{
			bank.BetCredits(TotalBet);
			EnableBetButtons(false);
		}

		int[] stops = new int[rgoList.Count];
		for (int reel = 0; reel < stops.Length; ++reel)
		{
			// Locked reels keep their last stop; the others draw from the weights for the current
			// bet.
			stops[reel] = lockedReelList.Contains(reel) ? stopsList[reel] : rng.ValueFromWeighted(reelWeights[reel][numReelsBet - 1]);
		}
		// Copies the stops into stopsList and passes them to the evaluator; because the method is
		// virtual, a subclass can change the stops here.
		CheatCheck(stops);
		DrawTornado();
		rng.SaveSeeds();
		Debug.Log("Spin to stops " + string.Join(",", stopsList));

		float delay = 0f;
		// Only spinning reels add to the stagger: with reel 1 locked, reels 0, 2, 3 and 4 start at
		// 0, 0.15, 0.3 and 0.45 seconds.
		for (int reel = 0; reel < rgoList.Count; ++reel)
		{
			if (!lockedReelList.Contains(reel))
			{
				rgoList[reel].Spin(stopsList[reel], delay, cSpinDuration, false);
				delay += cSpinStagger;
			}
		}
		PlayRandomSpinSound();
	}

	protected virtual void CheatCheck(int[] stops)
	{
		for (int reel = 0; reel < stops.Length; ++reel)
		{
			stopsList[reel] = stops[reel];
		}
		SetupEval();
	}

	protected void SetupEval()
	{
		evr.SetStopsAndBet(stopsList, numReelsBet, lineBet);
	}

	protected virtual void PlayRandomSpinSound()
	{
		if (spinSounds != null && spinSounds.Length > 0)
		{
			soundMgr.PlayClip(spinSounds[Random.Range(0, spinSounds.Length)]);
		}
	}

	// The tornado feature: wilds the tornado drops on the reels it reaches.
	private void DrawTornado()
	{
		tornadoWilds.Clear();
		// A tornado can be drawn only on base spins that have a tornado and weight tables, and
		// only when the event table for the current reel count yields 1.
		if (freeSpinRound || tornado == null || weightedListDict == null ||
			rng.ValueFromWeighted(weightedListDict["TORNADO_EVENT_" + numReelsBet]) != 1)
		{
			return;
		}

		int count = rng.ValueFromWeighted(weightedListDict["TORNADO_WILD_COUNT"]);
		for (int i = 0; i < count; ++i)
		{
			// Each wild is a reel from the reel-index table plus a row. A repeated position is
			// dropped, so fewer wilds than count can land.
			KeyValuePair<int, int> pos = new KeyValuePair<int, int>(rng.ValueFromWeighted(weightedListDict["TORNADO_REEL_INDEX"]), rng.GetRange(-1, 2));
			if (!tornadoWilds.Contains(pos))
			{
				tornadoWilds.Add(pos);
			}
		}
		Debug.Log("Tornado drops " + tornadoWilds.Count + " wilds");
	}

	/// <summary>
	/// A negative index means the tornado has finished. Otherwise the wild at that index of
	/// tornadoWilds is drawn on its reel, with the row negated as in every reel-object call here.
	/// </summary>
	private void TornadoReachedStop(int index)
	{
		if (index < 0)
		{
			tornadoDone = true;
			return;
		}
		rgoList[tornadoWilds[index].Key].ReplaceSymbolAtIndex(-tornadoWilds[index].Value, SpriteName(ESymbols.eSymWild));
	}

	// Stuck and tornado wilds count as wilds in the evaluation; stuck ones are put back on the stopped reels.
	private void ApplyWilds()
	{
		// Stuck wilds are redrawn wherever the new stop put another symbol, then passed with the
		// tornado wilds to the evaluator. This must run before Evaluate for those wilds to count.
		List<KeyValuePair<int, int>> wilds = new List<KeyValuePair<int, int>>(stuckWildHashList);
		foreach (KeyValuePair<int, int> pos in wilds)
		{
			if (rgoList[pos.Key].GetGameObjectAtIndex(-pos.Value).name != SpriteName(ESymbols.eSymWild))
			{
				rgoList[pos.Key].ReplaceSymbolAtIndex(-pos.Value, SpriteName(ESymbols.eSymWild));
			}
		}
		wilds.AddRange(tornadoWilds);
		evr.SetReplacementWilds(wilds, ESymbols.eSymWild);
	}

	public void Evaluate(bool payWins)
	{
		evr.CompleteEvaluation();
		ReEvaluate(payWins);
	}

	/// <summary>
	/// Recomputes the win from the evaluator's current results without running the evaluation
	/// again.
	/// </summary>
	public void ReEvaluate(bool payWins)
	{
		linePayGroup		= evr.GetGroupedPayWins();
		scatterPayWins		= evr.GetScatterPayWins();

		creditsWon			= 0;
		foreach (GroupPayWin gpw in linePayGroup)
		{
			// Each group pays once, from its first line: for example, three of a high symbol (5)
			// at line bet 3 with both multipliers 1 pays 15.
			LinePayWin lpw = gpw.LinePayWinList[0];
			creditsWon		+= lpw.Pay.Pay * lpw.LineBet * gpw.Multiplier * gpw.LineMultiplier;
		}

		scatterCreditsWon	= 0;
		foreach (ScatterPayWin spw in scatterPayWins)
		{
			// Only the scatter win whose count equals its pay's length is paid; for example, four
			// scatters at line bet 2 pay 5 x 2 = 10.
			if (spw.NumSymbolsMatched == spw.ScatterPay.MinMatchLen)
			{
				scatterCreditsWon += spw.LineBet * spw.ScatterPay.Pay;
			}
		}
		creditsWon			+= scatterCreditsWon;

		if (payWins)
		{
			Debug.Log("Stops " + string.Join(",", stopsList) + " win " + creditsWon);
			if (creditsWon > 0)
			{
				// CreditsPerSecond, which equals TotalBet, is passed along with the win.
				bank.AddWin(creditsWon, CreditsPerSecond, achievementController);
			}
		}
	}

	public void ReplaceSymbols(ESymbols from, ESymbols to)
	{
		foreach (KeyValuePair<int, int> pos in evr.ReplaceSymbols(from, to))
		{
			rgoList[pos.Key].ReplaceSymbolAtIndex(-pos.Value, SpriteName(to));
		}
	}

	//! Visible wilds stay for the next spins; with lockReels their reels are held too.
	public List<KeyValuePair<int, int>> CheckForAndLockAnyWilds(bool lockReels)
	{
		// Returns only positions that were not already stuck; with lockReels, every reel showing a
		// wild is locked, whether the wild is new or not.
		List<KeyValuePair<int, int>> newWilds = new List<KeyValuePair<int, int>>();
		foreach (KeyValuePair<int, int> pos in evr.GetSymbols(ESymbols.eSymWild))
		{
			if (stuckWildHashList.Add(pos))
			{
				newWilds.Add(pos);
			}
			if (lockReels && !lockedReelList.Contains(pos.Key))
			{
				lockedReelList.Add(pos.Key);
			}
		}
		return newWilds;
	}

	private void ShowExpands(bool show)
	{
		foreach (KeyValuePair<ESymbols, ExpandController[]> pair in expandingSymbolsDict)
		{
			for (int reel = 0; pair.Value != null && reel < pair.Value.Length; ++reel)
			{
				if (pair.Value[reel] != null)
				{
					// A controller shows only when the evaluator's expand entry for its reel is
					// set and holds that controller's symbol.
					pair.Value[reel].Show(show && reel < evr.ExpandList.Count && evr.ExpandList[reel].Key &&
						evr.ExpandList[reel].Value.symbol == pair.Key);
				}
			}
		}
	}

	/// <summary>
	/// Reverse lookup of nameToSymbolMap: eSymWild gives "w", and a symbol missing from the map
	/// falls back to its enum name.
	/// </summary>
	private string SpriteName(ESymbols sym)
	{
		foreach (KeyValuePair<string, ESymbols> pair in nameToSymbolMap)
		{
			if (pair.Value == sym)
			{
				return pair.Key;
			}
		}
		return sym.ToString();
	}

	#endregion

	#region Win display

	public void HideLines()
	{
		foreach (ReelGameObject rgo in rgoList)
		{
			// Covers rows -1 to 1, the window set in Start.
			for (int idx = -1; idx < 2; ++idx)
			{
				rgo.ResetSymbolAnimation(idx, true);
			}
		}
	}

	public float ShowGroupedPay(GroupPayWin gpw)
	{
		foreach (KeyValuePair<int, int> pos in gpw.SymbolPositionsToAnimate)
		{
			rgoList[pos.Key].PlaySymbolAnimation(-pos.Value);
		}
		return symbolAnimation.length;
	}

	public void HideGroupedPay(GroupPayWin gpw)
	{
		foreach (KeyValuePair<int, int> pos in gpw.SymbolPositionsToAnimate)
		{
			rgoList[pos.Key].ResetSymbolAnimation(-pos.Value, true);
		}
	}

	public string FormatLinePayText(ESymbols sym, int matchLen, long payValue, long lineBet, long multiplier)
	{
		// For example, 3 of eSymH1 paying 5 at line bet 3 and multiplier 1 reads "3 x C pays 15
		// credits".
		return "\n" + matchLen + " x " + SpriteName(sym).ToUpper() + " pays " + (payValue * lineBet * multiplier) + " credits";
	}

	#endregion

	#region Free spins

	/// <summary>
	/// Returns the free spins for the first free-spin scatter win with an exact count, or 0 when
	/// there is none.
	/// </summary>
	public int GetNumFreeSpins()
	{
		foreach (ScatterPayWin spw in scatterPayWins)
		{
			if (spw.ScatterPay.BonusName == cFreeSpinBonusName && spw.NumSymbolsMatched == spw.ScatterPay.MinMatchLen)
			{
				return FreeSpinsFor(spw.NumSymbolsMatched);
			}
		}
		return 0;
	}

	private static int FreeSpinsFor(int numScatters)
	{
		// 3 scatters give 8, 4 give 15, and 5 or more all give cFreeSpinsAwarded[5] = 20; fewer
		// than 3 give 0.
		return cFreeSpinsAwarded[Mathf.RoundToInt(Mathf.Min(numScatters, cFreeSpinsAwarded.Length - 1))];
	}

	public void UpdateFreeSpinDisplay()
	{
		bank.EnableFreeSpinGadget(freeSpinRound);
		bank.SetNumFreeSpins(numFreeSpins);
	}

	/// <summary>
	/// Clearing freeSpinRound stops this instance's Update, and setting bonusRoundDone lets the
	/// base game's BonusDoneTransition fire.
	/// </summary>
	private void EndFreeSpinRound()
	{
		freeSpinRound		= false;
		bonusRoundDone		= true;
		stuckWildHashList.Clear();
		lockedReelList.Clear();
		UpdateFreeSpinDisplay();
	}

	#endregion

	#region IBonus (the free-spin game)

	/// <summary>
	/// Called from the base game's BonusState. The bonus spins with the base reel count, so it
	/// draws from the same weight column, and starts with the spins earned by the scatter count.
	/// </summary>
	public void InitBonus(int numLines, int betPerLine, int numScatters)
	{
		numReelsBet			= numLines;
		lineBet				= betPerLine;
		numFreeSpins		= FreeSpinsFor(numScatters);
	}

	/// <summary>
	/// Plays the round on its own bank starting from startingCredits (0 from BonusState), so the
	/// balance at the end is the round's win. Stuck wilds and locks left from an earlier round are
	/// cleared.
	/// </summary>
	public void StartBonus(long startingCredits)
	{
		bank.InitBank(cFreeSpinBankName, false);
		bank.SetBank(cFreeSpinBankName);
		bank.SetCredits(startingCredits);
		freeSpinRound		= true;
		bonusRoundDone		= false;
		stuckWildHashList.Clear();
		lockedReelList.Clear();
		UpdateFreeSpinDisplay();
		fsm.SetCurrentState(readyState);
	}

	public void StartMusic() { }
	public void StartFade(float time) { }

	/// <summary>
	/// win is true when the round's bank holds any credits.
	/// </summary>
	public bool BonusDone(out bool win)
	{
		win = GetCreditsWon() > 0;
		return bonusRoundDone;
	}

	public Camera GetCamera()
	{
		return GetComponentInChildren<Camera>();
	}

	public long SimGame(long initialCredits, long numLines, long betPerLine, int numScatters, bool multFeature = false)
	{
		return 0;
	}

	/// <summary>
	/// Returns the current bank's balance, which for the bonus instance is its free-spin bank.
	/// </summary>
	public virtual long GetCreditsWon()
	{
		return bank.CurrentCredits;
	}

	public virtual int GetMultiplierWon()
	{
		return 1;
	}

	//! Plays spins on the evaluator alone and reports what they paid.
	protected virtual void SimGame(int numIterations)
	{
		// Each iteration draws fresh stops for the current bet, ignoring locked reels, and
		// evaluates with payWins false, so the bank is untouched and no tornado is drawn. The bet
		// total is multiplied as a long.
		long won = 0;
		for (int i = 0; i < numIterations; ++i)
		{
			for (int reel = 0; reel < stopsList.Count; ++reel)
			{
				stopsList[reel] = rng.ValueFromWeighted(reelWeights[reel][numReelsBet - 1]);
			}
			SetupEval();
			Evaluate(false);
			won += creditsWon;
		}
		Debug.Log("SimGame " + numIterations + " spins bet " + ((long)numIterations * TotalBet) + " won " + won);
	}

	#endregion

	#region Transitions

	/// <summary>
	/// Needs a press or automaticPlay. In a free-spin round a spin starts only while spins remain;
	/// otherwise the bank must cover TotalBet, and a press it can't cover is logged and dropped.
	/// </summary>
	protected bool ButtonPressedAndBankTransition()
	{
		if (!spinPressed && !automaticPlay)
		{
			return false;
		}
		if (freeSpinRound)
		{
			return numFreeSpins > 0;
		}
		if (bank.CanMakeBet(TotalBet))
		{
			return true;
		}
		if (spinPressed)
		{
			Debug.Log("Not enough credits for a bet of " + TotalBet);
		}
		spinPressed = false;
		return false;
	}

	protected bool FreeSpinCompleteTransition()
	{
		return freeSpinRound && numFreeSpins <= 0;
	}

	protected bool SkillStopTransition()
	{
		// A second press while spinning stops the reels early, once every reel is either ready for
		// a skill stop or ready to spin.
		return spinPressed && rgoList.TrueForAll(r => r.ReadyToSkillStop() || r.ReadyToSpin());
	}

	protected bool DoneSpinningTransition()
	{
		return rgoList.TrueForAll(r => r.DoneSpinning() || r.ReadyToSpin());
	}

	protected bool TimerWaitTransition()
	{
		return sleepWait < 0;
	}

	protected bool CreditWinTransition()
	{
		return linePayGroup.Count > 0;
	}

	protected bool ScatterWinTransition()
	{
		return scatterCreditsWon > 0;
	}

	protected bool CycleWaitTransition()
	{
		// A press ends the cycle early and stays set, so ReadyState starts the next spin with it
		// at once.
		return cycleResults.Cycled || spinPressed;
	}

	private bool TornadoDoneTransition()
	{
		return tornadoDone;
	}

	/// <summary>
	/// Retriggers add spins only inside a round; BonusTransition needs a base spin, so the bonus
	/// instance never starts itself.
	/// </summary>
	private bool AddFreeSpinsTransition()
	{
		return freeSpinRound && GetNumFreeSpins() > 0;
	}

	private bool BonusTransition()
	{
		return !freeSpinRound && ScatterBonus() != null;
	}

	private bool BonusDoneTransition()
	{
		bool win;
		return activeBonus.BonusDone(out win);
	}

	private bool NextTransition()
	{
		return true;
	}

	/// <summary>
	/// Returns the first scatter win with an exact count whose bonus name has an IBonus registered.
	/// </summary>
	private ScatterPayWin ScatterBonus()
	{
		foreach (ScatterPayWin spw in scatterPayWins)
		{
			if (spw.NumSymbolsMatched == spw.ScatterPay.MinMatchLen && bonusDict.ContainsKey(spw.ScatterPay.BonusName))
			{
				return spw;
			}
		}
		return null;
	}

	#endregion

	#region States

	protected class ReadyState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// Bet buttons come back only in the base game.
			if (!t.isBonusGame)
			{
				t.EnableBetButtons(true);
			}
		}
	}

	protected class SpinningState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			t.StartSpin();
		}
	}

	protected class SkillStopState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// Clears the press that caused the skill stop so it can't also start the next spin.
			t.spinPressed = false;
			foreach (ReelGameObject rgo in t.rgoList)
			{
				rgo.SkillStop();
			}
		}
	}

	protected class TornadoState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// With no tornado wilds, the state passes straight on to Eval.
			t.tornadoDone = t.tornadoWilds.Count == 0;
			if (!t.tornadoDone)
			{
				// The reel list keeps tornadoWilds' order, so the callback's index maps back into
				// it.
				List<int> reels = new List<int>();
				foreach (KeyValuePair<int, int> pos in t.tornadoWilds)
				{
					reels.Add(pos.Key);
				}
				t.tornado.reachedStopCB = t.TornadoReachedStop;
				t.tornado.Perform(reels);
			}
		}
	}

	protected class EvalState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// The order matters: wilds go into the evaluator before it evaluates, and expands are
			// shown from its fresh results.
			t.ApplyWilds();
			t.Evaluate(true);
			t.ShowExpands(true);
		}
	}

	protected class CycleResultsState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			t.cycleResults.StartMachine(t, t.linePayGroup, t.scatterPayWins, 0, t.scatterCreditsWon);
		}

		public override void DoBeforeLeaving(ReelControlFSM t)
		{
			// Stops the cycle both when it has finished and when a press cut it short.
			t.cycleResults.StopMachine();
		}
	}

	protected class BonusState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			ScatterPayWin spw = t.ScatterBonus();
			// BonusTransition ensured that ScatterBonus is non-null and that its name is in
			// bonusDict.
			t.activeBonus = t.bonusDict[spw.ScatterPay.BonusName];
			t.bank.DisableAllButtons();
			// Only the spin button stays on: the base instance ignores it while activeBonus is
			// set, and the bonus instance acts on it.
			t.bank.EnableElement(Banking.EBankElement.eSpinButton, true);
			t.activeBonus.InitBonus(t.numReelsBet, t.lineBet, spw.NumSymbolsMatched);
			t.activeBonus.StartBonus(0);
		}
	}

	protected class BonusCreditAward : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// The bonus's credits are read before SetBank switches back to the base bank;
			// GetMultiplierWon returns 1 here.
			long credits = t.activeBonus.GetCreditsWon() * t.activeBonus.GetMultiplierWon();
			t.activeBonus = null;
			t.bank.SetBank(cBankName);
			t.bank.UpdateTotalBetMeter(t.TotalBet);
			t.lineBetText.text = "\nBonus pays " + credits + " credits";
			if (credits > 0)
			{
				t.bank.AddWin(credits, t.CreditsPerSecond, t.achievementController);
			}
			t.sleepWait = 2f;
		}
	}

	protected class AddFreeSpinState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// Retrigger spins add to those left; for example, 3 scatters with 2 spins left gives
			// 10.
			t.numFreeSpins += t.GetNumFreeSpins();
			t.UpdateFreeSpinDisplay();
			t.sleepWait = 1f;
		}
	}

	protected class ShowNumFreeSpins : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			t.lineBetText.text = "\n" + t.numFreeSpins + " free spins";
			t.sleepWait = 1.5f;
		}
	}

	protected class FreeSpinTallyUpState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			t.lineBetText.text = "\nFree spins won " + t.GetCreditsWon() + " credits";
			t.sleepWait = 2f;
		}

		public override void DoBeforeLeaving(ReelControlFSM t)
		{
			// Ends the round only after the tally's 2 seconds, when leaving for Ready.
			t.EndFreeSpinRound();
		}
	}

	protected class LockReelState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// Holds every visible wild and its reel for the next spins.
			t.CheckForAndLockAnyWilds(true);
		}
	}

	protected class ClearLockReelState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// Releases locked reels; stuck wilds stay in place.
			t.lockedReelList.Clear();
		}
	}

	protected class WaitState : FSMState<ReelControlFSM>
	{
		private float seconds;

		public WaitState(float seconds)
		{
			this.seconds = seconds;
		}

		public override void DoBeforeEntering(ReelControlFSM t)
		{
			// Starts the timed wait that TimerWaitTransition reads.
			t.sleepWait = seconds;
		}
	}

	protected class EmptyState : FSMState<ReelControlFSM>
	{
	}

	#endregion
}
