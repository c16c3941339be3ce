/*
 * A clickable box, identified by indices i, j and k, whose behaviour is a per-object state machine
 * stepped from Update each frame. It goes from Init to Start, then either through Picked,
 * ShowAward and ShowAwardWait to Done after a click while Touchable, or to Reveal when DoReveal is
 * called; transition predicates read flags set by clicks, by the owner and by a timer. Awake saves
 * the local transforms of the box's renderers and its "attach" child so InitState can restore them
 * when Reset re-enters it.
 */
using UnityEngine;using System.Collections;using System.Collections.Generic;



[RequireComponent(typeof(BoxCollider))]
public class PyrBoxTouched : MonoBehaviour 
{

	public int i,j,k;

	public delegate void BoxTouchedCb(int i, int j, int k);
	/// <summary>
	/// Both callbacks receive the box's indices: callbackPicked on entering PickedState,
	/// callbackDone on leaving ShowAwardState; each must be assigned before those states are
	/// reached.
	/// </summary>
	public BoxTouchedCb callbackPicked;
	public BoxTouchedCb callbackDone;

	private float waitTime;
	private bool picked;
	private bool done;

	public bool showAward;
	bool reveal;

	private bool touchable;

	private OutcomeFSM outcomeObject;
	private GameObject glowObject;
	
	/// <summary>
	/// Setting an outcome parents it under the attach transform at zero offset, so it moves with
	/// that child's push-out animation.
	/// </summary>
	public OutcomeFSM Outcome
	{
		get { return outcomeObject;  }
		set
		{
			outcomeObject = value;
			outcomeObject.transform.parent = attachXfm;
			outcomeObject.transform.localPosition = Vector3.zero;
			outcomeObject.transform.localRotation = Quaternion.identity;
		}
	}

	public void AttachGlowObject( GameObject go )
	{
		glowObject = go;
		glowObject.transform.parent = transform;
		glowObject.transform.localPosition = Vector3.zero;
		glowObject.transform.localRotation = Quaternion.identity;

		glowObject.GetComponent<Renderer>().enabled = true;
		
	}

	bool AnimDoneTrans()
	{
		return !GetComponent<Animation>().isPlaying;
	}
	
	bool RevealAnimDoneTrans()
	{
		if( Outcome.GetComponent<Animation>() == null )
		{
			return true;
		}
		return !Outcome.GetComponent<Animation>().isPlaying;
	}
	
	/// <summary>
	/// Counts waitTime down by the frame time on each call: 1.0 at 60 frames per second takes about
	/// 60 calls.
	/// </summary>
	bool TimerWaitTrans()
	{
		waitTime -= Time.deltaTime;
		if( waitTime <= 0 )
		{
			return true;
		}
		
		return false;
		
	}
	
	bool AlwaysTrans()
	{
		return true;
	}
	
	bool Picked()
	{
		return picked;
	}
	

	bool ShowAwardTrans()
	{
		return showAward;
	}
	
	bool RevealTrans()
	{
		return reveal;
	}
	

	private Transform attachXfm;
	public struct STransformSave
	{
		public Vector3 localPos;
		public Quaternion localRot;
	}

	Dictionary< Transform, STransformSave> resetItemsDict = new Dictionary<Transform, STransformSave>();
	Dictionary< Transform, STransformSave> resetAttachItemsDict = new Dictionary<Transform, STransformSave>();

	public bool Touchable
	{
		get { return touchable; }
		set{touchable=value;}
	}
	public void DoReveal()
	{
		reveal = true;
	}
	/// <summary>
	/// Records local position and rotation of every transform carrying a Renderer under this
	/// object, plus attachXfm; it reads attachXfm, so FindAttachXfm must run first, as Awake does.
	/// </summary>
	void InitResetDict()
	{

		Renderer[] rends = gameObject.GetComponentsInChildren<Renderer>();
		
		foreach( Renderer r in rends )
		{
			
			STransformSave sts;
			sts.localPos = r.transform.localPosition;
			sts.localRot= r.transform.localRotation;
			
			resetItemsDict.Add( r.transform, sts );
			
		}
		
		STransformSave stsAttach = new STransformSave();
		stsAttach.localPos = attachXfm.localPosition;
		stsAttach.localRot = attachXfm.localRotation;
		resetAttachItemsDict.Add( attachXfm, stsAttach );
	}
	
	
	void ShowDoorItems( bool show )
	{

		
		foreach( KeyValuePair<Transform,STransformSave> k in resetItemsDict )
		{
			// Entries whose transform has been destroyed are skipped.
			if( k.Key != null)
			k.Key.GetComponent<Renderer>().enabled = show;
		}
		
	}

	void ResetItems()
	{

		
		
		foreach( KeyValuePair<Transform,STransformSave> k in resetItemsDict )
		{
			if( k.Key != null)
			{
				k.Key.localPosition = k.Value.localPos;
				k.Key.localRotation = k.Value.localRot;
			}
		}

		foreach( KeyValuePair<Transform,STransformSave> k in resetAttachItemsDict )
		{
			if( k.Key != null)
			{
				k.Key.localPosition = k.Value.localPos;
				k.Key.localRotation = k.Value.localRot;	
			}
		}
		
		ShowDoorItems( true );
		
	}
	
	/// <summary>
	/// Stops at the first child named "attach"; if none matches, attachXfm is left as the last
	/// child, or null when there are no children.
	/// </summary>
	void FindAttachXfm()
	{
		for( int i=0; i<transform.GetChildCount(); i++ )
		{
			attachXfm = transform.GetChild(i);
			
			if( attachXfm.name == "attach" )
			{
				break;
			}
		}
	}
	
	void Awake()
	{
		FindAttachXfm();
		InitResetDict();
	}
	
	// Use this for initialization
	void Start () 
	{
		InitFSM();
		
	}
	
	/// <summary>
	/// InitState is kept in a field because Reset re-enters it; the other states are reached only
	/// through transitions.
	/// </summary>
	void InitFSM()
	{
		initState = new InitState();
		StartState startState= new StartState();

		PickedState pickedState = new PickedState();
		ShowAwardState showAwardState = new ShowAwardState();
		ShowAwardWaitState showAwardWaitState = new ShowAwardWaitState();
		RevealState revealState = new RevealState();
		DoneState doneState = new DoneState();
		
		fsm.AddState( initState );
		fsm.AddState( startState );

		fsm.AddState( pickedState );
		fsm.AddState( showAwardState );
		fsm.AddState( showAwardWaitState );
		fsm.AddState( doneState );
		
		fsm.AddState( revealState );

		
		initState.AddTransition( AlwaysTrans, startState );

		startState.AddTransition( Picked, pickedState );
		startState.AddTransition( RevealTrans, revealState );
		
		pickedState.AddTransition( ShowAwardTrans, showAwardState );
		showAwardState.AddTransition( AnimDoneTrans, showAwardWaitState );
		showAwardWaitState.AddTransition( TimerWaitTrans, doneState );
		
		BoxCollider boxColl = GetComponent<Collider>() as BoxCollider;
		
		boxColl.center = new Vector3( 0,0, 1.5f);
		boxColl.size = new Vector3( 2,2.3f, 0.2f );
	}
	
	
	
	private FSMSystem<PyrBoxTouched> fsm = new FSMSystem<PyrBoxTouched>();
	
	/// <summary>
	/// Returns the machine to InitState; InitState's DoBeforeEntering is where transforms are
	/// restored and the flags cleared.
	/// </summary>
	public void Reset()
	{
		fsm.SetCurrentState( initState );
		if( Outcome != null )
		{
			Outcome.Reset();
		}
}
	
	public bool Done { get { return done;}}
	InitState initState;
	
	class InitState : FSMState<PyrBoxTouched>
	{
		public override void DoBeforeEntering(PyrBoxTouched t)
		{
			t.ResetItems();
			
			t.picked = false;
			t.done = false;
			t.showAward = false;
			t.reveal = false;
			
			// A box starts untouchable; the owner must set Touchable before a click can set
			// picked.
			t.Touchable = false;
		}
		
		public override void DoBeforeLeaving(PyrBoxTouched t)
		{
		}
	}

	class StartState : FSMState<PyrBoxTouched>
	{
		
		public override void DoBeforeEntering(PyrBoxTouched t)
		{
		}
		
		public override void DoBeforeLeaving(PyrBoxTouched t)
		{
		}
	}
	
	class PickedState : FSMState<PyrBoxTouched>
	{
		
		public override void DoBeforeEntering(PyrBoxTouched t)
		{
			t.callbackPicked( t.i, t.j, t.k );
		}
		
		public override void DoBeforeLeaving(PyrBoxTouched t)
		{
		}
	}
	
	class DoneState : FSMState<PyrBoxTouched>
	{
		
		public override void DoBeforeEntering(PyrBoxTouched t)
		{

			
		}
		
	}
	
	
	class ShowAwardState : FSMState<PyrBoxTouched>
	{
		
		public override void DoBeforeEntering(PyrBoxTouched t)
		{
			// door_open plays at double speed and clamps on its last frame; AnimDoneTrans then
			// waits until the box's Animation stops playing.
			t.GetComponent<Animation>()[ "door_open"].speed = 2;
			t.GetComponent<Animation>()["door_open"].clip.wrapMode = WrapMode.ClampForever;
			
			t.GetComponent<Animation>().Play("door_open");
			
			t.Outcome.ShowObjects(true );
			
			if( t.glowObject )
			{
				t.glowObject.GetComponent<Renderer>().enabled = false;
			}
		}
		
		public override void DoBeforeLeaving(PyrBoxTouched t)
		{

			// Leaving ShowAward reports completion, pushes the award out of the attach transform
			// at double speed and hides the door renderers.
			t.callbackDone( t.i, t.j, t.k );
			
			t.attachXfm.GetComponent<Animation>()[ "AwardPushOut"].speed = 2;
			t.attachXfm.GetComponent<Animation>().Play();

			t.ShowDoorItems( false );
			t.Outcome.DoOutcome( false );
		}
		
	}
	
	class ShowAwardWaitState : FSMState<PyrBoxTouched>
	{
		
		public override void DoBeforeEntering(PyrBoxTouched t)
		{
			// A negative outcome value holds the box here for one second before done is set; any
			// other value for 0.01 seconds, about one frame.
			if( t.Outcome.OutcomeValue < 0 )
			{
				t.waitTime = 1.0f;
			}
			else
			{
					t.waitTime = 0.01f;
			}
		}
		
		public override void DoBeforeLeaving(PyrBoxTouched t)
		{
			t.done = true;
		}
		
	}
	
	class RevealState : FSMState<PyrBoxTouched>
	{
		
		public override void DoBeforeEntering(PyrBoxTouched t)
		{

			
			if( t.glowObject )
			{
				t.glowObject.GetComponent<Renderer>().enabled = false;
			}
			// Reveal skips the door animation, pushes the award out at four times speed and sets
			// done at once; no transition leads out of this state.
			t.attachXfm.GetComponent<Animation>()[ "AwardPushOut"].speed = 4;
			t.attachXfm.GetComponent<Animation>().Play();
			
			t.Outcome.DoOutcome( true );
			t.done = true;
		}
		
		public override void DoBeforeLeaving(PyrBoxTouched t)
		{
		}
	}
	
	
	// Update is called once per frame
	void Update () 
	{
		
		fsm.Update(this);
	}
	
	/// <summary>
	/// Called by Unity for a click on this object's collider; it only raises picked, which the
	/// Start state's transition acts on.
	/// </summary>
	void OnMouseDown()
	{
		if( Touchable)
		{
			picked = true;
		}
	}
}
