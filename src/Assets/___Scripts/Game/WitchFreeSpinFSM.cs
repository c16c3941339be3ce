/*
 * Runs the free-spin round of a reel game as a state machine built on ReelControlFSM. InitFSM
 * wires the states so play goes from ready, through a spin (optionally skill-stopped), a retrigger
 * check and possible free-spin award, then evaluation, and then either clears locked reels or
 * cycles results before returning to ready; once free spins complete, a tally state returns to
 * ready after a timer. Transition predicates read scatter wins and the evaluator shared with the
 * base class, plus two flags set elsewhere: wildRevealed (set by the nested states) and
 * bucketsDumped (set by the bucket callbacks). Awake must run before any bucket finishes, since it
 * registers that callback and builds the expanding-symbol map and the steam pool.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class WitchFreeSpinFSM : ReelControlFSM
{	
	/// <summary>
	/// Compared with the first scatter win's bonus name in BucketBonusTransition.
	/// </summary>
	const string cBucketBonusName = "BucketBonus";
	public int numBucketBonuses;
	public int numWheelSpins;
	public float wheelSpinPercent = 0;
	public float bucketBonusPercent = 0;

	/// <summary>
	/// Set when the steam state leaves, after special wilds became wilds, and cleared on entering
	/// WitchFSReadyState; while set, BucketBonusTransition stays false so the re-evaluated reels
	/// cannot trigger the bucket bonus again.
	/// </summary>
	bool wildRevealed = false;
	
	public WheelSimpleFSM wheel;
	/// <summary>
	/// SetActiveWilds indexes entries 0 to 3 for H1 to H4, so those cases need at least four
	/// entries.
	/// </summary>
	public GameObject[] activeWilds;
	/// <summary>
	/// Indexed by reel number in WitchWildState; each controller's done callback is hooked to
	/// BucketDumped in Awake.
	/// </summary>
	public BucketController[] bucketControllers;
	
	public ParticleSystem steamPrefab;
	public ParticleSystem bucketMagic;
	
	public GameObject freeSpinGameObject;
	
	protected ESymbols characterWild = ESymbols.eInvalid;
	/// <summary>
	/// Ten instances made in Awake; WitchSteamState takes them in order, one per special-wild
	/// position.
	/// </summary>
	List<ParticleSystem> steamList = new List<ParticleSystem>();
	
	/// <summary>
	/// Cleared when WitchWildState starts the buckets and set by BucketDumped, which a bucket's
	/// done callback or automatic play invokes.
	/// </summary>
	protected bool bucketsDumped = false;
	
	protected bool fiveFreeSpinsAwarded = false;

	public bool ForceMoon = false;
	public bool ForceRetrigger = false;

	int simNumFreeSpins;

	/// <summary>
	/// Selects the ForceMoon branch in CheatCheck; starts on the branch that sets reels 0 and 2.
	/// </summary>
	int moonIndex = 2;
	
	public WitchFreeSpinFSM() : base()
	{
	}
	
	override protected void InitNameToSymbolMap()
	{
		base.InitNameToSymbolMap();
	}
	
	override protected void InitPayDefs()
	{
		base.InitPayDefs();
	}
	
	bool WheelDoneTransition()
	{
		// Automatic play skips waiting on the wheel.
		return wheel.BonusDone() || automaticPlay;
	}
	
	/// <summary>
	/// Looks only at the first scatter win: it needs two or more matched symbols of the bucket
	/// bonus, with the required last symbol matched, and no wild revealed yet this spin; one
	/// matched symbol gives false.
	/// </summary>
	protected bool BucketBonusTransition()
	{
		if (scatterPayWins != null && scatterPayWins.Length > 0 && 
			scatterPayWins[0].NumSymbolsMatched > 1 &&
			scatterPayWins[0].ScatterPay.BonusName == cBucketBonusName &&
			scatterPayWins[0].RequiredLastSymbolMatched && 
			!wildRevealed)
		{
			return true;
		}
		return false;
	}
	
	protected bool SpinWheelTransition()
	{
		// True when the evaluator reports that Wild2 would expand on some reel.
		return evr.WouldExpandOnAnyReel(ESymbols.eSymWild2);
	}
	
	protected bool NoWinWitchFSTransition()
	{
		return !CreditWinTransition() && !BucketBonusTransition() && !FreeSpinRetriggerTransition();
	}
	
	bool BucketsDumpedTransition()
	{
		return bucketsDumped;

	}
	
	bool FiveFreeSpinsAwardedTransition()
	{
		return fiveFreeSpinsAwarded;
	}
	
	bool AlwaysTransition()
	{
		return true;
	}	

	/// <summary>
	/// Needs three or more matched symbols (more than two) on the first scatter win, named with the
	/// base class's free-spin bonus name.
	/// </summary>
	bool FreeSpinRetriggerTransition()
	{
		if (scatterPayWins != null && scatterPayWins.Length > 0 &&
			scatterPayWins[0].NumSymbolsMatched > 2 &&
			scatterPayWins[0].ScatterPay.BonusName == cFreeSpinBonusName)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True only with no win of any kind and an unlocked wild on reel 1 or reel 3; both reels are
	/// checked, either one is enough, and the position HasSymbol returns is discarded.
	/// </summary>
	protected bool LockReelTransition()
	{
		bool ok = false;
		if (NoWinWitchFSTransition())
		{
			KeyValuePair<int, int> kvp;
			kvp = new KeyValuePair<int, int>();
			if (! lockedReelList.Contains(1) && evr.HasSymbol(1, ESymbols.eSymWild, out kvp))
			{
				ok = true;
			}
			
			if (! lockedReelList.Contains(3) && evr.HasSymbol(3, ESymbols.eSymWild, out kvp))
			{
				ok = true;
			}
		}
		
		return ok;
	
	}

	void EnableRenderers(GameObject go, bool en)
	{
		// GetComponentsInChildren also returns the object's own renderer, so the whole hierarchy
		// is hidden or shown while its scripts stay active.
		Renderer[] rendererList = go.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in rendererList)
		{
			r.enabled = en;
		}
	}

	/// <summary>
	/// Hides every wild first, then shows the one matching H1 to H4, or all of them for eSymWild;
	/// any other symbol leaves all hidden.
	/// </summary>
	void SetActiveWilds(ESymbols sym)
	{
		foreach(GameObject w in activeWilds)
		{
			EnableRenderers(w, false);
		}
		
		switch (sym)
		{
			case ESymbols.eSymH1:
				EnableRenderers(activeWilds[0], true);
				break;
			case ESymbols.eSymH2:
				EnableRenderers(activeWilds[1], true);
				break;
			case ESymbols.eSymH3:
				EnableRenderers(activeWilds[2], true);
				break;
			case ESymbols.eSymH4:
				EnableRenderers(activeWilds[3], true);
				break;
			case ESymbols.eSymWild:
				foreach(GameObject w in activeWilds)
				{
					EnableRenderers(w, true);
				}
				break;
				
			default:
				break;
		}
	}

	public override void InitFSM()
	{
		fsm = new FSMSystem<ReelControlFSM>(); // must create a new instance of FSMSystem. 

		LockReelState lockReelState = new LockReelState();
		
		readyState = new ReadyState(); // must create new instances of the states.
		WitchFSReadyState witchFSReadyState = new WitchFSReadyState(); // must create new instances of the states.
		FreeSpinTallyUpState freeSpinTallyUpState = new FreeSpinTallyUpState(); // must create new instances of the states.
		SpinningState spinningState = new SpinningState();
		SkillStopState ssp = new SkillStopState();
		EvalState evalState = new EvalState();
		EvalFreeSpinRetriggerState evalFreeSpinRetriggerState = new EvalFreeSpinRetriggerState();
		
		CycleResultsState cycleResultsState = new CycleResultsState();
		BonusCreditAward bonusAward = new BonusCreditAward();
		
		EmptyState emptyState = new EmptyState();
		// Wait durations are in seconds, read by TimerWaitTransition.
		WaitState halfSecondWait = new WaitState(0.5f);
		WaitState oneAndHalfSecWait = new WaitState(1.5f);
		
		WitchEvalState witchEvalState = new WitchEvalState();
		
		
		EmptyState es = new EmptyState();
		ShowNumFreeSpins showFreeSpins = new ShowNumFreeSpins();
		AddFreeSpinState afss = new AddFreeSpinState();
		WaitState twoSecWait = new WaitState(2.0f);
		AwardFreeSpinsState awardFreeSpinsState = new AwardFreeSpinsState();
		ClearLockReelState clearLockReelState = new ClearLockReelState();
		

		fsm.AddState(readyState);
		fsm.AddState(witchFSReadyState);
		fsm.AddState(freeSpinTallyUpState);
		fsm.AddState(spinningState);
		fsm.AddState(ssp);
		fsm.AddState(evalState);
		fsm.AddState(cycleResultsState);
		fsm.AddState(showFreeSpins);
		
		fsm.AddState(halfSecondWait);
		
		fsm.AddState(bonusAward);
		fsm.AddState(emptyState);
		fsm.AddState(afss);
		fsm.AddState(twoSecWait);
		fsm.AddState(es);
		fsm.AddState(oneAndHalfSecWait);
		fsm.AddState(witchEvalState);
		fsm.AddState(awardFreeSpinsState);
		
		fsm.AddState(lockReelState);
		fsm.AddState(clearLockReelState);
		
		fsm.AddState(evalFreeSpinRetriggerState);


		// transitions
		readyState.AddTransition(AlwaysTransition, witchFSReadyState);
		witchFSReadyState.AddTransition(ButtonPressedAndBankTransition, spinningState);
		witchFSReadyState.AddTransition(FreeSpinCompleteTransition, freeSpinTallyUpState);
		
		freeSpinTallyUpState.AddTransition(TimerWaitTransition, readyState);
		
		spinningState.AddTransition(SkillStopTransition, ssp);
		// The retrigger check runs before ordinary evaluation, so awarded spins are added before
		// wins are cycled.
		spinningState.AddTransition(DoneSpinningTransition, evalFreeSpinRetriggerState);
		ssp.AddTransition(DoneSpinningTransition, evalFreeSpinRetriggerState);
		
		evalFreeSpinRetriggerState.AddTransition(FreeSpinRetriggerTransition, awardFreeSpinsState);
		evalFreeSpinRetriggerState.AddTransition(AlwaysTransition, evalState);		

		// A spin with no win clears the locked reels before going back to ready.
		evalState.AddTransition(NoWinWitchFSTransition, clearLockReelState);
		evalState.AddTransition(CreditWinTransition, cycleResultsState);
		evalState.AddTransition(ScatterWinTransition, cycleResultsState);
			
		lockReelState.AddTransition(AlwaysTransition, readyState);
		clearLockReelState.AddTransition(AlwaysTransition, readyState);
		
		// After the award animation, play goes on to the normal win evaluation.
		awardFreeSpinsState.AddTransition(TimerWaitTransition, evalState);
		oneAndHalfSecWait.AddTransition(TimerWaitTransition, readyState);
		
		witchEvalState.AddTransition(CreditWinTransition, cycleResultsState);
		witchEvalState.AddTransition(NoWinWitchFSTransition, oneAndHalfSecWait);
			
		cycleResultsState.AddTransition(CycleWaitTransition, readyState);

		cycleResults = new CyclePlayer();
	}
	
	protected override void PlayRandomSpinSound()
	{
		// Plays only the first clip; with no clips set, the spin is silent.
		if (spinSounds != null && spinSounds.Length > 0)
		{
			soundMgr.PlayClipOnce(spinSounds[0], true, 1.0f, 1.0f);
		}
	}
	
	/// <summary>
	/// Example: 960 gives eSymWild, 802 gives eSymProgressive (above 800), and 402 gives 402 % 4 =
	/// 2, so eSymH3.
	/// </summary>
	ESymbols GetRandomCharWild()
	{
		ESymbols ret = ESymbols.eInvalid;
		
		int rand = rng.GetRange(0,1000);
		if (rand > 950) {
			ret = ESymbols.eSymWild;
		}
		else if (rand > 800)
		{
			ret = ESymbols.eSymProgressive;
		}
		else {
			
			int which = rand % 4;
			switch(which)
			{
			case 0:
				ret = ESymbols.eSymH1;
				break;
			case 1:
				ret = ESymbols.eSymH2;
				break;
			case 2:
				ret = ESymbols.eSymH3;
				break;
			case 3:
				ret = ESymbols.eSymH4;
				break;
			}
		}
		
		return ret;
	}
	
	/// <summary>
	/// Forced stops are written into the array before it is copied, so evaluation uses them; the
	/// array needs at least five entries.
	/// </summary>
	protected override void CheatCheck( int[] stops )
	{
		if (ForceMoon)
		{
			switch(moonIndex)
			{
				case 0:
					if (! lockedReelList.Contains(1)) stops[1] = 54;
				break;
				
				case 1:
					if (! lockedReelList.Contains(1))
					{
						int rn = UnityEngine.Random.Range(0,10);
						if (rn >= 5) stops[3] = 18;
						else stops[3] = 29;
					}
				break;
				
				case 2:
					stops[0] = 7;
					stops[2] = 32;
				break;
				
			}
		}
		
		// Written after the ForceMoon switch, so its values for reels 0 and 2 take precedence.
		if (ForceRetrigger)
		{
			stops[0] = 7;
			stops[2] = 32;
		}
		
		// Copied whether or not a cheat is set, so stopsList always holds the stops that SetupEval
		// evaluates.
		stopsList[0] = stops[0];
		stopsList[1] = stops[1];
		stopsList[2] = stops[2];
		stopsList[3] = stops[3];
		stopsList[4] = stops[4];
		
		SetupEval();
	}
	
	protected override void SimGame(int numIterations)
	{		
	}

	public override void Awake()
	{
		base.Awake();
		// H1 to H4 map to the base class's expand controllers; Wild2 gets five null entries, one
		// per reel.
		expandingSymbolsDict = new Dictionary<ESymbols, ExpandController[]>();
		expandingSymbolsDict.Add(ESymbols.eSymH1, expandingSymbolsH1);
		expandingSymbolsDict.Add(ESymbols.eSymH2, expandingSymbolsH2);
		expandingSymbolsDict.Add(ESymbols.eSymH3, expandingSymbolsH3);
		expandingSymbolsDict.Add(ESymbols.eSymH4, expandingSymbolsH4);
		
		ExpandController[] ecWild2 = new ExpandController[5] {null, null, null, null, null};
		expandingSymbolsDict.Add(ESymbols.eSymWild2, ecWild2);
		
		foreach(BucketController bc in bucketControllers)
		{
			bc.bucketDoneCB += BucketDumped;
		}
		
		for(int i = 0; i < 10; ++i)
		{
			steamList.Add((ParticleSystem)UnityEngine.Object.Instantiate(steamPrefab));
		}
	}
	
	void BucketDumped()
	{
		bucketsDumped = true;
	}
	
	public override void Start ()
	{
		base.Start ();
	}
	
	public override void Update ()
	{
		base.Update ();
		
	}

	public long SimGame (long initialCredits, long numLines, long betPerLine, int numScatters, bool multFeature = false)
	{
		return 0;

	}
	
	/// <summary>
	/// Reports the bank's current credit total as the amount won.
	/// </summary>
	public override long GetCreditsWon()
	{
		return bank.CurrentCredits;
	}

	public override int GetMultiplierWon()
	{
		return 1;
	}


	/// <summary>
	/// Entered each time play returns to ready, so every new spin starts with wildRevealed false.
	/// </summary>
	protected class WitchFSReadyState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM rcf)
		{
			WitchFreeSpinFSM wfs = rcf as WitchFreeSpinFSM;
			// The Unity object test is false when the machine is not a WitchFreeSpinFSM, leaving
			// the flag untouched.
			if (wfs)
			{
				wfs.wildRevealed = false;
			}
		}
	}
	
	
	protected class WitchReadyState : ReadyState
	{
		public override void DoBeforeEntering(ReelControlFSM rcf)
		{
			base.DoBeforeEntering(rcf);
		}
	}

	protected class WitchWildState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			WitchFreeSpinFSM wfs = t as WitchFreeSpinFSM;
			
			
			// Automatic play skips the animation and marks the buckets as dumped at once.
			if (t.automaticPlay)
			{
				wfs.BucketDumped();
			}
			else {
				// trigger the particle system when the water starts going.
				List<KeyValuePair<int,int>> boolSymListPos = t.evr.GetSymbols(ESymbols.eSymBonus4);
				if (boolSymListPos.Count > 0)
				{
					// The key picks the reel object and the negated value is the index passed for
					// the symbol's transform; the effect sits 10 units further along z.
					Transform t2 = t.rgoList[boolSymListPos[0].Key].GetTransformAtIndex(-boolSymListPos[0].Value);
					wfs.bucketMagic.transform.position = t2.position + new Vector3( 0, 0, 10);
					wfs.bucketMagic.Play();
				}
				
				wfs.bucketsDumped = false;
				
				//find out all the water wilds with their reel indexes.
				List<KeyValuePair<int,int>> wwslp = t.evr.GetSymbols(ESymbols.eSymWildSpecial);
				// Example: special wilds at reel 1 rows 0 and 2 and reel 3 row 1 give the set {1,
				// 3}, so exactly two buckets dump.
				HashSet<int> reelHash = new HashSet<int>();
				foreach(KeyValuePair<int,int> kvp in wwslp)
				{
					reelHash.Add(kvp.Key);
				}
				// trigger a bucket dump once for each reel that the water wilds are on.
				foreach(int reel in reelHash)
				{
					wfs.bucketControllers[reel].DoBucket();
				}
				
				t.sleepWait = 1f;
			}
		}
		public override void DoBeforeLeaving(ReelControlFSM t)
		{
			
		}
	}
	
	protected class WitchSteamState : FSMState<ReelControlFSM>
	{
		/// <summary>
		/// Effects and the two-second sleep run only in interactive play; leaving the state does
		/// the symbol change either way.
		/// </summary>
		public override void DoBeforeEntering(ReelControlFSM t)
		{
			if (! t.automaticPlay)
			{
				WitchFreeSpinFSM wfs = t as WitchFreeSpinFSM;
				
				// trigger particle system when the water comes down.
				List<KeyValuePair<int,int>> wwslp = t.evr.GetSymbols(ESymbols.eSymWildSpecial);
				int i = 0;
				foreach(KeyValuePair<int,int> kvp in wwslp)
				{
					Transform t2 = t.rgoList[kvp.Key].GetTransformAtIndex(-kvp.Value);
					// Each special-wild position takes the next pooled system, offset 80 units
					// back along z.
					wfs.steamList[i].transform.position = t2.position + new Vector3( 0, 0, -80);
					wfs.steamList[i].Play();
					++i;
				}
				
				t.sleepWait = 2f;
				
				t.soundMgr.PlaySound("steam_fx", false, .85f);
			}
		}
		
		public override void DoBeforeLeaving(ReelControlFSM t)
		{
			// Special wilds become ordinary wilds and the reels are re-evaluated; marking the wild
			// revealed afterwards keeps the new result from re-triggering the bucket bonus.
			t.ReplaceSymbols(ESymbols.eSymWildSpecial, ESymbols.eSymWild);
			t.ReEvaluate(false);
			WitchFreeSpinFSM wfs = t as WitchFreeSpinFSM;
			wfs.wildRevealed = true;
			wfs.bucketMagic.Stop();
		}
		

	}
	
	/// <summary>
	/// Has no entry effect; its transitions lead to result cycling on a credit win or to the
	/// 1.5-second wait otherwise.
	/// </summary>
	protected class WitchEvalState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM t)
		{
		}
		
	}
	

	protected class EvalFreeSpinRetriggerState : FSMState<ReelControlFSM>
	{
		public override void DoBeforeEntering(ReelControlFSM rcf)
		{
			// Stuck wild positions are set as replacement wilds before evaluating, so held wilds
			// count in this spin's result.
			List<KeyValuePair<int, int>> list = rcf.stuckWildHashList.ToList();
			
			rcf.evr.SetReplacementWilds(list, ESymbols.eSymWild);
			
			rcf.Evaluate(false);
			List<KeyValuePair<int, int>> lockAnyWildList = rcf.CheckForAndLockAnyWilds(false);
		}
	}
	
	protected class AwardFreeSpinsState : FSMState<ReelControlFSM>
	{
        public override void DoBeforeEntering(ReelControlFSM t)
		{
			Debug.LogError("AWFS!!!");
	
			WitchFreeSpinFSM wfs = t as WitchFreeSpinFSM;
			wfs.freeSpinGameObject.GetComponent<Animation>().Play();
			
			t.soundMgr.PlaySound("gemGlowvC", false, .7f);
            
			// Adds the awarded count to any spins still remaining, then refreshes the display; the
			// 2.5-second sleep lets the animation play.
			t.numFreeSpins += t.GetNumFreeSpins();
			t.UpdateFreeSpinDisplay();
			t.sleepWait = 2.5f;
		}
		
		public override void DoBeforeLeaving(ReelControlFSM t)
		{
			Debug.LogError("AWFS done!!!");
		}
	
	}
}
