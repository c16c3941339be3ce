/*
 * Steps through the wins of one spin for display, one at a time, using a four-state FSMSystem
 * whose transitions are the private predicate methods below. StartMachine stores the spin results
 * and raises startMachine. Update must then be called every frame, which runs the FSM and counts
 * sleepWait down. Each display state writes to the reel controller's lineBetText and sets how long
 * to stay. When that time runs out, the predicates choose the next bonus, scatter or line display.
 * Cycled turns true once everything has been shown once, and StopMachine sends the FSM back to
 * waiting.
 */
using System.Collections.Generic;
using UnityEngine;

public class CyclePlayer {

	private FSMSystem<CyclePlayer>	fsm;
	/// <summary>
	/// Seconds the current display state still has to run. It is set on entering each state and
	/// decreased in Update, so a negative value means the timer has run out.
	/// </summary>
	private float					sleepWait;

	private ReelControlFSM			rcFSM;
	private ScatterPayWin[]			scatterPayWins;
	private List<GroupPayWin>		linePayGroup;
	/// <summary>
	/// Index into linePayGroup of the group being shown. It is reset to 0 in WaitState and advanced
	/// modulo the group count when CycleLineState is left.
	/// </summary>
	private int						linePayIndex;

	private bool					startMachine;
	private bool					stopMachine;
	/// <summary>
	/// True once the line groups have wrapped around, or once a bonus or scatter display has
	/// nothing left after it. The timed bonus and scatter transitions require it unless there are
	/// no line groups.
	/// </summary>
	private bool					cycled;

	private long					additionalCreditsWon;
	private long					scatterPayWon;
	private int						specialMultiplier;

	public	CyclePlayer()
	{
		scatterPayWins			= null;

		WaitState				waitState		= new WaitState();
		CycleLineState			lineState		= new CycleLineState();
		CycleAdditionalCreditsState		adcState	= new CycleAdditionalCreditsState();
		CycleScatterCreditsState		scatState	= new CycleScatterCreditsState();

		fsm								= new FSMSystem<CyclePlayer>();

		fsm.AddState(waitState);
		fsm.AddState(adcState);
		fsm.AddState(lineState);
		fsm.AddState(scatState);

		// Transitions out of waiting are registered in this order. Scatter also needs
		// ScatterCreditsValid, bonus also needs additionalCreditsWon above zero, and lines need
		// only the start request.
		waitState.AddTransition(ScatterCreditsTransition, scatState);
		waitState.AddTransition(AdditionalCreditsTransition, adcState);
		waitState.AddTransition(StartTransition, lineState);

		adcState.AddTransition(TimerEndTransitionAndScatterToPay, scatState);
		adcState.AddTransition(TimerEndTransitionAndLinesToPay, lineState);
		adcState.AddTransition(TimerEndWithAdditionalCreditsTransition, adcState);
		adcState.AddTransition(StopCycleTransition, waitState);

		scatState.AddTransition(TimerEndTransitionAndLinesToPay, lineState);
		scatState.AddTransition(TimerEndWithAdditionalCreditsTransition, adcState);
		scatState.AddTransition(TimerEndTransition, scatState);
		scatState.AddTransition(StopCycleTransition, waitState);

		lineState.AddTransition(TimerEndWithAdditionalCreditsTransition, adcState);
		lineState.AddTransition(TimerEndTransitionAndScatterToPay, scatState);
		lineState.AddTransition(TimerEndTransition, lineState);
		lineState.AddTransition(StopCycleTransition, waitState);

		additionalCreditsWon	= 0;
	}


	/// <summary>
	/// Fires when the timer has run out, bonus credits exist, and the line groups have all been
	/// shown or there are none. Example: with two groups and cycled false, the bonus waits until
	/// the second group has been left and the index wraps to 0.
	/// </summary>
	private bool	TimerEndWithAdditionalCreditsTransition()
	{
		
		if (TimerEndTransition() && additionalCreditsWon > 0)
		{
			if (cycled == true || linePayGroup.Count == 0)
			{
				return true;
			}
		}
		return false;
	}

	private bool	TimerEndTransition()
	{
		// sleepWait is decreased after fsm.Update, so this test sees the value left by the
		// previous frame.
		return (sleepWait < 0);	
	}

	private bool	TimerEndTransitionAndLinesToPay()
	{
		// Finished waiting _and_ there's stuff to pay
		if (TimerEndTransition() && linePayGroup != null && linePayGroup.Count > 0)
		{
			return true;
		}
		return false;
	}

	private bool	TimerEndTransitionAndScatterToPay()
	{
		// Finished waiting _and_ there's stuff to pay
		if (TimerEndTransition() && ScatterCreditsValid())
		{
			if (cycled == true || linePayGroup.Count == 0)
			{
				return true;
			}
		}
		return false;
	}

	private bool	AdditionalCreditsTransition()
	{
		return (StartTransition() && additionalCreditsWon > 0);
	}

	private bool	ScatterCreditsValid()
	{
		bool	result = false;

		// Only the first scatter win is checked, and only an exact match of the minimum length
		// counts. With MinMatchLen 3, a four-symbol scatter returns false.
		if (scatterPayWins != null && scatterPayWins.Length > 0 &&
		    scatterPayWins[0].NumSymbolsMatched == scatterPayWins[0].ScatterPay.MinMatchLen)
		{
			result = true;
		}

		return result;
	}

	private bool	ScatterCreditsTransition()
	{
		return (StartTransition() && ScatterCreditsValid());
	}

	private bool	StartTransition()
	{
		return startMachine;
	}

	private bool	StopCycleTransition()
	{
		return stopMachine;
	}

	public void Update()
	{
		// The FSM runs before the decrement, so a sleepWait just set on entering a state already
		// loses this frame's deltaTime.
		fsm.Update(this);
		sleepWait		-= Time.deltaTime;
	}

	public void StartMachine(ReelControlFSM		reelControl, List<GroupPayWin> payGroup,
		ScatterPayWin[] scatterPayWins, long bonusCreditsWon, long scatterWon, int specialMultiplier = 1)
	{
		this.rcFSM				= reelControl;
		this.scatterPayWins		= scatterPayWins;
		this.linePayGroup		= payGroup;
		this.startMachine		= true;
		this.cycled				= false;
		this.scatterPayWon		= scatterWon;
		this.additionalCreditsWon	= bonusCreditsWon;
		this.specialMultiplier	= specialMultiplier;
	}

	public void StopMachine()
	{
		stopMachine				= true;
	}

	public bool	Cycled			{ get { return this.cycled; } }

	private class	WaitState : FSMState<CyclePlayer>
	{
		public WaitState()
		{
		}

		public override void DoBeforeEntering(CyclePlayer t)
		{
			if (t.rcFSM)
			{
				t.rcFSM.lineBetText.text	= string.Empty;
				t.rcFSM.HideLines();
			}
			// Keeps StopCycleTransition true while idle. DoBeforeLeaving clears it so that the
			// display states are not sent straight back.
			t.stopMachine	= true;
			t.linePayIndex	= 0;
		}

		public override void DoBeforeLeaving(CyclePlayer t)
		{
			t.stopMachine	= false;
			t.startMachine	= false;
		}
	}

	private class	CycleAdditionalCreditsState : FSMState<CyclePlayer>
	{
		public CycleAdditionalCreditsState()
		{
		}

		public override void DoBeforeEntering(CyclePlayer t)
		{
			t.rcFSM.HideLines();
			
			t.rcFSM.lineBetText.text	= "\nBonus pays " + t.additionalCreditsWon + " credits";

			// Cycle enough times in the animation to be 2 seconds, but make sure we complete it
			float				waitTime	= (Mathf.Floor(2.0f / t.rcFSM.symbolAnimation.length) + 1) *
											t.rcFSM.symbolAnimation.length;
			
			// Example: a 0.75 s animation gives floor(2.67)+1 = 3 loops, or 2.25 s. A 0.5 s
			// animation gives floor(4)+1 = 5 loops, or 2.5 s. The wait is always more than 2 s.
			t.sleepWait		= waitTime;
		}

		public override void DoBeforeLeaving(CyclePlayer t)
		{
			if (t.linePayGroup.Count > 0)
			{
				t.cycled = false;
			}
			else
			{
				t.cycled = true;
			}

			t.rcFSM.lineBetText.text = "\nBonus pays done";
			
		}
	}

	private class	CycleScatterCreditsState : FSMState<CyclePlayer>
	{
		public CycleScatterCreditsState()
		{
		}

		public override void DoBeforeEntering(CyclePlayer t)
		{
			t.rcFSM.HideLines();

			long		creditsWon			= 0;
			
			if (t.scatterPayWins[0].NumSymbolsMatched == t.scatterPayWins[0].ScatterPay.MinMatchLen)
			{
				creditsWon		= t.scatterPayWins[0].LineBet * t.scatterPayWins[0].ScatterPay.Pay;
			}
			t.rcFSM.lineBetText.text	= "\nScatter paid ";

			// With nothing to pay, this tiny wait lets the timer expire almost at once, so the
			// state passes straight on.
			float				waitTime	= 0.001f;
			if (creditsWon > 0)
			{
				t.rcFSM.lineBetText.text	= "\nScatter paid " + creditsWon + " credits";
				
				// Cycle enough times in the animation to be 2 seconds, but make sure we complete it
				waitTime	= (Mathf.Floor(2.0f / t.rcFSM.symbolAnimation.length) + 1) *
											t.rcFSM.symbolAnimation.length;
			}
			t.sleepWait					= waitTime;
		}

		public override void DoBeforeLeaving(CyclePlayer t)
		{

			if (t.linePayGroup.Count > 0 || t.additionalCreditsWon > 0)
			{
				t.cycled = false;
			}
			else
			{
				t.cycled = true;
			}
			
		}
	}

	private class	CycleLineState : FSMState<CyclePlayer>
	{
		public CycleLineState()
		{
		}

		public override void DoBeforeEntering(CyclePlayer t)
		{
			t.rcFSM.HideLines();

			float				animLength	= t.rcFSM.ShowGroupedPay(t.linePayGroup[t.linePayIndex]);

			animLength						= t.rcFSM.symbolAnimation.length;

			long				creditsWon	= t.linePayGroup[t.linePayIndex].LinePayWinList[0].Pay.Pay *	// Payout value
															t.linePayGroup[t.linePayIndex].LinePayWinList[0].LineBet;

			long				payValue	= t.linePayGroup[t.linePayIndex].LinePayWinList[0].Pay.Pay;
			long				lineBet		= t.linePayGroup[t.linePayIndex].LinePayWinList[0].LineBet;
			long				basePayout	= creditsWon;
			long				multiplier	= 1;

			// The displayed multiplier is the group multiplier times the special multiplier times
			// the line multiplier. Example: 2, 3 and 1 show as 6.
			multiplier						= t.linePayGroup[t.linePayIndex].Multiplier;
			multiplier						*= t.specialMultiplier;
			creditsWon						*= multiplier;
			long				lineMult	= t.linePayGroup[t.linePayIndex].LineMultiplier;
			long				baseTotal	= creditsWon * lineMult;

			t.rcFSM.lineBetText.text	 = t.rcFSM.FormatLinePayText(
				t.linePayGroup[t.linePayIndex].LinePayWinList[0].Pay.Match[0],
				t.linePayGroup[t.linePayIndex].LinePayWinList[0].Pay.Match.Length,
				payValue,
				lineBet,
				lineMult * multiplier);

			// Cycle enough times in the animation to be 2 seconds, but make sure we complete it
			float				waitTime	= (Mathf.Floor(2.0f / animLength) + 1) * animLength;

			t.sleepWait						= waitTime;
		}

		public override void DoBeforeLeaving(CyclePlayer t)
		{

			t.rcFSM.lineBetText.text		= string.Empty;
			
			t.rcFSM.HideGroupedPay(t.linePayGroup[t.linePayIndex]);
			// Example with three groups: leaving indices 0, 1 and 2 gives 1, 2 and 0. The wrap to
			// 0 marks a full pass by setting cycled.
			t.linePayIndex					= (t.linePayIndex + 1) % t.linePayGroup.Count;
			if (t.cycled == false &&
				t.linePayIndex == 0)
			{
				t.cycled					= true;
			}
		}
	}
}
