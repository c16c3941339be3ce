/*
 * Runs a prize wheel through a small state machine that Update ticks every frame. A caller arms it
 * with SpinWheel(target) or InitBonus/StartBonus. The init state resets the wheel, and the start
 * state waits for the start button, a fast enough swipe, or autoplay. Leaving the start state
 * launches the SpinWheel coroutine toward the target's index. The coroutine clears wheelInMotion
 * when the wheel rests, which lets the award and done states run off the shared waitTime
 * countdown. SimGame separately draws a credit award from the weighted tables stored by SetMath.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class WheelSimpleFSM : MonoBehaviour , IWheel
{
	// A public facing enum that should not change.
	public enum EWheelPosition
	{
		/// <summary>
		/// Any target not found in wheelSyms, this value included, makes the start state pick a
		/// random stop index.
		/// </summary>
		eInvalid = -1,

		// DO NOT REMOVE ANYTHING BELOW (Server needs them to correspond to certain values)
		EWP_0 = 0,	// First space in list
		EWP_1,
		EWP_2,
		EWP_3,
		EWP_4,
		EWP_5,
		EWP_6,
		EWP_7,
		EWP_8,
		EWP_9,
		EWP_10,
		EWP_11,
		EWP_12,	// 12 bottom
		EWP_13,
		EWP_14,
		EWP_15,
		EWP_16,
		EWP_17,
		EWP_18,
		EWP_19,	// Useful pos 20
		EWP_20,
		EWP_21,
		EWP_22,
		EWP_23,
		EWP_24,	// 24 top
		EWP_25,
		EWP_26,
		EWP_27,
		EWP_28,
		EWP_29,
		EWP_30,
		EWP_31,	// Last space in list
	};

	/// <summary>
	/// Called with false on every sound tick while the wheel turns and with true once when it comes
	/// to rest.
	/// </summary>
	public delegate void WheelStopDelegate(bool finalStop);

	public Renderer[] wheelSpinSigns;

	public Transform wheelAwardCenter;

	public GameObject wheelTopObject;
	public AnimationClip wheelIntroAnim;
	public AnimationClip wheelOutroAnim;
	public Animation wheelSpinSign;
	public CustomFont awardFont;

	public ButtonScript startSpinButton;
	public SoundMgr soundMgr;

	// Must be from 0 degrees to positive and counter clockwise.
	public EWheelPosition[] wheelSyms;

	public int[] optionalCreditValues;	// currently not used.

	private EWheelPosition targetSymbol = EWheelPosition.eInvalid;

	private bool soundFadeAtEnd = true;

	/// <summary>
	/// Filled by InitWheelAngles; the spin coroutine indexes it with the chosen stop.
	/// </summary>
	float[] awardAngles = null;		// same size as wheelSyms
	int[] awardValues = null;		// wheelValues' credits x bet, set by SimGame: this game doesnt show the award text symbols.

	bool autoPlay = false;

	int[][] wheelValues = null;
	RandomMgr.SWeightedList[] wheelValWList = null;

	/// <summary>
	/// Units are degrees per second squared, used only in the ramp-up of a button spin; at 1.0 the
	/// ramp from 0 to a maxVel of 20 takes about 20 seconds of frames.
	/// </summary>
	public float acc = 1.0f;   // adjust for desired effect... dec part of the square root of 2*acc*distance => sqrt ( 2 * 1.0 * (0.25*360))
	public float drag = -0.1f; // drag accelleration
	public float maxVel = 20.0f;
	/// <summary>
	/// Scaled by laps/4 in the coroutine, so with 7 laps the tease speed becomes 35.
	/// </summary>
	public float teaseVel = 20.0f;

	/// <summary>
	/// Extra full turns added past the current lap for a button spin; swipe spins replace it with
	/// 2, 4 or 5.
	/// </summary>
	public int timesAround = 7;

	public float innerWheelStopAngleOffset = 15.0f;

	/// <summary>
	/// Maps each bet-scaled award value to every stop index holding it; rebuilt on each SimGame
	/// call.
	/// </summary>
	Dictionary<int, List<int>> valueToStopIndexDict = new Dictionary<int, List<int>>();

	private bool resetWheelOnInit = true;

	// The cameraForSpinTouches is setup in unity as a related camera, not just pointing at the spin wheel..
	// AdjusteMousePos uses this camera to convert the wheel button to a screen position.
	public Camera cameraForSpinTouches;

	int betPerLine;
	int numScatters;

	bool start = false;
	bool buttonPressed = false;
	int creditsWon = 0;
	int multiplierWon = 0;
	bool done = true;
	bool playing = false;
	bool wheelInMotion = false;
	bool allowSpin = false;

	/// <summary>
	/// Counts down in Update; TimerWaitTrans fires once it drops below zero, so each state that
	/// waits must set it on entry.
	/// </summary>
	float waitTime = 0;

	// FSM
	private FSMSystem<WheelSimpleFSM> fsm = new FSMSystem<WheelSimpleFSM>();
	private InitState initState;

	private RandomMgr rng;

	public void SetWheelStopCB(WheelStopDelegate cb)
	{
		wheelStopCB = cb;
	}

	// transitions
	private bool StartTrans()
	{
		return start;
	}

	private bool AlwaysTrans()
	{
		return true;
	}

	private bool TimerWaitTrans()
	{
		return (waitTime < 0);
	}

	/// <summary>
	/// With no button assigned or in autoplay, the spin begins on the first update in the start
	/// state.
	/// </summary>
	private bool ButtonPressTransition()
	{
		if(( startSpinButton == null) || ( autoPlay == true))
		{
			return true;
		}
		return buttonPressed || (spinTriggered == true);
	}

	private bool CameraDoneAnimating()
	{
		return true;
	}

	private bool SpinFinishedTrans()
	{
		return !wheelInMotion;
	}

	// actions
	void InitFSM()
	{
		initState = new InitState();
		StartState startState = new StartState();
		SpinState spinState = new SpinState();
		StopState stopState = new StopState();
		AwardState awardState = new AwardState();
		DoneState doneState = new DoneState();

		fsm.AddState(initState);
		fsm.AddState(startState);
		fsm.AddState(spinState);
		fsm.AddState(stopState);
		fsm.AddState(awardState);
		fsm.AddState(doneState);

		// The chain runs init, start, spin, award, done, then back to init; init leaves only once
		// start is set.
		initState.AddTransition(StartTrans, startState);

		startState.AddTransition(ButtonPressTransition, spinState);

		spinState.AddTransition(SpinFinishedTrans, awardState);

		awardState.AddTransition(TimerWaitTrans, doneState);

		// Done clears start when it leaves, so init then holds until the next SpinWheel or
		// StartBonus call.
		doneState.AddTransition(TimerWaitTrans, initState);
	}

	void Awake()
	{
		if( soundMgr == null) 
		{
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		}
	}


	// Use this for initialization
	void Start() 
	{
		rng = RandomMgr.FindMgr();
		InitFSM();
		InitWheelAngles();

		start = false;
		if(startSpinButton != null)
		{
			startSpinButton.AddListener(this.gameObject);
		}
	}

	public void AddWheelRot(float zRotInc)
	{
		// Reads the current local z angle, which Unity reports in 0 to 360, and adds the increment
		// to it.
		float wheelAngle = wheelAwardCenter.localEulerAngles.z + zRotInc;
		wheelAwardCenter.localRotation = Quaternion.Euler(0f, 0f, wheelAngle);
	}
	
	void DeleteStringDump()
	{
		foreach(GameObject go in fontStringDump)
		{
			awardFont.DeleteNum(go);
		}
		fontStringDump.Clear();
	}

	void InitWheelAngles()
	{
		// Spaces are spread evenly and stepped negatively from 360. With 8 symbols, index 0 gets
		// 360, index 1 gets 315 and index 2 gets 270.
		awardAngles = new float[wheelSyms.Length];
		float curAngle = 0;
		for(int i=0;i < wheelSyms.Length;i++)
		{
			awardAngles[i] = curAngle + 360.0f;

			curAngle -= (360.0f/wheelSyms.Length);
		}


	}

	public float wheelAngleSound = 36.0f;
	public string wheelSFX = string.Empty;

	WheelStopDelegate wheelStopCB = null;

	float curWheelRot = 0.0f;
	void InitWheelSound(float f)
	{
		curWheelRot = f;
	}

	void DoWheelSound(float newWheelRot)
	{
		// A tick plays each time the wheel has moved more than wheelAngleSound degrees past the
		// last tick, and then the baseline moves to the current angle.
		float val = Mathf.Abs(newWheelRot - curWheelRot);
		if(val > wheelAngleSound)
		{
			if(wheelSFX.Length > 0)
			{
				soundMgr.PlaySound(wheelSFX, false, 0.6f, 1.5f);
			}
			else
			{
				soundMgr.PlaySound("wheel_sfx_beep", false, 0.6f, 1.5f);
			}
			if(wheelStopCB != null)
			{
				wheelStopCB(false);
			}
			curWheelRot = newWheelRot;
		}
	}

	/// <summary>
	/// Switching every clip to play once lets a looping pulse end after its current cycle instead
	/// of being cut off.
	/// </summary>
	void StopWheelPulse(Animation anim)
	{
		if(anim != null)
		{
			foreach(AnimationState animState in anim)
			{
				animState.wrapMode = WrapMode.Once;
			}
		}
	}

	IEnumerator SpinWheel(Transform wheelXfm, Transform optionalWheelXfm, float startVel, float[] awardAngs, int stop, float wheelStopAngleOffset=0.0f)
	{
		StopWheelPulse(wheelSpinSign);
		float t = 0.0f;

		Vector3 euler = wheelXfm.localEulerAngles;
		// rot grows as the wheel turns clockwise and is applied as -rot; since Unity reports z in
		// 0 to 360, rot starts in -360 to 0.
		float rot = -euler.z;
		wheelInMotion = true;

		// current velocity
		float vel = 0.0f;

		float curTimesAround = timesAround;
		float curMaxVel = maxVel;

		InitWheelSound(rot);
		// A zero start speed means a button or autoplay spin, which ramps up from rest to maxVel.
		if(startVel == 0)
		{
			while(vel < curMaxVel)
			{
				// accellerate up to max velocity and start wheel sound
				rot += vel*Time.deltaTime;
				vel += acc*Time.deltaTime;
				
				wheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
				if(optionalWheelXfm != null)
				{
					optionalWheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
				}
				DoWheelSound(rot);
				yield return true;
			}
			
			t = 0;
			// spin at max velocity and wheel sound for remainder of time
			while(t > 0.0f)
			{
				
				t -= Time.deltaTime;
				
				rot += curMaxVel*Time.deltaTime;
				wheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
				if(optionalWheelXfm != null)
				{
					optionalWheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
				}
				DoWheelSound(rot);
				
				yield return true;
			}
		}
		else
		{
			vel = startVel;
			// override vel over max vel and calculate times around on a scale of 4...
			curMaxVel = startVel;
			
			// A swipe spin keeps the swipe speed and picks a lap count from it; for example, 300
			// gives 4 laps.
			if(vel < 260.0f)
			{
				curTimesAround = 2;
			}
			else if(vel < 360.0f)
			{
				curTimesAround = 4;
			}
			else 
			{
				curTimesAround = 5;
			}
		}

		float teaseVelNormalized = teaseVel*(curTimesAround/4.0f);

		// Compute two angles: the final stop angle and an earlier tease angle.
		float stopAngle = awardAngs[stop] + (Mathf.Floor(rot/360) + curTimesAround)*360 + wheelStopAngleOffset;
		
		float angleBetweenNodes = 360.0f/awardAngs.Length;

		// How many sticks before I break?
		int teaseStops = UnityEngine.Random.Range(1,4);		// between 1 and 3.

		// With 8 spaces and 2 tease stops, the tease phase ends 90 degrees before the final angle.
		float earlyStopAngle = stopAngle-(angleBetweenNodes*(float)teaseStops);

		// We will arrive from the top of the wheel at the tease speed.
		// Iteratively solve a quadratic formula...
		float distRem = earlyStopAngle-rot;

		float desiredV = (teaseVelNormalized*teaseVelNormalized)-(curMaxVel*curMaxVel);		// v^2 = u^2 + 2as

		// Solving v² = u² + 2as for a gives the constant deceleration that reaches the tease speed
		// at earlyStopAngle. If the current speed is already at or below the tease speed, the loop
		// below does not run.
		float dAcc = desiredV/(2*distRem);

		int recalc = 60;

		// Decelerate till velocity is teasevelNormalized or past the wheelcenter where the arrow points.
		while((vel > teaseVelNormalized) && (rot < earlyStopAngle))
		{
			recalc--;
			// Velocity changes according to dAcc, and rotation changes according to velocity.
			vel += dAcc*Time.deltaTime;
			rot += vel*Time.deltaTime;
			wheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
			if(optionalWheelXfm != null)
			{
				optionalWheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
			}
			DoWheelSound(rot);
			yield return true;
		}

		// The second phase brakes from whatever speed remains to zero over the distance left to
		// stopAngle.
		distRem = stopAngle-rot;
		desiredV = 0-(vel*vel);		// No need to worry about speeding up since we are setting dAcc in the negative

		dAcc = desiredV/(2*distRem);
		recalc = 25;	// number of frames
		
		while(vel > 0.025f)
		{
			// Every 25 frames the deceleration is recomputed from the remaining distance,
			// correcting the drift that per-frame integration with varying deltaTime builds up.
			if(recalc-- < 0)
			{
				distRem = stopAngle-rot;
				desiredV = 0-(vel*vel);		// No need to worry about speeding up since we are setting dAcc in the negative
				dAcc = desiredV/(2*distRem);
				recalc = 25;	// number of frames
			}

			// Velocity changes according to dAcc, and rotation changes according to velocity.
			vel += dAcc*Time.deltaTime;
			rot += vel*Time.deltaTime;

			wheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
			if(optionalWheelXfm != null)
			{
				optionalWheelXfm.localRotation = Quaternion.Euler(0, 0, -rot);
			}
			DoWheelSound(rot);
			yield return true;
		}

		// The stop callback and sound come before wheelInMotion is cleared, so they run before
		// SpinFinishedTrans can move the machine on.
		if(wheelStopCB != null)
		{
			wheelStopCB(true);
		}
		soundMgr.PlaySound("KT_SFX_ONESHOT", false, 1.0f, 0.75f);
	
		float distErr = rot-stopAngle;

		wheelInMotion = false;

		yield break;
	}

	void CamActive(bool show)
	{
	}

	void DisplaySigns(bool en)
	{
		foreach(Renderer rend in wheelSpinSigns)
		{
			rend.enabled = en;
		}
	}

	void ButtonPressed(ButtonScript bs)
	{
		// Only the wheel's own start button sets the flag; presses from other buttons are ignored.
		if(bs == startSpinButton)
		{
			buttonPressed = true;
		}
	}

	/// ////////////////////////////////////////////////////////////////////
	/// <summary>
	/// States after this point
	/// </summary>
	class InitState : FSMState<WheelSimpleFSM>
	{
		public InitState(){}

		public override void DoBeforeEntering(WheelSimpleFSM t)
		{
			// Swipe input is shut off during init so mouse movement cannot turn the wheel while it
			// resets.
			t.allowSpin = false;
			t.ResetWheels();
		}

		public override void DoBeforeLeaving(WheelSimpleFSM t)
		{
		}
	}

	
	class StartState : FSMState<WheelSimpleFSM>
	{
		public StartState(){}
		
		public override void DoBeforeEntering(WheelSimpleFSM t)
		{
			if(t.wheelIntroAnim != null)
			{
				t.wheelTopObject.GetComponent<Animation>().clip = t.wheelIntroAnim;
				t.wheelTopObject.GetComponent<Animation>().Play();
			}

			t.playing = true;
			// Clearing these flags on entry keeps a press or swipe from an earlier round from
			// starting this spin.
			t.buttonPressed = false;
			t.allowSpin = true;
		
			t.swipeActive = false;
			t.spinTriggered = false;

			t.DisplaySigns(true);
		}
		
		public override void DoBeforeLeaving(WheelSimpleFSM t)
		{
			// A linear search gives the first index whose symbol matches the target. If no symbol
			// matches, the index ends equal to the array length, and Random.Range then picks from
			// 0 to Length-1.
			int stopIndex = 0;
			foreach(WheelSimpleFSM.EWheelPosition symPos in t.wheelSyms)
			{
				if(symPos == t.targetSymbol)
				{
					break;
				}
				stopIndex++;
			}
			if(stopIndex == t.wheelSyms.Length)
			{
				// No target on the wheel (StartBonus sets none): stop on any space.
				stopIndex = UnityEngine.Random.Range(0, stopIndex);
			}

			// Update records swipe speed as negative, so a value of -300 becomes a start speed of
			// 300.
			float startVel = (t.spinTriggered)?(Mathf.Abs(t.spinTriggeredVel)):0;
			Debug.Log("Stop is on " + stopIndex + " named: " + t.wheelSyms[stopIndex].ToString() );
			t.StartCoroutine(t.SpinWheel(t.wheelAwardCenter, null, startVel, t.awardAngles, stopIndex));

			t.allowSpin = false;

			t.DisplaySigns(false);
		}
	}

	class SpinState : FSMState<WheelSimpleFSM>
	{
		public SpinState(){}
		
		public override void DoBeforeEntering(WheelSimpleFSM t)
		{
		}
		
		public override void DoBeforeLeaving(WheelSimpleFSM t)
		{
		}
		
	}

	class StopState : FSMState<WheelSimpleFSM>
	{
		public StopState(){}
		
		public override void DoBeforeEntering(WheelSimpleFSM t)
		{
		}

		public override void DoBeforeLeaving(WheelSimpleFSM t)
		{
		}
	}

	class AwardState : FSMState<WheelSimpleFSM>
	{
		public AwardState(){}
		
		public override void DoBeforeEntering(WheelSimpleFSM t)
		{
			// Holds the award state for one second before the done state.
			t.waitTime = 1.0f;
		}
		
		public override void DoBeforeLeaving(WheelSimpleFSM t)
		{
		}
	}

	class PauseState : FSMState<WheelSimpleFSM>
	{
		public PauseState(){}
		
		public override void DoBeforeEntering(WheelSimpleFSM t)
		{
			t.waitTime = 1.0f;
		}
		
		public override void DoBeforeLeaving(WheelSimpleFSM t)
		{
		}
	}

	class DoneState : FSMState<WheelSimpleFSM>
	{
		public DoneState(){}
		
		public override void DoBeforeEntering(WheelSimpleFSM t)
		{
			// Plays the outro, fades all sounds if requested, and waits one second before
			// returning to init. BonusDone reports true from here on.
			if(t.wheelOutroAnim != null)
			{
				t.wheelTopObject.GetComponent<Animation>().clip = t.wheelOutroAnim;
				t.wheelTopObject.GetComponent<Animation>().Play();
			}
			if(t.soundFadeAtEnd == true)
			{
				t.soundMgr.FadeStopAll(1.0f); 
			}
			t.waitTime = 1.0f;

			t.done = true;
		}
		
		public override void DoBeforeLeaving(WheelSimpleFSM t)
		{
			t.done = true;
			t.start = false;
		}

	}
	/// <summary>
	/// States before this point
	/// //////////////////////////////////////////////////////////////////
	/// </summary>

	Vector3 AdjustedMousePos()
	{
		// The pivot is the start button's screen position, or the bottom centre of the screen if
		// there is no button. Taking the absolute y mirrors positions below the pivot to above it.
		Vector3 wtsp = new Vector3(Screen.width*0.5f, 0, 0);
		
		if(startSpinButton != null)
		{
			if(cameraForSpinTouches != null)
			{
				wtsp = cameraForSpinTouches.WorldToScreenPoint(startSpinButton.gameObject.transform.position);
			}
			else
			{
				wtsp = Camera.main.WorldToScreenPoint(startSpinButton.gameObject.transform.position);
			}
			wtsp.z = 0;
		}

		Vector3 adjMousePos = Input.mousePosition - wtsp;
		adjMousePos.y = Mathf.Abs(adjMousePos.y);
		return adjMousePos;
	}

	float AngChange(Vector3 newPos)
	{
		// Returns the unsigned angle, 0 to 180 degrees, between the previous and current positions
		// as seen from the pivot.
		Vector3 normSStart = swipeStartPos;
		normSStart.Normalize();

		Vector3 normCur = newPos;
		normCur.Normalize();

		return Vector3.Angle(normSStart, normCur);
	}

	bool swipeActive = false;
	Vector3 swipeStartPos = Vector3.zero;
	float angleAcc = 0;
	float swipeTimeStart = 0;
	bool spinTriggered = false;
	float spinTriggeredVel = 0;
	float fingerNoMoveCountUp = 0;

	void Update()
	{
		// The machine is stepped before waitTime counts down, so a transition sees the value left
		// from the previous frame.
		fsm.Update(this);

		// The countdown stops just below zero, so TimerWaitTrans stays true until a state sets
		// waitTime again.
		if(waitTime >= 0)
		{
			waitTime -= Time.deltaTime;
		}

		if(allowSpin == true)
		{
			if(Input.GetMouseButtonDown(0))
			{
				swipeActive = true;
				swipeStartPos = AdjustedMousePos();
				angleAcc = 0;
				swipeTimeStart = Time.time;
				fingerNoMoveCountUp = 0;
			}
			// Detect up...
			else if(Input.GetMouseButtonUp(0))
			{
				if(swipeActive == true)
				{
					// Degrees accumulated per second of swipe; 150 degrees of rightward drag in
					// 0.5 s gives -300, which passes the -200 threshold.
					spinTriggeredVel = (angleAcc/(Time.time - swipeTimeStart));
						
					if(spinTriggeredVel < -200.0f)
					{
						spinTriggered = true;
					}
					Debug.LogWarning("VEL = " + angleAcc/(Time.time - swipeTimeStart));
					swipeActive = false;
				}
			}
			else if(swipeActive == true)
			{
				Vector3 newMousePos = AdjustedMousePos();
				Vector3 moveDelta = (newMousePos - swipeStartPos);
				float dropToDrag = moveDelta.x;
				float angleDiff = Mathf.Abs(AngChange(newMousePos));
				// Only rightward motion counts: it turns the wheel by a negative angle and adds
				// that angle to the total. Other motion turns the wheel by the positive angle but
				// adds nothing. After 0.4 s without rightward motion, the timing window restarts
				// so that a pause does not lower the measured speed.
				if(dropToDrag > 0)
				{
					angleDiff *= -1;
					angleAcc += angleDiff;
					fingerNoMoveCountUp = 0;
				}
				else 
				{
					fingerNoMoveCountUp += Time.deltaTime;
					if(fingerNoMoveCountUp > 0.4f)
					{
						swipeTimeStart = Time.time;
					}
				}

				AddWheelRot(angleDiff);
				swipeStartPos = newMousePos;
			}
		}
	}

	public void SpinWheel(EWheelPosition targetSymbol, bool soundFadeAtEnd = true, bool autoPlay = false)
	{
		// Forcing the init state first lets a new spin start from any state, including one in
		// progress.
		fsm.SetCurrentState(initState);
		this.targetSymbol = targetSymbol;
		this.start = true;
		this.done = false;
		this.autoPlay = autoPlay;
		this.soundFadeAtEnd = soundFadeAtEnd;
	}

	private void ResetWheels()
	{
		if(resetWheelOnInit == true)
		{
			wheelAwardCenter.localRotation = Quaternion.identity;
		}
	}

	public void AllowWheelToReset(bool res)
	{
		resetWheelOnInit = res;
	}

	public Camera GetCamera()
	{
		return null;
	}

	public void EnableCamera(bool enab)
	{
		CamActive(enab);
	}


	public void StartMusic()
	{
	}

	public void StartFade(float time)
	{
	}

	public void InitBonus( int numLines, int betPerLine, int numScatters)
	{
		// Subtracting 3 turns the scatter count into an index into wheelValWList, so 3 scatters
		// selects table 0.
		this.numScatters = numScatters - 3;
		this.betPerLine = betPerLine;
		fsm.SetCurrentState(initState);
	}

	public void StartBonus( int startingCredits )
	{
		start = true;
		done = false;
		playing = true;
		creditsWon = startingCredits;
		multiplierWon = 0;
	}

	public bool BonusDone( )
	{
		return done;
	}

	public int SimGame( int initialCredits, int numLines, int betPerLine, int numScatters )
	{
		this.numScatters = numScatters - 3;
		int credits = initialCredits;
		this.betPerLine = betPerLine;
		valueToStopIndexDict.Clear();
		// Only the first row of wheelValues is used, and SetMath must have been called first.
		// Example: row {5,10,5} at bet 2 gives awards {10,20,10} and the map {10:[0,2], 20:[1]}.
		awardValues = new int[wheelValues[0].Length];
		for(int i=0;i < awardValues.Length;i++)
		{
			awardValues[i] = wheelValues[0][i] * betPerLine;
			if(!valueToStopIndexDict.ContainsKey(awardValues[i]))
			{
				valueToStopIndexDict[awardValues[i]] = new List<int>();
			}
			valueToStopIndexDict[awardValues[i]].Add(i);
		}
		// The weighted draw is scaled by the bet, so it must match an award on the wheel; if it
		// doesn't, the dictionary lookup throws KeyNotFoundException.
		int wheelVal = rng.ValueFromWeighted(wheelValWList[this.numScatters]) * betPerLine;

		int numStops = valueToStopIndexDict[wheelVal].Count;
		// When several spaces share the drawn value, one of them is chosen at random, with equal
		// chance for each.
		int stop = valueToStopIndexDict[wheelVal][UnityEngine.Random.Range(0, numStops)];
		credits += awardValues[stop];

		return credits;
	}


	public int GetCreditsWon( )
	{
		return creditsWon;
	}

	public int GetMultiplierWon( )
	{
		return multiplierWon;
	}

	public void SetMath( )
	{
	}

	public void SetMath(int[][] wheelValues, RandomMgr.SWeightedList[] wheelValWList, RandomMgr.SWeightedList[] wheelMultWList)
	{
		// Only the value table and value weights are kept; the multiplier list argument is not
		// stored.
		this.wheelValues = wheelValues;
		this.wheelValWList = wheelValWList;
	}

	List<GameObject> fontStringDump = new List<GameObject>();
}
