/*
 * Runs a four-row pick bonus followed by a final pick. In each row the player, or automatic play,
 * picks gems that sit on pickTransforms, and each gem's slot index selects a shuffled OutcomeFSM.
 * A generic FSMSystem, stepped from Update, chains nested state classes through predicate methods
 * that read shared fields such as pickResult, waitTime, curRow, saves and bucketDoneMoving.
 * Picking the row's character advances the road animation to the next row, a witch pick ends the
 * bonus unless a bucket save is held, and after the fourth row four power picks set the
 * multiplier. SimGame replays the same row math without visuals to gather statistics. Start must
 * build the pools and the machine, and SetMath must supply the tables, before InitBonus and
 * StartBonus run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PickBonusFSM : MonoBehaviour, IBonus, ICamera, IPick
{ 
	
	/// <summary>
	/// When true, GemTouchedTransition marks a random remaining gem as picked instead of waiting
	/// for a touch.
	/// </summary>
	public bool automaticPlay;
	public Transform[] pickTransforms;
	public Transform[] finalPickTransforms;
	public GameObject pickObject;
	public ParticleSystem pickParticleBurst;
	public string[] revealObjectsNames;
	public GameObject backgroundBaseObject;
	public AnimationClip[] pathAnims;
	public Camera camera3DScene;
	public GameObject creditAwardPrefab;
	public GameObject[] outcomeCharAwardPrefabs;
	public GameObject outcomePoopPrefab;
	public GameObject outcomeUnPoopPrefab;
	public SpriteGameObject poopTransition;
	public SpriteGameObject charactersFrame;
	public SpriteGameObject gemFrame;
	public SpriteGameObject[] characterSymbols;
	public SpriteGameObject wizardFrame;
	public SpriteGameObject bucketObject;
	public ParticleSystem witchSteam;
	public Bangup winMeter;

	/// <summary>
	/// Size of the gem pool, and also the multiplier awarded by the shoes power pick (10).
	/// </summary>
	const int cMaxGems = 10;
	/// <summary>
	/// Size of the bucket pool; GetBucket pops the stack, which throws if more than four buckets
	/// are out at once.
	/// </summary>
	const int cMaxBuckets = 4;

	enum EShowScreen
	{
		ESS_none,
		ESS_road,
		ESS_wizard
	};
	
	/// <summary>
	/// Result of the most recent pick, read by the Found*Transition predicates and set back to
	/// ER_invalid whenever a row is initialised.
	/// </summary>
	OutcomeFSM.EResult pickResult = OutcomeFSM.EResult.ER_invalid;
	public string [] sideBaseNames;
	public GameObject pyramidBase;
	public int numRows = 7;
	public int maxColums = 8;
	public Camera cam;
	public CameraAnimController camAnimController;
	public GameObject pickGlowObject;
	public GameObject outcomeGlowObject;
	public GameObject topTempleGO;
	public AchievementController achievementController;
	public AudioClip musicClip;
	public AudioClip creditClip;
	public AudioClip poopClip;
	public AudioClip princessClip;
	public AudioClip templeOpenClip;
	public AudioClip arrowClip;
	public SoundMgr soundMgr;

	private List<GameObject> glowObjectList = new List<GameObject>();
	/// <summary>
	/// Hidden, unused gems; StartGems draws from it and PutGem returns to it.
	/// </summary>
	private Stack<PickObjectTouch> gemStack = new Stack<PickObjectTouch>();

	private List<SpriteGameObject> bucketList = new List<SpriteGameObject>();
	private List<SpriteGameObject> activeBucketList = new List<SpriteGameObject>();
	private Stack<SpriteGameObject> bucketStack = new Stack<SpriteGameObject>();

	/// <summary>
	/// Gems on screen; index i matches pickTransforms[i] and outcome list entry i, and picked gems
	/// are replaced by null so the indices stay aligned.
	/// </summary>
	private List<PickObjectTouch> activePickList = new List<PickObjectTouch>();
	private List<OutcomeFSM> outcomeList = new List<OutcomeFSM>();
	private List<OutcomeFSM> finaloutcomeList = new List<OutcomeFSM>();

	/// <summary>
	/// Slot of the last picked gem, used by the bucket states to place the bucket and find the
	/// witch outcome.
	/// </summary>
	private int pickIndex = -1;
	/// <summary>
	/// Multiplier from the final power pick, reported by GetMultiplierWon.
	/// </summary>
	private int mult = 1;

	private FSMSystem<PickBonusFSM> fsm = new FSMSystem<PickBonusFSM>();

	/// <summary>
	/// Box record used by SimRowPick and RowCompleteTrans through boxArray.
	/// </summary>
	public struct SPyramidBox
	{
		public Transform leftDoor;
		public Transform rightDoor;

		/// <summary>
		/// Non-negative values add credits in SimRowPick; a negative value is cast to an EResult
		/// and ends the row there.
		/// </summary>
		public int simOutcome;
		public PyrBoxTouched box;
		public SPyramidBox(Transform left, Transform right, PyrBoxTouched box)
		{
			leftDoor = left; 
			rightDoor = right;
			this.box = box;
			simOutcome = 0;
		}
	}
		
	public SPyramidBox[][][] boxArray;

	Vector3 [,] sideRowCameraPosArray;
	Vector3 [,] rowCenterPosArray;

	int [] rowCreditValues;

	long creditsWon;
	int betPerLine;
	/// <summary>
	/// Index into rowValues, stored as the scatter count minus 3, so three scatters give index 0.
	/// </summary>
	int numScatters; 



	/// <summary>
	/// Toggles the Camera on this GameObject, separate from camera3DScene.
	/// </summary>
	void ShowCameras(bool vis) { GetComponent<Camera>().enabled = vis; }

	/// <summary>
	/// Returns null when the pool is empty, so the number of gems out at once must stay within
	/// cMaxGems.
	/// </summary>
	private PickObjectTouch GetGem()
	{
		if (gemStack.Count > 0)
		{
			return gemStack.Pop();
		}

		return null;
	}

	/// <summary>
	/// Returns every gem still on screen; null slots were already returned by RevealPickState and
	/// are skipped so no gem is pushed twice.
	/// </summary>
	void ClearGems()
	{
		for (int i = 0; i < activePickList.Count; i++)
		{
			if (activePickList[i] != null)
			{
				PutGem(activePickList[i]);
			}
		}
		activePickList.Clear();
	}

	/// <summary>
	/// Detaches the gem from its slot transform and hides it before pooling it.
	/// </summary>
	void PutGem(PickObjectTouch pot)
	{
		pot.transform.parent = null;
		pot.rend.enabled = false;
		gemStack.Push(pot);
	}

	/// <summary>
	/// Creates cMaxGems hidden gems once, from Start.
	/// </summary>
	void InitGemStore()
	{
		for (int i = 0; i < cMaxGems; i++)
		{
			GameObject op = (GameObject)Instantiate(pickObject);
			PickObjectTouch pot = op.GetComponent<PickObjectTouch>();
			pot.rend.enabled = false;
			gemStack.Push(pot);
		}
	}


	/// <summary>
	/// Places one pooled gem per transform and appends it, so list index i lines up with tArr[i];
	/// the local transform is reset so the gem sits exactly on its slot.
	/// </summary>
	void StartGems(Transform [] tArr)
	{
		for (int i = 0; i < tArr.Length; i++)
		{
			PickObjectTouch pot = GetGem();
			activePickList.Add(pot);
			pot.rend.enabled = true;
			pot.transform.parent = tArr[i];
			pot.transform.localPosition = Vector3.zero;
			pot.transform.localRotation = Quaternion.identity;
			pot.transform.localScale = Vector3.one;
			pot.GetComponent<Animation>().Play();
		}
	}
		


	/// <summary>
	/// Creates the four bucket sprites once, hidden, from Start.
	/// </summary>
	void AllocBucketSaves()
	{
		for (int i = 0; i < cMaxBuckets; i++)
		{
			SpriteGameObject sgo = (SpriteGameObject)Instantiate(bucketObject);
			sgo.Visible = false;
			bucketStack.Push(sgo);
		}
	}

	/// <summary>
	/// Moves a bucket from the pool to the end of activeBucketList, so entry 0 is the earliest
	/// bucket still held.
	/// </summary>
	SpriteGameObject GetBucket()
	{
		SpriteGameObject sgo = bucketStack.Pop();
		activeBucketList.Add(sgo);
		return sgo;
	}

	/// <summary>
	/// Returns one bucket after it has been used on a witch.
	/// </summary>
	void PutBucket(SpriteGameObject sgo)
	{
		activeBucketList.Remove(sgo);
		sgo.Visible = false;
		bucketStack.Push(sgo);
	}

	/// <summary>
	/// Returns every held bucket at bonus init; the list is cleared after the loop because removing
	/// during foreach would throw.
	/// </summary>
	void ResetBuckets()
	{
		foreach (SpriteGameObject sgo in activeBucketList)
		{
			bucketStack.Push(sgo);
			sgo.Visible = false;
		}
		activeBucketList.Clear();
	}



	/// <summary>
	/// Creates one OutcomeFSM on a new GameObject per slot, defaulting to a zero-value fail; Start
	/// calls this once per list, and each row later reuses the objects.
	/// </summary>
	void AllocRowPicks(List<OutcomeFSM> oList, Transform [] tArr)
	{
		for (int i = 0; i < tArr.Length; i++)
	    {
			GameObject op = new GameObject();
			OutcomeFSM oc = op.AddComponent<OutcomeFSM>();
			oc.SetTextAndAwardPrefabs(goldCustomFont, creditAwardPrefab, outcomeCharAwardPrefabs, outcomePoopPrefab, outcomeUnPoopPrefab, highLightMat, greyedMat, outcomeGlowObject, bwShader);
			oc.OutcomeResult = OutcomeFSM.EResult.ER_fail;
			oc.OutcomeValue = 0;
			oc.transform.parent = tArr[i];
			oc.transform.localPosition = Vector3.zero;
			oc.transform.localRotation = Quaternion.identity;
			oc.transform.localScale = Vector3.one;
			oList.Add(oc);
	    }
	}

	RandomMgr rng;

	public CustomFont goldCustomFont;
	public GameObject [] outcomeAwardPrefabs;
	public GameObject outcomeArrowPrefab;
	public Material highLightMat;
	public Material greyedMat;
	public Shader bwShader;

	RandomMgr.SWeightedList [][] rowValues;
	RandomMgr.SWeightedList [] rowPoops;

	bool camIntro = false;

	int curSide = 0;
	int curRow = 0;
	int nextSide = 0;
	int nextRow = 0;
	float boxWidth;

	bool movingUp = false;
	bool pooped = false;
	bool revealRow = false;
	bool picksAllowed = false;
	bool playing = false;
	bool start = false;
	bool pyramidCompleted = false;
	bool bonusCompleted = false;

	int saves;
	bool bucketDoneMoving;

	/// <summary>
	/// Swaps each outcome with one at a random index, then re-parents outcome j to slot j so that
	/// the gem on slot j reveals it; oList.Count and tArr.Length are expected to match.
	/// </summary>
	void ShuffleRowPicks(List<OutcomeFSM> oList, Transform [] tArr)
	{
		for (int i = 0; i < oList.Count; i++)
		{
			int iswap = rng.GetRange(0, tArr.Length - 1);
			if (iswap == i)
			{
				continue;
			}
			OutcomeFSM ops = oList[i];
			oList[i] = oList[iswap];
			oList[iswap] = ops;
		}

		for (int j = 0; j < tArr.Length; j++)
		{
			OutcomeFSM oc = oList[j];
			oc.transform.parent = tArr[j];
			oc.transform.localPosition = Vector3.zero;
			oc.transform.localRotation = Quaternion.identity;
			oc.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Resets both lists whichever stage is active, so each list needs at least as many entries as
	/// its transform array.
	/// </summary>
	void ResetRowPicks()
	{
		for (int i = 0; i < pickTransforms.Length; i++)
		{
			outcomeList[i].Reset();
		}

		for (int i = 0; i < finalPickTransforms.Length; i++)
		{
			finaloutcomeList[i].Reset();
		}
	}

	/// <summary>
	/// Builds one row before shuffling it. Slot 0 is always the witch (fail), slot 1 is this row's
	/// character with a credit value, slot 2 is a bucket or a credit pick, and all other slots are
	/// credit picks. All credit values are multiplied by betPerLine.
	/// </summary>
	void InitRowPicks(List<OutcomeFSM> oList, Transform [] tArr)
	{
		pickResult = OutcomeFSM.EResult.ER_invalid;
		ResetRowPicks();

		for (int i = 0; i < tArr.Length; i++)
		{
			OutcomeFSM oc = oList[i];
	
			// The fixed roles apply only before ShuffleRowPicks randomises their positions.
			if (i == 0)
			{
				oc.OutcomeResult = OutcomeFSM.EResult.ER_fail;
				oc.OutcomeValue = 0;
			}
			else if (i == 1)
			{
				// Character tables sit at rowValues[...][4 + curRow]. For example, with
				// numScatters 2, curRow 1 and betPerLine 3, a draw of 20 from rowValues[2][5]
				// gives 60. A curRow above 3 leaves the result unchanged and the value at 0.
				int cval = 0;
				switch (curRow)
				{
				case 0:
					oc.OutcomeResult = OutcomeFSM.EResult.ER_char_dorothy;	
					cval = rng.ValueFromWeighted(rowValues[numScatters][4]);
					break;

				case 1:
					oc.OutcomeResult = OutcomeFSM.EResult.ER_char_scarecrow;	
					cval = rng.ValueFromWeighted(rowValues[numScatters][5]);
					break;

				case 2:
					oc.OutcomeResult = OutcomeFSM.EResult.ER_char_tinman;	
					cval = rng.ValueFromWeighted(rowValues[numScatters][6]);
					break;

				case 3:
					oc.OutcomeResult = OutcomeFSM.EResult.ER_char_lion;	
					cval = rng.ValueFromWeighted(rowValues[numScatters][7]);
					break;
				}

				cval *= betPerLine;
				oc.OutcomeValue = cval;
			}

			else if (i == 2)
			{
				oc.OutcomeValue = 0;
				// The rowPoops table for the row must yield -1 (bucket) or 1 (credit pick); any
				// other value pauses the editor through Debug.Break.
				int plist = rng.ValueFromWeighted(rowPoops[curRow]);
				switch (plist)
				{
				case -1:
					oc.OutcomeResult = OutcomeFSM.EResult.ER_unfail;	
					break;

				case 1:
					oc.OutcomeResult = OutcomeFSM.EResult.ER_none;	
					int cval = rng.ValueFromWeighted(rowValues[numScatters][curRow]);
					cval *= betPerLine;
					oc.OutcomeValue = cval;
					break;

				default:
					Debug.Break();
					break;
				}
			}
			else
			{
				oc.OutcomeResult = OutcomeFSM.EResult.ER_none;	
				int cval = rng.ValueFromWeighted(rowValues[numScatters][curRow]);
				cval *= betPerLine;
				oc.OutcomeValue = cval;
			}

			// position picks ---
			oc.transform.localPosition = Vector3.zero;
			oc.transform.localRotation = Quaternion.identity;
			oc.transform.localScale = Vector3.one;
		}

		// Shuffling after assignment randomises which slot hides the witch, the character and the
		// bucket.
		ShuffleRowPicks(oList, tArr);
	}
	
	/// <summary>
	/// Assigns the four power results in fixed order and then shuffles them; rarr has four entries,
	/// so tArr may hold at most four slots.
	/// </summary>
	void InitCharacterPicks(List<OutcomeFSM> oList, Transform [] tArr)
	{
		OutcomeFSM.EResult [] rarr = {OutcomeFSM.EResult.ER_power_shoes,
			                         OutcomeFSM.EResult.ER_power_brain,
			                         OutcomeFSM.EResult.ER_power_heart,
			                         OutcomeFSM.EResult.ER_power_courage};

		pickResult = OutcomeFSM.EResult.ER_invalid;
		ResetRowPicks();
		for (int i = 0; i < tArr.Length; i++)
		{
			OutcomeFSM oc = oList[i];
			oc.OutcomeValue = 0;
			oc.OutcomeResult = rarr[i];
			
			// position picks ---
			oc.transform.localPosition = Vector3.zero;
			oc.transform.localRotation = Quaternion.identity;
			oc.transform.localScale = Vector3.one;
		}
		
		ShuffleRowPicks(oList, tArr);
	}
	
	/// <summary>
	/// Hides every frame, symbol and held bucket and the 3D camera, then re-enables only what the
	/// chosen screen needs.
	/// </summary>
	void ShowScreen(EShowScreen ess)
	{
		camera3DScene.enabled = false;

		charactersFrame.Visible = false;
		gemFrame.Visible = false;
		wizardFrame.Visible = false;
		poopTransition.Visible = false;
		foreach (SpriteGameObject sgo in characterSymbols) sgo.Visible = false;

		foreach (SpriteGameObject sgo in activeBucketList) sgo.Visible = false;

		switch (ess)
		{
		case EShowScreen.ESS_none:
			break;

		case EShowScreen.ESS_road:
			camera3DScene.enabled = true;
			gemFrame.Visible = true;
			charactersFrame.Visible = true;
			break;

		case EShowScreen.ESS_wizard:
			wizardFrame.Visible = true;
			break;
		}
	}
	
	/// <summary>
	/// Starts the first path clip at speed 0, so the background holds on that clip's start pose
	/// until PlayYellowBrickRoadAnim runs.
	/// </summary>
	void InitYellowBrickRoadAnim()
	{
		backgroundBaseObject.GetComponent<Animation>()[pathAnims[0].name].speed = 0f;
		backgroundBaseObject.GetComponent<Animation>().Play(pathAnims[0].name);
	}
	
	/// <summary>
	/// Plays the path clip for curRow at normal speed; GotoNextRowState calls this before
	/// incrementing curRow, so leaving row 0 plays pathAnims[0].
	/// </summary>
	void PlayYellowBrickRoadAnim()
	{
		backgroundBaseObject.GetComponent<Animation>()[pathAnims[curRow].name].speed = 1f;
		backgroundBaseObject.GetComponent<Animation>().clip = pathAnims[curRow];
		backgroundBaseObject.GetComponent<Animation>().Play();
	}
	
	/// <summary>
	/// Polled by GotoNextRowState's transition; true once the path clip has stopped.
	/// </summary>
	bool AnimDoneTransition()
	{
		return (backgroundBaseObject.GetComponent<Animation>().isPlaying == false);
	}

	/// <summary>
	/// Returns the first slot flagged as picked; with none flagged it breaks into the debugger and
	/// returns -1. RevealPickState is entered only after GemTouchedTransition has found or made a
	/// pick.
	/// </summary>
	int GetGemPick()
	{
		for (int i = 0; i < activePickList.Count; i++)
		{
			if ((activePickList[i] != null) && activePickList[i].picked)
			{
				return i;
			}
		}
		Debug.DebugBreak();
		return -1;
	}
	
	OutcomeFSM.EResult GetPickResult(int index)
	{
		return outcomeList[index].OutcomeResult;
	}
	
	/// <summary>
	/// Enabling also clears stale picked flags so an old touch cannot trigger the next pick; null
	/// slots are skipped through Unity's object truth test.
	/// </summary>
	void EnableGems(bool en = true)
	{
		foreach (PickObjectTouch pot in activePickList)
		{
			if (pot)
			{
				pot.Touchable = en;
				if (en)
				{
					pot.picked = false;
				}
			}
		}
	}

	/// <summary>
	/// PickState's exit check, polled each frame.
	/// </summary>
	bool GemTouchedTransition()
	{
		// Automatic play gathers the non-null slots and flags one of them at random, so the
		// transition fires on the first poll.
		if (automaticPlay == true)
		{
			List<int> iList = new List<int>();
	
			for (int i = 0; i < activePickList.Count; i++)
			{
				PickObjectTouch pot = activePickList[i];
				if (pot != null)
				{
					iList.Add(i);
				}
			}

			int rand = rng.GetRange(0, iList.Count - 1);
			activePickList[iList[rand]].picked = true;

			return true;
		}

		foreach (PickObjectTouch pot in activePickList)
		{
			if ((pot) && pot.picked)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Checked third on WaitState, after the witch and bucket checks.
	/// </summary>
	bool FoundCharacterTransition()
	{
		return ((pickResult == OutcomeFSM.EResult.ER_char_dorothy) || (pickResult == OutcomeFSM.EResult.ER_char_scarecrow) ||
			    (pickResult == OutcomeFSM.EResult.ER_char_tinman)  || (pickResult == OutcomeFSM.EResult.ER_char_lion));
	}
	
	bool FoundWitchTransition()
	{
		return (pickResult == OutcomeFSM.EResult.ER_fail);
	}

	bool FoundBucketTransition()
	{
		return (pickResult == OutcomeFSM.EResult.ER_unfail);
	}
	

	/// <summary>
	/// Lets EmptyState route a witch pick to UseBucketState while a save is held.
	/// </summary>
	bool HasSavesTrans()
	{
		return (saves > 0);
	}
	
	/// <summary>
	/// Shared by FoundBucketState and UseBucketState; each coroutine clears the flag on start and
	/// sets it on arrival.
	/// </summary>
	bool GetBucketRoutineDoneTrans()
	{
		return (bucketDoneMoving == true);
	}

	/// <summary>
	/// Clears the done flag before the coroutine starts so the FSM cannot leave FoundBucketState on
	/// the same frame.
	/// </summary>
	void GetBucket(SpriteGameObject sgo, Vector3 source, Vector3 destination)
    {
		bucketDoneMoving = false;
		StartCoroutine(GetBucketRoutine(sgo, source, destination));
	}

	/// <summary>
	/// Moves the bucket at 1200 units per second and snaps it to the destination once the remaining
	/// distance is no more than one frame's step. At 60 fps the step is 20 units, so 300 units take
	/// about 15 frames. The save is counted only after the bucket lands.
	/// </summary>
	private IEnumerator GetBucketRoutine(SpriteGameObject sgo, Vector3 source, Vector3 destination)
    {
		sgo.Visible = true;
		sgo.transform.position = source;
		float distance = 0;
		soundMgr.PlaySound("Whip 01", false, 1f, 0.75f);
		do
		{
			Vector3 dir = destination - sgo.transform.position;
			distance = dir.magnitude;
			dir.Normalize();
			sgo.transform.position += dir * 1200f * Time.deltaTime;
			yield return true;
		}
		while (distance > 1200f * Time.deltaTime);
		sgo.transform.position = destination;
		bucketDoneMoving = true;
		saves++;
		yield return true;
	}

	/// <summary>
	/// Same done-flag handshake as the other GetBucket overload, for spending a save on a witch
	/// pick.
	/// </summary>
	void UseBucket(SpriteGameObject sgo, Vector3 destination, OutcomeFSM outcome)
    {
		bucketDoneMoving = false;
		StartCoroutine(UseBucketRoutine(sgo, destination, outcome));
	}
	
	/// <summary>
	/// Flies the bucket from where it rests onto the witch slot, returns it to the pool, plays the
	/// steam and sound, waits one second, greys the witch outcome, and only then reports done and
	/// spends the save.
	/// </summary>
	private IEnumerator UseBucketRoutine(SpriteGameObject sgo, Vector3 destination, OutcomeFSM outcome)
	{
			float distance = 0;
			// The steam is placed at the witch slot, offset by -15 on z.
			witchSteam.transform.position = destination + new Vector3(0, 0, -15);
			do
			{
				Vector3 dir = destination - sgo.transform.position;
				distance = dir.magnitude;
				dir.Normalize();
				sgo.transform.position += dir * 1200f * Time.deltaTime;
				yield return true;
			}
			while (distance > 1200f * Time.deltaTime);
		
			PutBucket(sgo);

			witchSteam.Play();
			soundMgr.PlaySound("witch_melt", false, 1f, 1f);
			yield return new WaitForSeconds(1f);

			outcome.GreyOut();

			bucketDoneMoving = true;

			saves--;
			yield return true;
	}
	
	
	/// <summary>
	/// True after the fourth character has been found, because GotoNextRowState has then raised
	/// curRow to 4.
	/// </summary>
	bool LastRowTransition()
	{
		return (curRow > 3);
	}

	bool PyramidCompletedTrans()
	{
		return pyramidCompleted;
	}
	
	/// <summary>
	/// Registered after the more specific predicates on WaitState, EmptyState and wait1Done.
	/// </summary>
	bool AlwaysTrans()
	{
		return true;
	}
	
	/// <summary>
	/// Countdown shared by every timed state; Update decrements it only while it is at least zero,
	/// and TimerWaitTrans fires once it drops below zero. A state that sets 0 therefore passes
	/// after one frame, and WaitState(0.5f) at 60 fps takes about 31 frames.
	/// </summary>
	float waitTime;

	bool TimerWaitTrans()
	{
		return (waitTime < 0f);
	}
	
	bool CameraDoneAnimating()
	{
		return camAnimController.Done;
	}
		

	/// <summary>
	/// True only when every box in the current side and row reports Done; boxArray must be filled
	/// for curSide and curRow.
	/// </summary>
	bool RowCompleteTrans()
	{
		int n = boxArray[curSide][curRow].Length;
		bool result = true;
		
		for (int i = 0; i < n; i++)
		{
			result = result && boxArray[curSide][curRow][i].box.Done;
		}
		return result;
	}

	/// <summary>
	/// Both flags require their timer to have run out as well.
	/// </summary>
	bool PoopedTrans()
	{
		return (pooped && TimerWaitTrans());
	}
	
	bool RevealRowTrans()
	{
		return (revealRow && TimerWaitTrans());
	}
	
	bool StartTrans()
	{
		return start;
	}

	InitState initState;

	/// <summary>
	/// Two parallel pick pipelines use separate state instances: the row states are bound to
	/// outcomeList, and the final-stage states (pickState2 and the ones after it) to
	/// finaloutcomeList.
	/// </summary>
	void InitFSM()
	{
		initState = new InitState();

		StartState startState = new StartState();
		PickIntroState pickIntroState = new PickIntroState();
		PickState pickState = new PickState();
		RevealPickState revealPickState = new RevealPickState(outcomeList);
		WaitState waitState = new WaitState(0.5f);

		GotoNextRowState goNextState = new GotoNextRowState();
		WaitState wait1Done = new WaitState(0.5f);
		DoneState doneState = new DoneState();
		RevealRowState revealRowState = new RevealRowState(outcomeList);
		FoundWitchState witchState = new FoundWitchState(outcomeList);

		WizardPickState wizardPickState = new WizardPickState();

		PickState pickState2 = new PickState();
		RevealPickState revealPickState2 = new RevealPickState(finaloutcomeList);
		WaitState waitState2 = new WaitState(3f);
		RevealRowState revealRowState2 = new RevealRowState(finaloutcomeList);

		FoundBucketState foundBucketState = new FoundBucketState();
		UseBucketState useBucketState = new UseBucketState();
		EmptyState emptyState = new EmptyState();

		
		
		fsm.AddState(initState);

		fsm.AddState(startState);
		fsm.AddState(pickIntroState);
		fsm.AddState(pickState);
		fsm.AddState(revealPickState);
		fsm.AddState(waitState);
		
		fsm.AddState(goNextState);
		fsm.AddState(doneState);
		fsm.AddState(wait1Done);
		fsm.AddState(revealRowState);
		fsm.AddState(witchState);

		fsm.AddState(wizardPickState);
		fsm.AddState(pickState2);
		fsm.AddState(revealPickState2);
		fsm.AddState(waitState2);
		fsm.AddState(revealRowState2);

		fsm.AddState(foundBucketState);
		fsm.AddState(useBucketState);
		fsm.AddState(emptyState);


		// Row flow: start, intro (gems and outcomes placed), pick, reveal, a 0.5 s wait, then a
		// branch on pickResult. Credit picks return to pickState for another pick in the same row.
		initState.AddTransition(StartTrans, startState);
		
		startState.AddTransition(TimerWaitTrans, pickIntroState);
		pickIntroState.AddTransition(TimerWaitTrans, pickState);
		pickState.AddTransition(GemTouchedTransition, revealPickState);
		
		// if the result is a witch, then put up the bucket ---
		
		revealPickState.AddTransition(TimerWaitTrans, waitState);
		// The witch is checked first; EmptyState then decides between spending a save and ending
		// the bonus.
		waitState.AddTransition(FoundWitchTransition, emptyState);
		waitState.AddTransition(FoundBucketTransition, foundBucketState);
		waitState.AddTransition(FoundCharacterTransition, revealRowState);
		waitState.AddTransition(AlwaysTrans, pickState);
		
		// After a bucket lands, the row continues with another pick.
		foundBucketState.AddTransition(GetBucketRoutineDoneTrans, pickState);
		
		
		revealRowState.AddTransition(TimerWaitTrans, goNextState);
		
		// handle "saves" here ---
		// if saves do not exist then substitute the witch state ---
		// if the witch state then put the bucket back into a stack --- //
		emptyState.AddTransition(HasSavesTrans, useBucketState);
		emptyState.AddTransition(AlwaysTrans, witchState);
		
		witchState.AddTransition(TimerWaitTrans, doneState);

		useBucketState.AddTransition(GetBucketRoutineDoneTrans, pickState);
		
		
		
		
		// After the road animation and a 0.5 s pause, either the next row starts or, after the
		// fourth row, the wizard stage begins.
		goNextState.AddTransition(AnimDoneTransition, wait1Done);
		wait1Done.AddTransition(LastRowTransition, wizardPickState);
		wait1Done.AddTransition(AlwaysTrans, pickIntroState);
		
		// Final stage: one power pick, a reveal of all four, a 3 s pause, then DoneState.
		wizardPickState.AddTransition(TimerWaitTrans, pickState2);
		pickState2.AddTransition(GemTouchedTransition, revealPickState2);
		revealPickState2.AddTransition(TimerWaitTrans, revealRowState2);
		revealRowState2.AddTransition(TimerWaitTrans, waitState2);
		waitState2.AddTransition(TimerWaitTrans, doneState);
	}
	
	public int gamesPlayed;
	public int amtWon;
	public int madeItToEnd;
	public float evPerGame;
	public float endPercent;
	public float pickPercent;
	public int totalPicks;
	public int maxWin;
	public bool simGame;

	/// <summary>
	/// Resets per-bonus progress; InitState and every SimGame run call it. creditsWon is left for
	/// StartBonus to set.
	/// </summary>
	void InitVars()
	{
		pooped = false;
		curSide = 0; //
		curRow = 0; //
		picksAllowed = false;
		nextSide = 0; //
		nextRow = 0; //
		revealRow = false; //
		bonusCompleted = false;
		saves = 0;

		bucketObject.Visible = false;

		pickIndex = -1;
		mult = 1;
	}
	
	/// <summary>
	/// Shows every outcome in the list, then returns all gems still on screen to the pool.
	/// </summary>
	void RevealRow(List<OutcomeFSM> oList)
	{
		for (int i = 0; i < oList.Count; i++)
		{
			oList[i].DoOutcome(true);
		}
		ClearGems();
	}

	/// <summary>
	/// The transition sprite's scale is zeroed before its Animation plays.
	/// </summary>
	public void DoPoopTransition()
	{
		soundMgr.PlaySound("dble_losefx_horn", false, 1f, 1f);
		poopTransition.Visible = true;
		poopTransition.transform.localScale = Vector3.zero;
		poopTransition.GetComponent<Animation>().Play();
	}

	/// <summary>
	/// Sets the win meter's target and counting rate.
	/// </summary>
	void UpdateScore(long score, float credPerSec)
	{
		creditsWon = score;
		winMeter.creditsPerSeconds = credPerSec;
		winMeter.SetDesiredCredits(creditsWon);
	}
	
	void Init()
	{
		Application.targetFrameRate = 60;
	}

	/// <summary>
	/// Totals accumulate across calls because none of these fields are reset here, so the averages
	/// cover every simulated game so far. For example, amtWon 12000 over 100 games gives evPerGame
	/// 120.
	/// </summary>
	void SimGameStats(int numIterations, int numScatters)
	{
		this.numScatters = numScatters - 3; // 3 = min num scatters

		for (int i = 0; i < numIterations; i++)
		{
			gamesPlayed++;
			int numPicks = 0;
			bool ei = false;
			int amt = SimGame(out numPicks, out ei);
			amtWon += amt;
			totalPicks += numPicks;
			if (ei == true)
			{
				madeItToEnd++;
			}
			if (amt > maxWin)
			{
				maxWin = amt;
			}
		}
		evPerGame = ((float)amtWon) / ((float)gamesPlayed);
		endPercent = ((float)madeItToEnd) / ((float)gamesPlayed);
		pickPercent = ((float)totalPicks) / ((float)gamesPlayed);

	}

	/// <summary>
	/// Plays one bonus with random picks and no visuals, using the same InitRowPicks math, so it
	/// writes into the same outcomeList the visible bonus uses. The local saves shadows the field.
	/// </summary>
	protected int SimGame(out int numPicksMade, out bool madeItToEnd)
	{
		bool poop = false;
		int saves = 0;
		int multiplier = 1;
		int win = 0;

		numPicksMade = 0;
		madeItToEnd = false;
		InitVars();

		int rowCount = 0;
		// curRow is incremented alongside rowCount so that InitRowPicks draws each row's own
		// tables, starting from the 0 set by InitVars.
		while ((rowCount < 4) && (poop == false))
		{
			InitRowPicks(outcomeList, pickTransforms);
			List<int> pickList = new List<int>();

			for (int i = 0; i < outcomeList.Count; i++)
			{
				pickList.Add(i);
			}

			while ((pickList.Count > 0) && (poop == false))
			{
				// Picks are drawn without replacement until the character is found, an unsaved
				// witch is picked or the row runs out.
				int pick = pickList[rng.GetRange(0, pickList.Count - 1)];
				pickList.Remove(pick);
				
				// Only positive values count as picks for numPicksMade; character picks carry
				// credits, so they are counted too.
				if (outcomeList[pick].OutcomeValue > 0)
				{
					win += outcomeList[pick].OutcomeValue;
					numPicksMade++;
				}

				bool found = false;
				switch (outcomeList[pick].OutcomeResult)
				{
				case OutcomeFSM.EResult.ER_char_lion:
				case OutcomeFSM.EResult.ER_char_tinman:
				case OutcomeFSM.EResult.ER_char_scarecrow:
				case OutcomeFSM.EResult.ER_char_dorothy:
					found = true;
					break;

				case OutcomeFSM.EResult.ER_unfail:
					saves++;
					break;

				case OutcomeFSM.EResult.ER_fail:
					// A held save absorbs the witch, just as UseBucketState does in play.
					if (saves > 0)
					{
						saves--;
					}
					else 
					{
						poop = true;
					}

					break;
				default:
					break;
				}
				if (found)
				{
					break;
				}
			}

			rowCount++;
			curRow++;

		} // end of rows

		// Surviving all four rows earns one random power multiplier, with the same values
		// RevealPickState uses. For example, 150 credits with heart become 450.
		if (poop == false)
		{
			OutcomeFSM.EResult [] olist = {OutcomeFSM.EResult.ER_power_shoes, OutcomeFSM.EResult.ER_power_courage, OutcomeFSM.EResult.ER_power_heart, OutcomeFSM.EResult.ER_power_brain};

			// for now only do one ---
			int oindex = rng.GetRange(0, olist.Length - 1);

			switch (olist[oindex])
			{
			case OutcomeFSM.EResult.ER_power_shoes:
				multiplier = cMaxGems;
				break;
			case OutcomeFSM.EResult.ER_power_courage:
				multiplier = 5;
				break;
			case OutcomeFSM.EResult.ER_power_heart:
				multiplier = 3;
				break;
			case OutcomeFSM.EResult.ER_power_brain:
				multiplier = 2;
				break;
			}

			madeItToEnd = true;
			numPicksMade++;
		}

		win *= multiplier;

		return win;
   }


	/// <summary>
	/// Falls back to the scene's SoundMgr when none is assigned in the inspector.
	/// </summary>
	private void Awake()
	{
		if (soundMgr == null) 
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
	}

    /// <summary>
    /// Pools and outcome objects are created before the machine, and rng is fetched before any row
    /// can be initialised.
    /// </summary>
    void Start()
    {
		ShowCameras(false);
		InitGemStore();
	    AllocRowPicks(outcomeList, pickTransforms);
	    AllocRowPicks(finaloutcomeList, finalPickTransforms);
		AllocBucketSaves();

		rng = RandomMgr.FindMgr();
	    InitFSM();
	}
 
    /// <summary>
    /// While simGame is set, each frame runs 100 more simulated games with five scatters. The FSM
    /// steps before the timer is decremented.
    /// </summary>
    void Update()
    {
		if (simGame)
		{
			SimGameStats(100, 5);
		}
		fsm.Update(this);

		if (waitTime >= 0)
		{
			waitTime -= Time.deltaTime;
		}
    }

	/// <summary>
	/// Swaps each position with a random one from rng.GetRange(0, Count - 1).
	/// </summary>
	void ShufflePicks(List<int> pickList)
	{
		for (int i = 0; i < pickList.Count; i++)
		{
			int j = rng.GetRange(0, pickList.Count - 1);
			int temp = pickList[i];
			pickList[i] = pickList[j];
			pickList[j] = temp;
		}

	}

	/// <summary>
	/// Walks the row's boxes in shuffled order, summing non-negative simOutcome values until the
	/// first negative one, which becomes rowResult. For example, 5, then 10, then a negative value
	/// returns 15 with that result. With no negative value the sum of all boxes is returned with
	/// ER_fail.
	/// </summary>
	int SimRowPick(out OutcomeFSM.EResult rowResult, SPyramidBox [] rowPicks)
	{
		rowResult = OutcomeFSM.EResult.ER_fail;
		int totInt = 0; 

		List<int> pickList = new List<int>();
		for (int j = 0; j < rowPicks.Length; j++)
		{
			pickList.Add(j);
		}
		
		ShufflePicks(pickList);

		// take the first picked box, continue drawing until we find a bonus or a fail.		
		for (int j = 0; j < pickList.Count; j++)
		{
			int outcomeIndex = rowPicks[pickList[j]].simOutcome;
			if (outcomeIndex < 0)
			{
				rowResult = (OutcomeFSM.EResult)outcomeIndex;
				break;
			}
			else
			{
				totInt += outcomeIndex;
			}
		}

		return totInt;
	}


	/// <summary>
	/// Applies numScatters and betPerLine the same way InitBonus does, then returns the total win
	/// of one simulated bonus.
	/// </summary>
	public long SimGame(long initialCredits, long numLines, long betPerLine, int numScatters, bool ignore)
	{
		int pmade;
		bool me;
		this.numScatters = numScatters - 3;
		this.betPerLine = (int)betPerLine;
		return SimGame(out pmade, out me);
	}


	public Camera GetCamera() { return camera3DScene; }
	/// <summary>
	/// Toggles both cameras together and hides every frame, whatever the value of enab.
	/// </summary>
	public void EnableCamera(bool enab) 
	{ 
		camera3DScene.enabled = enab;
		GetComponent<Camera>().enabled = enab;
		ShowScreen(EShowScreen.ESS_none);
	}


	public void StartMusic() { }
	public void StartFade(float time) { }

	/// <summary>
	/// Stores the bet and scatter index used by InitRowPicks and puts the machine in initState,
	/// where it waits for StartBonus to set start. SetMath must have run before the first row.
	/// </summary>
	public void InitBonus(int numLines, int betPerLine, int numScatters)
	{ 
		this.numScatters = numScatters - 3;
		this.betPerLine = betPerLine; 
		fsm.SetCurrentState(initState);
	}

	/// <summary>
	/// Setting start releases InitState; the meter counts up to the starting credits at 1000 per
	/// second.
	/// </summary>
	public void StartBonus(long startingCredits)
	{
		start = true;
		creditsWon = startingCredits;
		playing = true;
		pyramidCompleted = false;
		UpdateScore(creditsWon, 1000f);
	}

	/// <summary>
	/// Reports completion once DoneState clears playing; val is always true.
	/// </summary>
	public bool BonusDone(out bool val) 
	{
		val = true;
		return !playing; 
	}



	public long GetCreditsWon() { return creditsWon; }
	public int GetMultiplierWon() { return mult; }

	/// <summary>
	/// rowValues[scatterIndex][0..3] are the per-row credit tables and [4..7] the per-row character
	/// tables; rowPoops[row] chooses between bucket and credit for slot 2.
	/// </summary>
	public void SetMath(RandomMgr.SWeightedList [][] rowValues, RandomMgr.SWeightedList [] rowPoops)
	{
		this.rowValues = rowValues;
		this.rowPoops = rowPoops;
	}

	public bool BonusCompleted() { return bonusCompleted; }

	/// <summary>
	/// Resets visuals, buckets and progress each time a bonus is initialised.
	/// </summary>
	class InitState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.InitYellowBrickRoadAnim();
			t.ShowCameras(false);
			t.ShowScreen(EShowScreen.ESS_none);
			t.ResetBuckets();
			t.InitVars();
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	class StartState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.soundMgr.PlaySound("bonus_music_vb", true, 1f, 1f);
			// A waitTime of 0 lets the timer run out after one frame, moving straight on to the
			// first row.
			t.waitTime = 0f;
			t.ShowCameras(true);
			t.playing = true;
			t.movingUp = false;
			t.ShowScreen(EShowScreen.ESS_road);
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	/// <summary>
	/// Sets up the gems before the outcomes, and no timer is set here, so the already expired
	/// waitTime moves on to pickState on the next poll.
	/// </summary>
	class PickIntroState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.StartGems(t.pickTransforms);
			t.InitRowPicks(t.outcomeList, t.pickTransforms);
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	/// <summary>
	/// Gems accept touches only while this state is active.
	/// </summary>
	class PickState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.EnableGems(true);
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
			t.EnableGems(false);
		}
	}

	/// <summary>
	/// Resolves the single picked gem against the bound outcome list.
	/// </summary>
	class RevealPickState : FSMState<PickBonusFSM>
	{
		List<OutcomeFSM> outcList;

		public RevealPickState(List<OutcomeFSM> oList)
		{
			outcList = oList;
		}

		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.soundMgr.PlaySound("bling", false, 0.5f, 1.3f);
			t.pickIndex = t.GetGemPick();
			int index = t.pickIndex;
			t.pickResult = t.GetPickResult(index);
			t.activePickList[index].rend.enabled = false;
			t.pickParticleBurst.transform.position = t.activePickList[index].transform.position;
			t.pickParticleBurst.Play();
			outcList[index].DoOutcome(false);

			// The meter rate is half the remaining gap per second, clamped to 10–500, so small
			// wins still count visibly. For example, a meter at 1000 and creditsWon raised to 1600
			// give 300 per second.
			if (outcList[index].OutcomeValue > 0)
			{
				t.creditsWon += outcList[index].OutcomeValue;
				long diff = t.creditsWon - t.winMeter.curCredits;
				float credPerSec = diff / 2f;
				if (credPerSec < 10f)
				{
					credPerSec = 10f;
				}
				if (credPerSec > 500f)
				{
					credPerSec = 500f;
				}
				t.UpdateScore(t.creditsWon, credPerSec);
			}
			else
			{
				// Zero-value outcomes in the final stage set the multiplier and its sound; other
				// zero results leave mult unchanged.
				string soundName = string.Empty;
				switch (outcList[index].OutcomeResult)
				{
				case OutcomeFSM.EResult.ER_power_shoes:
					t.mult = cMaxGems;
					soundName = "dorthy_takemehome";
					break;
				case OutcomeFSM.EResult.ER_power_courage:
					t.mult = 5;
					soundName = "lion";
					break;
				case OutcomeFSM.EResult.ER_power_heart:
					t.mult = 3;
					soundName = "heart";
					break;
				case OutcomeFSM.EResult.ER_power_brain:
					t.mult = 2;
					soundName = "brain";
					break;
				}
				t.soundMgr.PlaySound(soundName, false, 1f, 1f);
			}

			// The slot is nulled after returning the gem, so later picks in the row keep their
			// indices and ClearGems skips it.
			t.PutGem(t.activePickList[index]);
			t.activePickList[index] = null;
			t.waitTime = 0.2f;
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	/// <summary>
	/// Plays the path clip for the row just finished, then moves on and clears that row's gems.
	/// </summary>
	class GotoNextRowState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.PlayYellowBrickRoadAnim();
			t.curRow++;
			t.ClearGems();
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	/// <summary>
	/// Has no actions; it only carries the choice between spending a save and the witch ending.
	/// </summary>
	class EmptyState : FSMState<PickBonusFSM>
	{
	}

	class RevealRowState : FSMState<PickBonusFSM>
	{
		List<OutcomeFSM> ocList;

		public RevealRowState(List<OutcomeFSM> oList)
		{
			ocList = oList;
		}

		/// <summary>
		/// The symbol index is guarded against characterSymbols being shorter than the row count.
		/// </summary>
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			if (t.curRow < t.characterSymbols.Length)
			{
				t.characterSymbols[t.curRow].Visible = true;
			}
			t.RevealRow(ocList);
			t.waitTime = 1f;
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
			t.revealRow = false;
		}
	}

	class FoundWitchState : FSMState<PickBonusFSM>
	{
		List<OutcomeFSM> ocList;

		public FoundWitchState(List<OutcomeFSM> oList)
		{
			ocList = oList;
		}

		/// <summary>
		/// Reveals the whole row, then gives the transition and laugh 2.5 s before DoneState.
		/// </summary>
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.RevealRow(ocList);
			t.waitTime = 2.5f;
			t.DoPoopTransition();
			t.soundMgr.PlaySound("witch_laugh", false, 1f, 0.8f);
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
			t.revealRow = false;
		}
	}

	/// <summary>
	/// Flies a new bucket from the picked slot to 70 units below the current row's character
	/// symbol.
	/// </summary>
	class FoundBucketState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			Vector3 source = t.pickTransforms[t.pickIndex].position + new Vector3(0, 0, -1);
			Vector3 destination = t.characterSymbols[t.curRow].transform.position + new Vector3(0, -70, -1);
			SpriteGameObject sgo = t.GetBucket();
			t.GetBucket(sgo, source, destination);
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	/// <summary>
	/// Spends the earliest held bucket on the witch slot at pickIndex and greys that outcome.
	/// </summary>
	class UseBucketState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			Vector3 destination = t.pickTransforms[t.pickIndex].position + new Vector3(0, 0, -1);
			SpriteGameObject sgo = t.activeBucketList[0];
			t.UseBucket(sgo, destination, t.outcomeList[t.pickIndex]);
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	/// <summary>
	/// Clears the road row, switches to the wizard frame and deals the four shuffled power picks,
	/// with a 1 s pause before picking opens.
	/// </summary>
	class WizardPickState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.ResetRowPicks();
			t.ClearGems();
			t.ShowScreen(EShowScreen.ESS_wizard);
			t.StartGems(t.finalPickTransforms);
			t.InitCharacterPicks(t.finaloutcomeList, t.finalPickTransforms);
			t.waitTime = 1f;
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
			t.soundMgr.StopSound("bonus_music_vb");
			t.soundMgr.PlaySound("base_music_vb", true, 0.85f, 1f);
		}
	}

	/// <summary>
	/// Stops both music tracks and marks the bonus finished for BonusDone and BonusCompleted; no
	/// transition leaves this state.
	/// </summary>
	class DoneState : FSMState<PickBonusFSM>
	{
		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.soundMgr.StopSound("bonus_music_vb");
			t.soundMgr.StopSound("base_music_vb");
			t.playing = false;
			t.bonusCompleted = true;
		}

		public override void DoBeforeLeaving(PickBonusFSM t)
		{
		}
	}

	/// <summary>
	/// Loads the shared countdown with this instance's duration on entry.
	/// </summary>
	class WaitState : FSMState<PickBonusFSM>
	{
		float waitAmount;

		public WaitState(float time)
		{
			waitAmount = time;
		}

		public override void DoBeforeEntering(PickBonusFSM t)
		{
			t.waitTime = waitAmount;
		}
	}

}
