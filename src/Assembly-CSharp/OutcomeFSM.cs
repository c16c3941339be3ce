/*
 * Shows the outcome of one pick. The outcome is a reveal object chosen from OutcomeResult plus an
 * optional credit number that CustomFont builds under textOb. SetTextAndAwardPrefabs supplies the
 * font, prefabs and shaders, and it must run before anything is revealed. Setting OutcomeResult or
 * OutcomeValue rebuilds the reveal object straight away and leaves it hidden. A small FSM, stepped
 * in Update, sequences the display: Reset hands it initState, DoOutcome raises the start flag that
 * StartTransition reports, and entering StartState runs DoReveal. One second after that,
 * TimerWaitTrans lets it move on to HideAwardObjectState. The onlyCredits flag swaps greyscale
 * shaders onto whatever is shown.
 */
using UnityEngine;

public class OutcomeFSM : MonoBehaviour
{

	/// <summary>
	/// SetRevealObject maps each value to awardObject by a fixed index that does not follow enum
	/// order: scarecrow 0, tinman 1, lion 2, dorothy 3, shoes 4, brain 5, heart 6, courage 7.
	/// ER_invalid has no branch, so it produces no reveal object.
	/// </summary>
	public enum EResult
	{
		ER_fail = -4,
		ER_char_dorothy = -5,
		ER_char_scarecrow = -6,
		ER_char_tinman = -7,
		ER_char_lion = -8,
		ER_power_shoes = -9,
		ER_power_courage = -10,
		ER_power_brain = -11,
		ER_power_heart = -12,
		ER_unfail = -13,

		ER_none = -15,
		ER_invalid = -14
	}

	/// <summary>
	/// The flag that StartTransition returns to the FSM. DoOutcome sets it and entering InitState
	/// clears it.
	/// </summary>
	private bool start = false;
	/// <summary>
	/// Set by DoOutcome. ShowObjects and DoReveal use it to swap in greyscale shaders, and
	/// SetRevealObject uses it to skip the credit prefab.
	/// </summary>
	private bool onlyCredits = false;
	public GameObject creditAwardPrefab;
	public Transform[] nodesToReset;
	public TextMesh textMesh;
	public CustomFont customFont;
	public GameObject creditObject;
	public GameObject textOb;
	public GameObject[] awardObject;
	public GameObject poopObject;
	public GameObject unpoopObject;
	public GameObject 	outcomeGlowObject;
	private Material highLightMat;
	private Material greyedOutMat;
	private Shader bwShader;
	private Shader normalShader;
	
	/// <summary>
	/// The single instance owned by this component. SetRevealObject destroys it and replaces it on
	/// every call.
	/// </summary>
	private GameObject revealObject = null;
	
	//-------
	private int outcomeValue=0;
	/// <summary>
	/// Both setters rebuild the reveal object at once, so changing either value after a reveal
	/// replaces the shown object with a new hidden one.
	/// </summary>
	public EResult OutcomeResult { get {return outcomeResult; }
		set {outcomeResult = value; SetRevealObject();}
	}
	public int OutcomeValue { get {return outcomeValue; }
		set {outcomeValue = value; SetRevealObject();}
	}
	
	private FSMSystem<OutcomeFSM> fsm = new FSMSystem<OutcomeFSM>();
	
	private EResult outcomeResult = EResult.ER_none;
	//-------
	
	private void DeleteCreditAward()
	{
		//destroy credit num objects
		if(creditObject) 
		{
			// CustomFont takes the number object back. The Unity bool test skips objects that are
			// already destroyed, but the reference is cleared in either case.
			customFont.DeleteNum(creditObject);
		}
		creditObject=null;
	}
	
	/// <summary>
	/// Removes any previous number first, so at most one exists. The new number is parented at
	/// textOb's origin so that it follows textOb's transform and animation.
	/// </summary>
	private void SetCreditAward(int awardVal)
	{
		DeleteCreditAward();
		
		//create
		creditObject = customFont.CreateNum(awardVal, false, 0.45f, CustomFont.EFontAlign.efa_center, null);
		creditObject.transform.parent = textOb.transform;
		creditObject.transform.localPosition=new Vector3(0, 0, 0);
		creditObject.transform.localRotation=Quaternion.identity;//need these for uImage
	}

	/// <summary>
	/// The old reveal object and credit number are removed before a new one is built. Detaching
	/// before DestroyImmediate takes the old object out of this hierarchy at once.
	/// </summary>
	void SetRevealObject()
	{
		if(revealObject)
		{
			revealObject.transform.parent = null;
			GameObject.DestroyImmediate(revealObject);
			revealObject=null;
		}

		DeleteCreditAward();

		// For ER_none with onlyCredits set, no reveal object is built, so only the credit number
		// from DoReveal is shown. Without a creditAwardPrefab, an empty GameObject fills the slot.
		if(outcomeResult==EResult.ER_none)
		{

			//default Credit Type: -15
			if (!onlyCredits)
			{
				if(creditAwardPrefab)
				{
					revealObject = (GameObject)GameObject.Instantiate(creditAwardPrefab);
				}
				else
				{
					revealObject = new GameObject();
				}
				
				revealObject.transform.parent = gameObject.transform;
				revealObject.transform.localPosition = Vector3.zero;
				revealObject.transform.localRotation = Quaternion.identity;//need these for uImage
			}
		}
		else if(outcomeResult==EResult.ER_fail)
		{

			//fail
			revealObject = (GameObject)GameObject.Instantiate(poopObject);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;//need these for uImage
		}

		else if (outcomeResult == EResult.ER_unfail)
		{
			//unfail
			revealObject = (GameObject)GameObject.Instantiate(unpoopObject);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;//need these for uImage
		}

			
		else if(outcomeResult==EResult.ER_char_scarecrow)
		{

			// awardObject needs at least eight entries for these branches; SetTextAndAwardPrefabs
			// supplies the array.
			revealObject = (GameObject)GameObject.Instantiate(awardObject[0]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
			
		}
		
		else if(outcomeResult==EResult.ER_char_tinman)
		{

			revealObject = (GameObject)GameObject.Instantiate(awardObject[1]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
		}
		else if(outcomeResult==EResult.ER_char_lion)
		{

			revealObject = (GameObject)GameObject.Instantiate(awardObject[2]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
		}
		else if(outcomeResult==EResult.ER_char_dorothy)
		{

			revealObject = (GameObject)GameObject.Instantiate(awardObject[3]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
		}
		else if(outcomeResult==EResult.ER_power_shoes)
		{

			revealObject = (GameObject)GameObject.Instantiate(awardObject[4]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
		}
		else if(outcomeResult==EResult.ER_power_brain)
		{

			revealObject = (GameObject)GameObject.Instantiate(awardObject[5]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
		}
		else if(outcomeResult==EResult.ER_power_heart)
		{

			revealObject = (GameObject)GameObject.Instantiate(awardObject[6]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
		}
		else if(outcomeResult==EResult.ER_power_courage)
		{

			revealObject = (GameObject)GameObject.Instantiate(awardObject[7]);
			revealObject.transform.parent = gameObject.transform;
			revealObject.transform.localPosition = Vector3.zero;
			revealObject.transform.localRotation = Quaternion.identity;
		}
		
		// Every new reveal object starts hidden until DoReveal calls ShowObjects(true). With
		// onlyCredits already set, this call also applies the greyscale shader.
		ShowObjects(false);
	}
	
	private InitState initState;
	
	private class InitState : FSMState<OutcomeFSM>
	{
		public override void DoBeforeEntering(OutcomeFSM t)
		{
			t.start=false;
			t.onlyCredits=false;
			t.ShowGlowObject(false);
			t.SetRevealObject();
		}	
		public override void  DoBeforeLeaving (OutcomeFSM t)
		{
			
		}
	}

	private float waitTime = 0.0f;
	/// <summary>
	/// Counts waitTime down by this frame's delta on each call, so it must be polled once per
	/// frame. For example, with waitTime 1.0 at 60 fps it returns true after about 60 calls.
	/// </summary>
	private bool TimerWaitTrans()
	{
		waitTime-=Time.deltaTime;
		return (waitTime<=0.0f);
	}

	private bool AlwaysTrans()
	{
		return true;
	}

	private bool TextObDoneAnimating()
	{
		// Needs an Animation component on textOb.
		return !textOb.GetComponent<Animation>().isPlaying;
	}


	private class StartState : FSMState<OutcomeFSM>
	{
		public override void DoBeforeEntering(OutcomeFSM t)
		{
			if(t.onlyCredits)
			{
			}

			t.DoReveal();

			// Armed after the reveal so TimerWaitTrans holds StartState for one second.
			t.waitTime = 1.0f;
		}	
		public override void  DoBeforeLeaving (OutcomeFSM t)
		{

		}
	}
	
	private class HideAwardObjectState : FSMState<OutcomeFSM>
	{
		public override void DoBeforeEntering(OutcomeFSM t)
		{

		}	
		public override void  DoBeforeLeaving (OutcomeFSM t)
		{

		}
	}

	private class DoneState : FSMState<OutcomeFSM>
	{
		public override void DoBeforeEntering(OutcomeFSM t)
		{
		}	
		public override void  DoBeforeLeaving (OutcomeFSM t)
		{

		}
	}
	
	/// <summary>
	/// The wiring is Init to Start on the start flag, then Start to HideAwardObject once the timer
	/// runs out. No outgoing transitions are added here for HideAwardObject or Done.
	/// </summary>
	void InitFSM()
	{
		initState = new InitState();
		
		StartState startState = new StartState();
		HideAwardObjectState hideAwardObjectState = new HideAwardObjectState();
		DoneState doneState = new DoneState();
		
		fsm.AddState(initState);
		fsm.AddState(startState);
		fsm.AddState(hideAwardObjectState);
		fsm.AddState(doneState);
		
		initState.AddTransition( StartTransition, startState );
		startState.AddTransition( TimerWaitTrans, hideAwardObjectState );
	}
	
	/// <summary>
	/// initState is only created by InitFSM in Start, so Reset has to come after Start.
	/// </summary>
	public void Reset()
	{
		fsm.SetCurrentState(initState);
		
		foreach(Transform t in nodesToReset)
		{

		}
	}

	private bool StartTransition()
	{
		return start;
	}
	
	/// <summary>
	/// Also builds textOb as a child at z -1, in front of the reveal objects. It is built from the
	/// same credit prefab, or is an empty object when the prefab is null. poop must have a
	/// Renderer, because normalShader is read from its shared material.
	/// </summary>
	public void SetTextAndAwardPrefabs(CustomFont font, GameObject prefab, GameObject[] charAwards, GameObject poop, GameObject unpoop,
	                                   Material highLightMat, Material greyedOutMat, GameObject outcomeGlowObject, Shader bwShader)
	{
		
		customFont = font;
		creditAwardPrefab = prefab;
		
		//create below this gameobject
		//only credits
		if(creditAwardPrefab!=null)
		{
			textOb = (GameObject)GameObject.Instantiate(creditAwardPrefab);
		}
		else
		{
			textOb = new GameObject();
		}
		
		textOb.transform.parent=transform;
		textOb.transform.localPosition=new Vector3(0.0f, 0.0f, -1.0f);
		textOb.transform.localRotation=Quaternion.identity;

		awardObject = charAwards;
		poopObject = poop;
		unpoopObject = unpoop;

		this.highLightMat = highLightMat;
		this.greyedOutMat = greyedOutMat;
		this.bwShader = bwShader;

		normalShader = poop.GetComponent<Renderer>().sharedMaterial.shader;
		
		ShowGlowObject(false);
	}
	
	/// <summary>
	/// Does nothing unless the reveal object has a Renderer. Under onlyCredits, sprite objects are
	/// greyed through GreyOut, and other objects get bwShader on their own material instance.
	/// </summary>
	public void ShowObjects(bool show)
	{
		if(revealObject && revealObject.GetComponent<Renderer>())
		{
			revealObject.GetComponent<Renderer>().enabled = show;
			
			if(onlyCredits)
			{
				SpriteGameObject sgo = revealObject.GetComponent<SpriteGameObject>();
				if(sgo)
				{
					GreyOut();
				}
				else
				{
					revealObject.GetComponent<Renderer>().material.shader = bwShader;
				}
			}
		}
	}
	
	/// <summary>
	/// Assumes revealObject exists; ShowObjects only calls this after checking it.
	/// </summary>
	public void GreyOut()
	{
		SpriteGameObject sgo = revealObject.GetComponent<SpriteGameObject>();
		if(sgo)
		{
			sgo.ChangeShader(bwShader);
		}
	}



	private void ShowGlowObject(bool show)
	{
	}
	
	/// <summary>
	/// After building the FSM, replaces nodesToReset with the transforms of every MeshRenderer on
	/// this object and its children.
	/// </summary>
	void Start()
    {

        InitFSM();
		
		MeshRenderer[] nodes = GetComponentsInChildren<MeshRenderer>();
		nodesToReset = new Transform[nodes.Length];
		for(int i=0; i<nodes.Length; i++)
		{
			nodesToReset[i] = nodes[i].transform;
		}
    }


	/// <summary>
	/// A credit number is built only when outcomeValue is above 0. For example, 150 shows "150"
	/// scaling in at speed 2, or at speed 4 and greyed under onlyCredits. A value of 0 or below
	/// only shows the reveal object. textOb's Animation needs a "CreditScaleIn" state.
	/// </summary>
	private void DoReveal()
	{
		if(outcomeValue>0)
		{
			if(outcomeResult==EResult.ER_none)
			{
				textOb.transform.localPosition=new Vector3(0.0f, 0.0f, -1.0f);
			}
			else
			{
				textOb.transform.localPosition=new Vector3(0.0f, 0.0f, -1.0f);
			}
			
			textOb.GetComponent<Animation>()["CreditScaleIn"].speed=2.0f;
			
			SetCreditAward(outcomeValue);
			
			if(onlyCredits)
			{
				Renderer[] rends = creditObject.GetComponentsInChildren<Renderer>();
				foreach(Renderer r in rends)
				{
					// Each renderer in the number gets greyedOutMat's shader on its own material
					// instance.
					r.GetComponent<Renderer>().material.shader = greyedOutMat.shader;
				}
				
				ShowGlowObject(false);
				
				textOb.GetComponent<Animation>()["CreditScaleIn"].speed=4.0f;
			}
			
			textOb.GetComponent<Animation>().Play();

			ShowObjects(true);
		}
		else
		{
			ShowObjects(true);
		}
	}

	/// <summary>
	/// Only arms the flags; the reveal starts once the FSM polls StartTransition from Update.
	/// </summary>
	public void DoOutcome(bool onlyCredits)
	{
		this.onlyCredits = onlyCredits;
		start = true;
	}

	void Update() 
	{
		// Each frame, the FSM runs its transition checks with this component as the context.
		fsm.Update(this);
	}
}
