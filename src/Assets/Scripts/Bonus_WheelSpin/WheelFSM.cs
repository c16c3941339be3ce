/*
 * Runs a two-wheel bonus round with an outer award wheel and an inner multiplier wheel, driven by
 * a state machine that Update ticks every frame. SetMath supplies the wheel values and weighted
 * lists, InitBonus records the bet and scatter index and selects the init state, and StartBonus
 * sets the flag that moves play on; Start must already have built the machine. Each result is
 * drawn from a weighted list, then mapped to one of the wheel positions showing that value, and
 * the SpinWheel coroutine lands the wheel there, clearing wheelInMotion to release the next state.
 * Timed states load waitTime, which Update counts down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WheelFSM : MonoBehaviour, IBonus, ICamera, IWheel 
{
	public Transform wheelAwardCenter;
	public Transform[] wheelAwardXfms;
	public Transform wheelMultiplierCenter;
	public Transform[] wheelMultiplierXfms;
	public Transform wheelMultiplierParent;
	public AnimationClip wheelStopAnim;
	public CustomFont awardFont;
	public Camera wheelCamera;
	public BonusStatusScreen statusScreen;
	public AudioClip wheelLoopClip;
	public AudioClip wheelStopClip;
	public AudioClip musicClip;
	public AudioClip blingClip;
	public SoundMgr soundMgr;
 
	/// <summary>
	/// Spin tuning in degrees and seconds: acc is the spin-up rate per second, maxVel the cruising
	/// speed, teaseVel the speed at which the final approach begins, timesAround the extra full
	/// turns before the stop, and innerWheelStopAngleOffset is added to the multiplier wheel's stop
	/// angle.
	/// </summary>
	public float acc = 1f;
	public float drag = -0.1f;
	public float maxVel = 20f;
	public float teaseVel = 20f;
	public int timesAround = 7;
	public float innerWheelStopAngleOffset = 15f;

	private float[] awardAngles;
	private int[] awardValues;
	private float[] multiplierAngles;
	private int[] multiplierValues;

	/// <summary>
	/// Row 0 holds the award wheel's base values and row 1 the multiplier wheel's values, one per
	/// wheel transform.
	/// </summary>
	private int[][] wheelValues;
	/// <summary>
	/// Both arrays are indexed by numScatters and yield the award or multiplier value to land on.
	/// </summary>
	private RandomMgr.SWeightedList[] wheelValWList;
	private RandomMgr.SWeightedList[] wheelMultWList;
	private int betPerLine;
	private int numScatters;

	/// <summary>
	/// Map each wheel value to every position carrying it, so a value repeated on the wheel lands
	/// on one of those positions at random.
	/// </summary>
	private Dictionary<int, List<int>> valueToStopIndexDict = new Dictionary<int, List<int>>();
	private Dictionary<int, List<int>> multToStopIndexDict = new Dictionary<int, List<int>>();

	private FSMSystem<WheelFSM> fsm = new FSMSystem<WheelFSM>();

	/// <summary>
	/// Label objects created by InitAwards, handed back to awardFont on the next non-simulated
	/// init.
	/// </summary>
	private List<GameObject> fontStringDump = new List<GameObject>();
	private bool start = false;
	private bool buttonPressed = false;
	private bool done = false;
	private int creditsWon = 0;
	private int multiplierWon = 0;

	private bool playing = false;
	private bool wheelInMotion = false;

	/// <summary>
	/// Countdown in seconds for timed states; TimerWaitTrans fires once Update has taken it below
	/// zero.
	/// </summary>
	private float waitTime = 0f;
	private InitState initState;
	private RandomMgr rng = null;

	public WheelFSM() 
	{
	}

	private bool StartTrans() {return start;}
	private bool AlwaysTrans() {return true;}
	private bool TimerWaitTrans() {return waitTime < 0f;}
	private bool ButtonPressTransition() {return buttonPressed;}
	private bool CameraDoneAnimating() {return true;}

	private bool SpinFinishedTrans() 
	{ 
		return !wheelInMotion;
	}

	
	/// <summary>
	/// Builds the chain Init, Start, Spin, Award, camera intro, multiplier intro, multiplier spin,
	/// Pause, Done; each transition fires when its predicate returns true. Must run before
	/// InitBonus, which needs initState.
	/// </summary>
	private void InitFSM() 
	{
		initState = new InitState();
		StartState startState = new StartState();
		SpinState spinState = new SpinState();
		StopState stopState = new StopState();
		AwardState awardState = new AwardState();
		DoneState doneState = new DoneState();
		MultiplierIntroState multiplierIntroState = new MultiplierIntroState();
		MultiplierSpinState multiplierSpinState = new MultiplierSpinState();
		PauseState pauseState = new PauseState();
		MultiplierCameraIntroState multiplierCameraState = new MultiplierCameraIntroState();

		fsm.AddState(initState);
		fsm.AddState(startState);
		fsm.AddState(spinState);
		fsm.AddState(stopState);
		fsm.AddState(awardState);
		fsm.AddState(doneState);
		fsm.AddState(multiplierIntroState);
		fsm.AddState(multiplierSpinState);
		fsm.AddState(pauseState);
		fsm.AddState(multiplierCameraState);

		initState.AddTransition(StartTrans, startState);
		startState.AddTransition(ButtonPressTransition, spinState);
		spinState.AddTransition(SpinFinishedTrans, awardState);
		awardState.AddTransition(TimerWaitTrans, multiplierCameraState);
		multiplierCameraState.AddTransition(TimerWaitTrans, multiplierIntroState);
		multiplierIntroState.AddTransition(TimerWaitTrans, multiplierSpinState);
		multiplierSpinState.AddTransition(SpinFinishedTrans, pauseState);
		pauseState.AddTransition(TimerWaitTrans, doneState);
	}

	private void ButtonPressed(ButtonScript bs) 
	{
		// Only the status screen's button advances StartState; presses from other buttons are
		// ignored.
		if (bs == statusScreen.button) 
		{
			buttonPressed = true;
		}
	}

	private void Awake() 
	{
		if (soundMgr == null) 
		{
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		}
	}

	private void Start() 
	{
		rng = RandomMgr.FindMgr();
		InitFSM();
		start = false;
		statusScreen.button.AddListener(gameObject);
	}

	sealed private class InitState : FSMState<WheelFSM> 
	{
		public InitState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			t.InitAwards(false);
			t.ResetWheels();
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class StartState : FSMState<WheelFSM> 
	{
		public StartState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			t.soundMgr.PlayClip(t.musicClip, true, .65f, 1f);
			t.statusScreen.SetForWheel();
			t.CamActive(true);
			t.playing = true;
			// Cleared on entry so a press made before this state cannot skip straight to the spin.
			t.buttonPressed = false;
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
			t.statusScreen.button.Enable(false, true);
			// Draws a base award for the scatter count and scales it by the bet; the product must
			// be a key that InitAwards put in valueToStopIndexDict with the same scaling, or the
			// lookup throws. For example, a draw of 5 at bet 2 gives 10, and one of the positions
			// showing 10 is picked.
			int value = t.rng.ValueFromWeighted(t.wheelValWList[t.numScatters]) * t.betPerLine;
			int possibilities = t.valueToStopIndexDict[value].Count;
			int stop = t.valueToStopIndexDict[value][Random.Range(0, possibilities)];
			t.creditsWon += t.awardValues[stop];
			// The multiplier wheel is passed as the optional transform, so it turns opposite to
			// the award wheel during this spin.
			t.StartCoroutine(t.SpinWheel(t.wheelAwardCenter, t.wheelMultiplierCenter, t.awardAngles, t.wheelAwardXfms, stop, 0f));
		}
	}

	sealed private class SpinState : FSMState<WheelFSM> 
	{
		public SpinState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class StopState : FSMState<WheelFSM> 
	{
		public StopState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class AwardState : FSMState<WheelFSM> 
	{
		public AwardState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			t.statusScreen.CreditsWon = t.creditsWon;
			t.waitTime = 3f;
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class MultiplierCameraIntroState : FSMState<WheelFSM> 
	{
		public MultiplierCameraIntroState ()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			t.statusScreen.MoveButtonDown();
			t.wheelCamera.transform.parent.GetComponent<Animation>().Play();
			t.waitTime = .75f;
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class MultiplierIntroState : FSMState<WheelFSM> 
	{
		public MultiplierIntroState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			t.wheelMultiplierParent.GetComponent<Animation>().Play();
			t.waitTime = 3f;
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class MultiplierSpinState : FSMState<WheelFSM> 
	{
		public MultiplierSpinState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			// Same draw-then-position scheme as the award spin, without bet scaling; the result
			// goes to multiplierWon and is not applied to creditsWon here.
			int multiplierResult = t.rng.ValueFromWeighted(t.wheelMultWList[t.numScatters]);
			int possibilities = t.multToStopIndexDict[multiplierResult].Count;
			int stop = t.multToStopIndexDict[multiplierResult][Random.Range(0, possibilities)];
			t.multiplierWon = t.multiplierValues[stop];
			t.StartCoroutine(t.SpinWheel(t.wheelMultiplierCenter, null, t.multiplierAngles, t.wheelMultiplierXfms, stop, t.innerWheelStopAngleOffset));
			t.waitTime = 3f;
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class PauseState : FSMState<WheelFSM> 
	{
		public PauseState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			t.waitTime = 1f;
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
		}
	}

	sealed private class DoneState : FSMState<WheelFSM> 
	{
		public DoneState()
		{
		}

		public override void DoBeforeEntering(WheelFSM t) 
		{
			t.soundMgr.FadeStopAll(1f);
			t.waitTime = 2f;
			t.done = true;
			t.statusScreen.HideAll();
		}

		public override void DoBeforeLeaving(WheelFSM t) 
		{
			t.done = true;
		}
	}

	/// <summary>
	/// Rebuilds the angle, value and lookup tables for both wheels from wheelValues and betPerLine;
	/// with simmed true it creates and deletes no label objects and fills only the tables.
	/// Positions are spaced evenly, so 12 transforms give angles 0, 30, ..., 330.
	/// </summary>
	private void InitAwards(bool simmed = false) 
	{
		if (!simmed) 
		{
			DeleteStringDump();
		}
		valueToStopIndexDict.Clear();
		multToStopIndexDict.Clear();

		awardAngles = new float[wheelAwardXfms.Length];
		awardValues = new int[wheelAwardXfms.Length];
		float delta = 360f / awardAngles.Length;

		for (int i = 0; i < wheelAwardXfms.Length; i++) 
		{
			// Award values are stored already multiplied by the bet, so lookups must use scaled
			// values.
			int actualValue = wheelValues[0][i] * betPerLine;
			if (!valueToStopIndexDict.ContainsKey(actualValue)) 
			{
				valueToStopIndexDict[actualValue] = new List<int>();
			}
			valueToStopIndexDict[actualValue].Add(i);
			awardAngles[i] = delta * i;
			awardValues[i] = actualValue;
			if (!simmed) 
			{
				wheelAwardXfms[i].transform.localScale = new Vector3(.0035f, .0035f, .0035f);
				GameObject fs = awardFont.CreateNum(actualValue);
				fs.AddComponent<Animation>();
				fs.GetComponent<Animation>().playAutomatically = false;
				// This "pop" clip is what SpinWheel plays on the landing position's first child.
				fs.GetComponent<Animation>().AddClip(wheelStopAnim, "pop");
				fs.transform.parent = wheelAwardXfms[i];
				fs.transform.localPosition = Vector3.zero;
				fs.transform.localScale = Vector3.one;
				// Award labels are turned half a turn about X; multiplier labels keep zero
				// rotation.
				fs.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.right);
				fontStringDump.Add(fs);
			}
		}

		multiplierAngles = new float[wheelMultiplierXfms.Length];
		multiplierValues = new int[wheelMultiplierXfms.Length];
		delta = 360f / multiplierAngles.Length;

		for (int i = 0; i < wheelMultiplierXfms.Length; i++) 
		{
			int multValue = wheelValues[1][i];
			if (!multToStopIndexDict.ContainsKey(multValue)) 
			{
				multToStopIndexDict[multValue] = new List<int>();
			}
			multToStopIndexDict[multValue].Add(i);
			multiplierAngles[i] = delta * i;
			multiplierValues[i] = multValue;
			if (!simmed) 
			{
				wheelMultiplierXfms[i].transform.localScale = new Vector3(.0035f, .0035f, .0035f);
				GameObject fs = awardFont.CreateString(multValue.ToString() + "x");
				fs.AddComponent<Animation>();
				fs.GetComponent<Animation>().playAutomatically = false;
				fs.GetComponent<Animation>().AddClip(wheelStopAnim, "pop");
				fs.transform.parent = wheelMultiplierXfms[i];
				fs.transform.localPosition = Vector3.zero;
				fs.transform.localScale = Vector3.one;
				fs.transform.localRotation = Quaternion.AngleAxis(0, Vector3.right);
				fontStringDump.Add(fs);
			}
		}
	}

	private void DeleteStringDump() 
	{
		foreach (GameObject go in fontStringDump) 
		{
			awardFont.DeleteNum(go);
		}
		fontStringDump.Clear();
	}

	/// <summary>
	/// Coroutine that spins wheelXfm through a spin-up, a slowdown toward teaseVel and a braking
	/// phase that lands on awardAngs[stop]; optionalWheelXfm, if given, gets each rotation negated.
	/// wheelInMotion is true for the whole run and is polled by SpinFinishedTrans.
	/// </summary>
	private IEnumerator SpinWheel(
			Transform wheelXfm, 
			Transform optionalWheelXfm,
			float[] awardAngs, 
			Transform[] wheelXfms, 
			int stop, 
			float wheelStopAngleOffset = 0)
	{
		float t = 0f;
		Vector3 angles = wheelXfm.localEulerAngles;
		// Starts from the current angle reduced below 360, so repeated spins don't pile up turns.
		float rot = angles.z % 360f;
		wheelInMotion = true;
		
		float vel = 0f;
		soundMgr.PlayClip(wheelLoopClip, true, 2f, 0.5f);
		// Linear spin-up; with the field defaults (acc 1, maxVel 20) it takes about 20 seconds,
		// and vel can end slightly above maxVel.
		while (vel < maxVel) 
		{
			rot += vel * Time.deltaTime;
			vel += acc * Time.deltaTime;
			wheelXfm.localRotation = Quaternion.Euler(0f, 0f, rot);
			if (optionalWheelXfm != null) 
			{
				optionalWheelXfm.localRotation = Quaternion.Euler(0f, 0f, -rot);
			}
			// Loop pitch rises linearly from 0.6 at rest to 1.3 at maxVel.
			soundMgr.SetPitch(wheelLoopClip, .6f + ((vel / maxVel) * .7f));
			yield return true;
		}
		
		t = 0f;
		while (t > 0f) 
		{
			t -= Time.deltaTime;
			rot += maxVel * Time.deltaTime;
			wheelXfm.localRotation = Quaternion.Euler(0f, 0f, rot);
			if (optionalWheelXfm != null) 
			{
				optionalWheelXfm.localRotation = Quaternion.Euler(0f, 0f, -rot);
			}
			yield return true;
		}
		
		// Target lies timesAround whole turns past the current one. E.g. rot 725, angle 90,
		// timesAround 7: floor(725/360) is 2, so (2 + 7) * 360 + 90 = 3330, plus the offset.
		float stopAngle = awardAngs[stop] + (Mathf.Floor(rot / 360f) + timesAround) * 360f + wheelStopAngleOffset;
		float angleBetweenNodes = 360f / awardAngs.Length;
		
		
		// Random.Range with int arguments excludes the upper bound, so the slow approach starts 1
		// to 3 positions before the target; with 12 positions that is 30 to 90 degrees early.
		int teaseStops = Random.Range(1,4);
		float earlyStopAngle = stopAngle - angleBetweenNodes * teaseStops;
		float distRem = earlyStopAngle - rot;
		float desiredV = teaseVel * teaseVel - maxVel * maxVel;
		// Constant deceleration from v² = u² + 2ad: going from 20 to a teaseVel of 10 over 300
		// degrees gives (100 - 400) / 600 = -0.5. With teaseVel equal to maxVel, as in the
		// defaults, it is zero.
		float dAcc = desiredV / (2f * distRem);
		int recalc = 60;
		// Ends on reaching teaseVel or earlyStopAngle, whichever comes first.
		while (vel > teaseVel && rot < earlyStopAngle) 
		{
			recalc--;
			vel += dAcc * Time.deltaTime;
			rot += vel * Time.deltaTime;
			wheelXfm.localRotation = Quaternion.Euler(0f, 0f, rot);
			if (optionalWheelXfm != null) 
			{
				optionalWheelXfm.localRotation = Quaternion.Euler(0f, 0f, -rot);
			}
			soundMgr.SetPitch(wheelLoopClip, .6f + ((vel / maxVel) * .7f));
			yield return true;
		}

		// Braking uses the same relation with a final speed of 0 at stopAngle.
		distRem = stopAngle - rot;
		desiredV = 0f - vel * vel;
		dAcc = desiredV / (2f * distRem);
		recalc = 25;
		// Frame-by-frame integration drifts from the ideal curve, so the deceleration is
		// recomputed from the remaining distance every 27th frame; the loop ends below 0.025
		// degrees per second rather than at exactly zero.
		while (vel > 0.025f) 
		{
			if (recalc-- < 0) 
			{
				distRem = stopAngle - rot;
				desiredV = 0f - vel * vel;
				dAcc = desiredV / (2f * distRem);
				recalc = 25;
			}
			vel += dAcc * Time.deltaTime;
			rot += vel * Time.deltaTime;
			wheelXfm.localRotation = Quaternion.Euler(0f, 0f, rot);
			if (optionalWheelXfm != null) 
			{
				optionalWheelXfm.localRotation = Quaternion.Euler(0f, 0f, -rot);
			}
			soundMgr.SetPitch(wheelLoopClip, .6f + ((vel / maxVel) * .7f));
			yield return true;
		}
		soundMgr.StopClip(wheelLoopClip);

		// Plays "pop" on the landed position's first child, the label InitAwards attached.
		wheelXfms[stop].GetChild(0).GetComponent<Animation>().Play("pop");
		soundMgr.PlayClip(blingClip, false, 1f, 0.75f);
		float distErr = (rot - stopAngle);
		// Cleared last, so SpinFinishedTrans fires only after the landing sound and animation have
		// started.
		wheelInMotion = false;
	}

	private void Update() 
	{
		// The machine is ticked before the countdown, so a timer set during this tick already
		// counts down this frame.
		fsm.Update(this);
		// Stops decrementing once negative, leaving waitTime just below zero until a state reloads
		// it.
		if (waitTime >= 0f) 
		{
			waitTime -= Time.deltaTime;
		}
	}

	/// <summary>
	/// Run by InitState on entry: puts both wheels back at zero rotation and plays the camera reset
	/// clip before each bonus.
	/// </summary>
	private void ResetWheels() 
	{
		wheelAwardCenter.localRotation = Quaternion.identity;
		wheelMultiplierCenter.localRotation = Quaternion.identity;
		wheelMultiplierParent.localRotation = Quaternion.identity;
		wheelCamera.transform.parent.GetComponent<Animation>().Play("Anime_WheelCamera_Reset");
	}

	private void CamActive(bool show) 
	{
		wheelCamera.enabled = show;
	}

	public Camera GetCamera() 
	{
		return wheelCamera;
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

	/// <summary>
	/// numScatters is stored as an index offset by 3: three scatters select entry 0 of the weighted
	/// lists, four select entry 1. SetMath and Start must already have run, because the init state
	/// reads wheelValues and betPerLine and InitBonus needs initState.
	/// </summary>
	public void InitBonus(int numLines, int betPerLine, int numScatters) 
	{
		this.numScatters = numScatters - 3;
		this.betPerLine = betPerLine;
		fsm.SetCurrentState(initState);
	}

	/// <summary>
	/// Setting start lets the machine leave InitState on a later Update; creditsWon starts from
	/// startingCredits, truncated to int, and the award spin adds to it.
	/// </summary>
	public void StartBonus(long startingCredits) 
	{
		start = true;
		done = false;
		playing = true;
		creditsWon = (int)startingCredits;
		statusScreen.CreditsWon = creditsWon;
		multiplierWon = 0;
	}

	/// <summary>
	/// val is always set to true; the return reports whether DoneState has been reached.
	/// </summary>
	public bool BonusDone(out bool val) 
	{
		val = true;
		return done;
	}

	public long SimGame(long initialCredits, long numLines, long betPerLine, int numScatters, bool ignore) 
	{
		return 0;
	}

	public long GetCreditsWon() 
	{
		return creditsWon;
	}

	public int GetMultiplierWon() 
	{
		return multiplierWon;
	}

	public void SetMath() 
	{
	}

	/// <summary>
	/// Must be called before InitBonus; each row of wheelValues must be at least as long as its
	/// wheel's transform array.
	/// </summary>
	public void SetMath(int[][] wheelValues, RandomMgr.SWeightedList[] wheelValWList, RandomMgr.SWeightedList[] wheelMultWList) 
	{
		this.wheelValues = wheelValues;
		this.wheelValWList = wheelValWList;
		this.wheelMultWList = wheelMultWList;
	}
}
