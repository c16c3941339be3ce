/*
 * Runs a pick-one-chip bonus as a state machine that fsm.Update polls every frame. The flow is
 * Ready, then Start once StartIt is called, then Pick when the scale-up animation ends, then
 * ShowPick when a chip is pressed. After that come RevealPicks after 2 seconds, Complete after 2
 * more, and Ready again after 1 second. Each round shuffles the chips onto the helper positions,
 * places one value under each helper, records the pressed slot in pickIndex, redraws that value
 * highlighted, and then uncovers the rest. Callers poll Complete and GetPickIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThreePickFSM : MonoBehaviour {

	private FSMSystem<ThreePickFSM> fsm;

    public bool doIt;
	public bool start = false;
	public bool complete = false;
	private List<int> pickValues;
	private int pickIndex;
	private SpriteGameObject thisSGO;
	public GameObject[] chipHelpers;
	public SpriteGameObject pickedText;
	public SpriteGameObject notPickedText;
	public ButtonScript[] chips;
	public CustomFont customFont;
	public AnimationClip scaleUpAnimation;
	public AudioClip wooshSound;
	public AudioClip pickSound;
	private AudioSource audioSource;
	private float sleepWait = 0;
	private List<GameObject> numberGameObjectList;
	private bool picksAllowed = false;

	#region StateMachine
	#region Transitions

	private bool AlwaysTransition()
	{
		return true;
	}

	/// <summary>
	/// pickIndex stays -1 from StartIt and InitPicks until ButtonPressed records a chip.
	/// </summary>
	private bool PickTransition()
	{
		return !(pickIndex == -1);
	}
		
	private bool StartTransition()
	{
		return start;
	}	

	private bool AnimationDone()
	{
		return !GetComponent<Animation>().isPlaying;
	}

	/// <summary>
	/// sleepWait is shared by three states and counts down only on frames where this transition is
	/// polled. It is set to 2 when leaving PickState and ShowPickState, and to 1 on entering
	/// CompleteState.
	/// </summary>
	private bool TimerWaitTransition()
	{
		sleepWait -= Time.deltaTime;
		return (sleepWait < 0);
	}
	#endregion
	#region StateMachineCore

	private void InitStateMachine()
	{
		fsm = new FSMSystem<ThreePickFSM>();

		ReadyState readyState = new ReadyState();
		StartState startState = new StartState();
		CompleteState completeState = new CompleteState();
		PickState pickState = new PickState();
		ShowPickState showPickState = new ShowPickState();
		RevealPicksState revealPicksState = new RevealPicksState();

		fsm.AddState(readyState);
		fsm.AddState(startState);
		fsm.AddState(completeState);
		fsm.AddState(pickState);
		fsm.AddState(showPickState);
		fsm.AddState(revealPicksState);

		readyState.AddTransition(StartTransition, startState);
		startState.AddTransition(AnimationDone, pickState);
		pickState.AddTransition(PickTransition, showPickState);
		showPickState.AddTransition(TimerWaitTransition, revealPicksState);
		revealPicksState.AddTransition(TimerWaitTransition, completeState);
		completeState.AddTransition(TimerWaitTransition, readyState);
		
	}
	#endregion
	#endregion

	/// <summary>
	/// Chips given this object as listener in InitButtons report here. The pressed chip is matched
	/// by reference to find its slot, which lets PickTransition fire, and the buttons are switched
	/// off so only one pick counts.
	/// </summary>
	private void ButtonPressed(ButtonScript bs)
	{
		Debug.LogWarning("ButtonPressed : " + bs + " pickIndex = " + pickIndex + " picksAllowed = " + picksAllowed);
        if (picksAllowed)
		{
			for (int i = 0; i < chips.Length; i++)
			{
				if (bs == chips[i])
				{
					pickIndex = i;
					audioSource.clip = pickSound;
					audioSource.Play();
					EnableButtons(false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Values are laid out one per chip helper, so the count must not exceed chipHelpers.Length.
	/// Setting start lets ReadyState move on at the next fsm.Update.
	/// </summary>
	public void StartIt(List<int> pickValues)
	{
		this.pickValues = pickValues;
		start = true;
		pickIndex = -1;
	}

	public bool Complete()
	{
		return complete;
	}

	public int GetPickIndex()
	{
		return pickIndex;
	}

	void Awake()
	{
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.playOnAwake = false;
		thisSGO = gameObject.GetComponent<SpriteGameObject>();
		fsm = new FSMSystem<ThreePickFSM>();
		numberGameObjectList = new List<GameObject>();
		GetComponent<Animation>().Stop();
		GetComponent<Animation>().playAutomatically = false;
		GetComponent<Animation>().AddClip(scaleUpAnimation, "ScaleUp");
		// Needs numberGameObjectList created above, because HideEverything ends with RemovePicks.
		HideEverything(true);
	}

	void Start()
	{
		InitButtons();
		InitStateMachine();
	}

	private void HideEverything(bool hide)
	{
		notPickedText.Visible = !hide;
		pickedText.Visible = !hide;
		thisSGO.Visible = !hide;
		foreach (ButtonScript bs in chips)
		{
			SpriteGameObject sgo = bs.gameObject.GetComponent<SpriteGameObject>();
			sgo.Visible = !hide;
			sgo.gameObject.active = !hide;
		}
		RemovePicks();
	}

	private void InitButtons()
	{
		foreach (ButtonScript bs in chips)
		{
			bs.AddListener(gameObject);
		}
	}

	private void EnableButtons(bool en)
	{
		picksAllowed = en;
		foreach (ButtonScript bs in chips)
		{
			bs.Enable(en, false);
			bs.GetComponent<Collider>().enabled = false;
			bs.GetComponent<Collider>().enabled = true;
		}
	}


	private void ScaleUpAnimation()
	{
		GetComponent<Animation>().Play("ScaleUp");
		audioSource.clip = wooshSound;
		audioSource.Play();
	}

    private void ShowPickedText(bool picked)
    {
    	notPickedText.Visible = !picked;
    	pickedText.Visible = picked;
    }

    private void InitPicks()
    {
    	thisSGO.Visible = true;
    	int[] orderIndex = new int[chips.Length];
    	for (int i = 0; i < chips.Length; i++)
    	{
    		orderIndex[i] = i;
    	}	

    	// Swaps each slot with a random one, so the chips land on the helpers in a new order each
    	// round.
    	for (int i = 0; i < chips.Length; i++)
    	{
    		int randPos = UnityEngine.Random.Range(0, chips.Length);
    		int tmp = orderIndex[i];
    		orderIndex[i] = orderIndex[randPos];
    		orderIndex[randPos] = tmp;
    	}
    	List<ButtonScript> tmpChips = new List<ButtonScript>();

    	for (int i = 0; i < chips.Length; i++)
    	{
    		tmpChips.Add(chips[orderIndex[i]]);
    	}

    	chips = tmpChips.ToArray();

    	// Chip i is parented to helper i at local z -0.1, while its number sits at that helper's
    	// origin. A slot index from ButtonPressed therefore also indexes pickValues and the number
    	// under that chip.
    	for (int i = 0; i < chips.Length; i++)
    	{
	    	Transform tr = chips[i].transform;
	    	SpriteGameObject bsg = tr.GetComponent<SpriteGameObject>();
	    	bsg.gameObject.active = true;
	    	bsg.Visible = true;
	    	tr.parent = chipHelpers[i].transform;
			tr.localPosition = new Vector3(0, 0, -0.1f);   	
		}


		for (int i = 0; i < pickValues.Count; i++)
		{
			numberGameObjectList.Add(AddNumber(i, pickValues[i], false));
		}
		pickIndex = -1;
    }

    private GameObject AddNumber(int idx, int val, bool highlighted)
    {
    	GameObject numberGO = customFont.CreateNum(val, highlighted, 1.0f, CustomFont.EFontAlign.efa_center);
    	
    	Transform numberTransform = numberGO.transform;
    	numberTransform.parent = chipHelpers[idx].transform;
		numberTransform.localPosition = Vector3.zero;
		numberTransform.localScale = Vector3.one;
		return numberGO;
    }

    private void ReplaceNumber(int idx, int val, bool highlighted)
    {
    	customFont.DeleteNum(numberGameObjectList[idx]);
    	numberGameObjectList.RemoveAt(idx);
		numberGameObjectList.Add(AddNumber(idx, val, highlighted));
    }

    private void RemovePicks()
    {
    	foreach (GameObject go in numberGameObjectList)
    	{
    		customFont.DeleteNum(go);
    	}
    	numberGameObjectList.Clear();
    }

    /// <summary>
    /// Redraws the picked value highlighted and hides its chip so the number shows; RevealPicks
    /// later hides the remaining chips.
    /// </summary>
    private void ShowPick()
    {
    	ReplaceNumber(pickIndex, pickValues[pickIndex], true);
    	chips[pickIndex].GetComponent<SpriteGameObject>().Visible = false;
    }

    private void RevealPicks()
    {
    	for (int i = 0; i < chips.Length; i++)
    	{
    		chips[i].GetComponent<SpriteGameObject>().Visible = false;
    	}
    }

	void Update () {
		fsm.Update(this);

        // Setting this in the Inspector starts a round with the values 8, 10 and 15, and then it
        // clears itself.
        if (doIt)
        {
            List<int> values = new List<int>();
            values.Add(8);
            values.Add(10);
            values.Add(15);
            StartIt(values);
            doIt = false;
        }
	}

    #region States
    /// <summary>
    /// Clears start so a new round needs another StartIt, and keeps picks disabled.
    /// </summary>
    private class ReadyState : FSMState<ThreePickFSM>
	{
		public override void DoBeforeEntering(ThreePickFSM tp)
		{
			tp.start = false;
			tp.EnableButtons(false);
		}
	}	

	private class StartState : FSMState<ThreePickFSM>
	{
		public override void DoBeforeEntering(ThreePickFSM tp)
		{
			tp.complete = false;
			tp.InitPicks();
			tp.ShowPickedText(false);
			tp.ScaleUpAnimation();
		}
	}

	private class PickState : FSMState<ThreePickFSM>
	{
		public override void DoBeforeEntering(ThreePickFSM tp)
		{
			tp.EnableButtons(true);
		}

		public override void DoBeforeLeaving(ThreePickFSM tp)
		{
			tp.sleepWait = 2.0f;
		}

	}

	private class ShowPickState : FSMState<ThreePickFSM>
	{
		public override void DoBeforeEntering(ThreePickFSM tp)
		{
			tp.ShowPick();
			tp.ShowPickedText(true);
		}

		public override void DoBeforeLeaving(ThreePickFSM tp)
		{
			tp.sleepWait = 2.0f;
		}
	}


	private class RevealPicksState : FSMState<ThreePickFSM>
	{
		public override void DoBeforeEntering(ThreePickFSM tp)
		{
			tp.RevealPicks();
		}
	}

	/// <summary>
	/// Raises the flag read by Complete(), which stays true until the next StartState. Leaving
	/// hides the chips, texts and numbers and clears the number list.
	/// </summary>
	private class CompleteState : FSMState<ThreePickFSM>
	{
		public override void DoBeforeEntering(ThreePickFSM tp)
		{
			tp.complete = true;
			tp.start = false;
			tp.sleepWait = 1;
		}
		public override void DoBeforeLeaving(ThreePickFSM tp)
		{
			tp.HideEverything(true);
		}
	}

	private class EmptyState : FSMState<ThreePickFSM>
	{
	}
	#endregion
}
