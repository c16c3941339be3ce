/*
 * Sweeps a tornado object sideways across the reel stop positions in a random order, reporting
 * each requested stop through reachedStopCB. Perform stores the stop list and sets started, which
 * lets InitState's transition fire; leaving InitState builds positionList and starts the visuals
 * and sounds. StartState aims targetVec at the entry at positionIndex. Update moves the object
 * toward that target's x and clears moving on arrival. StartState's leaving hook then reports the
 * entry and advances positionIndex. Once the list runs out, DoneState hides the tornado and calls
 * reachedStopCB(-1).
 */
using UnityEngine;
using System.Collections.Generic; 

public class TornadoController : MonoBehaviour 
{
	public TornadoShaderUpdate tornadoUpdate;
	public Transform[] reelStops;
	public Transform leftSide;
	public Transform rightSide;
	public float tVel = 400f;
	public ReachedStop reachedStopCB;												// delegate called when tornado reaches stop

	private Renderer[] tornadoRenderers;
	private bool moving;
	private Vector3 targetVec;
	private int stopIndex;
	private bool started;
	private List<int> stopsList = new List<int>();
	private int positionIndex;
	/// <summary>
	/// Built by BuildPositionList and walked in order by StartState through positionIndex.
	/// </summary>
	private List<SVectorIndex> positionList = new List<SVectorIndex>();
	/// <summary>
	/// Receives the stop's position in the list given to Perform, or -1 once the whole run has
	/// finished.
	/// </summary>
	public delegate void ReachedStop(int stopIndex);
	private SoundMgr soundMgr;
	private float waitTime;

	private struct SVectorIndex
	{
		public SVectorIndex(Vector3 p, int idx = -1) { pos = p; index = idx; }
		public Vector3 pos;			// index = -2	reached left side
		/// <summary>
		/// An index of 0 or more is an entry's position in the list passed to Perform.
		/// </summary>
		public int index;			// index = -1	filler/extra start/end of list
	}

	#region FSM

	// The tornado FSM
	private FSMSystem<TornadoController> fsm = new FSMSystem<TornadoController>();
	private InitState initState;						// Initial state

	private class InitState : FSMState<TornadoController>
	{
		public override void DoBeforeEntering(TornadoController t) 
		{ 
			// Parks the tornado hidden at the right side with tracking off, so every run starts
			// from the right.
			t.ResetVars();
			t.Show(false);
			t.targetVec = t.rightSide.position;
			t.transform.position = t.rightSide.position;
			t.tornadoUpdate.Track(false);
			t.moving = false;
		}
		public override void DoBeforeLeaving(TornadoController t) 
		{
			// The list is built from stopsList here, so Perform must set stopsList before started
			// lets this state be left.
			t.BuildPositionList();
			t.Show(true);
			t.tornadoUpdate.Track(true);
			t.tornadoUpdate.EffectEnable(true);
			t.soundMgr.PlaySound("base_feature_tornado_intro", false, 0.9f, 1f);
			t.soundMgr.PlaySound("base_feature_tornado_loop", true, 0.9f, 1f);
		}
	}

	private void ResetVars()
	{
		stopIndex = 0;
		positionIndex = 0;
	}

	private class StartState : FSMState<TornadoController>
	{
		public override void DoBeforeEntering(TornadoController t) 
		{
			// When the list is empty or used up, no target is set and moving stays false.
			if( t.positionIndex < t.positionList.Count )
			{
				t.targetVec = t.positionList[t.positionIndex].pos;
				t.moving = true;
			}
		}
		public override void DoBeforeLeaving(TornadoController t) 
		{
			if( t.positionIndex < t.positionList.Count )		// handle last case
			{
				if( t.positionList[t.positionIndex].index == -2 )	// reached left side
				{
					t.tornadoUpdate.Track(false);
				}
				else if( t.positionList[t.positionIndex].index >= 0 && t.reachedStopCB != null )
					t.reachedStopCB( t.positionList[t.positionIndex].index );

				// The index is advanced only after the callback, so the callback reports the entry
				// that was just reached.
				t.positionIndex++;
			}
		}
	}

	private class DoneState : FSMState<TornadoController>
	{
		public override void DoBeforeEntering(TornadoController t) 
		{ 
			t.Show(false);
			t.soundMgr.FadeStopSound("base_feature_tornado_loop", 2f); 
			// Clearing started keeps InitState from leaving again until the next Perform.
			t.started = false;
			if( t.reachedStopCB != null )
				t.reachedStopCB(-1);
		}
		public override void DoBeforeLeaving(TornadoController t) 
		{
		}
	}

	private enum ETornadoEvent
	{
		ETE_ignore = -1,
		ETE_fullgrey = -2,
	}

	// Transitions
	private bool ReachedLastStopTrans() { return positionIndex >= positionList.Count; }
	/// <summary>
	/// Update clears moving once the tornado's x reaches targetVec.
	/// </summary>
	private bool ReachedStopTrans() { return !moving; }
	private bool TimerWaitTrans() { waitTime -= Time.deltaTime;  return waitTime <= 0.0f; }
	private bool AlwaysTrans() { return true; }
	private bool StartTransition() { return started; }

	// Init FSM
	private void InitFSM()
	{
		// Create the states
		initState = new InitState();
		StartState startState = new StartState();
		DoneState doneState = new DoneState();

		// Add the states
		fsm.AddState(initState);
		fsm.AddState(startState);
		fsm.AddState(doneState);

		// Add the transitions
		initState.AddTransition(StartTransition, startState);

		startState.AddTransition(ReachedLastStopTrans, doneState);
		startState.AddTransition(ReachedStopTrans, startState);
	}

	#endregion

	#region Private

	// build a position list given stops list
	private void BuildPositionList()
	{
		positionIndex = 0;
		positionList.Clear();

		int posListIndex = 0;						// index into tornado sequence

		// position index to stops
		foreach( int idx in stopsList )
		{
			// Each stop entry keeps its order in stopsList (0, 1, 2, ...), and that order is what
			// reachedStopCB receives, even after the shuffle.
			SVectorIndex pos = new SVectorIndex(reelStops[idx].position, posListIndex);
			positionList.Add( pos );
			posListIndex++;
		}

		// add filler
		int filler = Random.Range(6,12);
		// The integer Random.Range excludes its maximum, giving 6 to 11 fillers at stops 0 to 4.
		// This needs at least five reelStops, and fillers keep index -1, so they raise no
		// callback.
		for( int i = 0; i < filler; i++ )
		{
			int pos = Random.Range(0,5);
			SVectorIndex v = new SVectorIndex(reelStops[pos].position);
			positionList.Add( v );
		}

		// shuffle
		for( int i = 0; i < positionList.Count; i++ )
		{
			// Each slot is swapped with a random slot anywhere in the list, so the requested stops
			// come up in a random order among the fillers.
			int i1 = Random.Range(0, positionList.Count);
			SVectorIndex v = positionList[i];
			positionList[i] = positionList[i1];
			positionList[i1] = v;
		}

		// add left side position
		int leftSideIdx = positionList.Count/4;
		SVectorIndex sideIdx = new SVectorIndex(leftSide.position, -2);		// extra index
		positionList.Insert( leftSideIdx, sideIdx );

		// add end position
		sideIdx = new SVectorIndex(leftSide.position, -1);					// dummy index
		// The run ends at the left side with no callback. Once this entry is passed, positionIndex
		// equals Count and ReachedLastStopTrans holds.
		positionList.Add( sideIdx );
	}
	#endregion

	#region Public

	// called by parent to reset tornado
	public void Reset()
	{
		fsm.SetCurrentState(initState);
	}

	public void FadeOffEffect()
	{
		tornadoUpdate.FadeOffEffect();
	}

	public void EffectEnable(bool en)
	{
		tornadoUpdate.EffectEnable(en);
	}

	#endregion

	#region Unity

	void Start () 
	{
		InitFSM();
		tornadoRenderers = this.GetComponentsInChildren<Renderer>();
		// Show walks tornadoRenderers, which are cached here from the child renderers.
		this.Show(false);
	}

	void Awake() 
	{
		if (soundMgr == null) 
		{
			// If no SoundMgr was assigned, the first one found in the scene is used.
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		} // if
	}
	
	void Update () 
	{
		fsm.Update(this);
		
		if( moving )
		{
			// Only x moves; y and z are kept.
			float dir = targetVec.x - this.transform.position.x;
			float adir = Mathf.Abs(dir);
			dir = (dir > 0) ? 1f : -1f;
			
			// With tVel 400 and deltaTime 0.02, each frame moves 8 units. If only 5 units remain,
			// the tornado snaps to the target x and clears moving.
			if( adir > tVel*Time.deltaTime )
				this.transform.position += new Vector3(dir * tVel * Time.deltaTime, 0f, 0f);
			else
			{
				this.transform.position = new Vector3(targetVec.x, transform.position.y, transform.position.z);
				moving = false;
			}
		}
	}

	#endregion

	#region External
	// external controls
	public void Show(bool show)
	{
		foreach( Renderer rend in tornadoRenderers )
			rend.enabled = show;
	}

	public void Perform(List<int> stopList)
	{
		Reset();
		// The caller's list object itself is stored, so later changes to it before the position
		// list is built will show up in the run.
		stopsList = stopList;
		stopIndex = 0;
		positionIndex = 0;
		// StartTransition reads started on the next FSM update.
		started = true;
	}

	#endregion
}
