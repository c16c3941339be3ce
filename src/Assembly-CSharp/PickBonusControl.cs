/*
 * Runs a repeating pick bonus over goPickArray. Each object gets a "text" child, looping sprite
 * clips and a TouchScript listener that carries its index. Update steps an enum state machine:
 * enable touches, wait for a pick, play the reveal clip, print the amount, then either wait for
 * the next pick or, on a -1 value, reveal every unopened object greyed out. After each round,
 * CLEANUP records statistics and calls StartBonus with fresh random values, so rounds repeat until
 * the component stops updating. autoCasino feeds picks by index with no touch.
 */
using UnityEngine;
using System.Collections.Generic;



public class PickBonusControl : MonoBehaviour {
	
	private enum EGameState {
		EGS_BONUS_DISABLED,
		EGS_BONUS_INIT,
		EGS_BONUS,
		
		EGS_BONUS_WAIT_FOR_PICK,
		
		EGS_BONUS_PICKED_REVEAL,//looptype
		EGS_BONUS_PICKED_REVEAL_WAIT_ANIMATION,//anim time
		EGS_BONUS_PICKED_REVEAL_ANIM_WAIT,
		EGS_BONUS_PICKED_REVEAL_WAIT,//static pic time
		
		EGS_BONUS_DONE_INIT,
		EGS_BONUS_DONE,//done with all pics

		EGS_BONUS_REVEAL_UNOPENED,//reveal unopened
		EGS_BONUS_REVEAL_WAIT_FOR_UNOPENED,//reveal unopened
		EGS_BONUS_POOPED,
		
		EGS_BONUS_CLEARED,
		EGS_BONUS_CLEANUP,
		EGS_BONUS_CLEANUP_DONE,
	};
	
	public TextAnchor textAnchor=TextAnchor.MiddleCenter;
	
	public GameObject[] goPickArray;
	public Vector2 desiredResolution;
	public Font font;
	public Material fontMaterial;
	public bool autoCasino;
	
	/// <summary>
	/// -1 means no pick this turn; EGS_BONUS_WAIT_FOR_PICK polls this value.
	/// </summary>
	private int pickedObjectIndex=-1;
	/// <summary>
	/// Lets only the first touch of a turn count; both EnablePicks and DisablePicks set it.
	/// </summary>
	private bool pickActive=false;
	
	//list of picked or not picked
	private List<GameObject> goPickedList;
	private List<GameObject> goNotPickedList;

	private EGameState state=EGameState.EGS_BONUS_DISABLED;
	private float stateWait=0.0f;
	
	/// <summary>
	/// The pay value for each goPickArray index, where -1 marks a losing object.
	/// </summary>
	private BonusPay pays;
	
	/// <summary>
	/// These statistics accumulate across rounds; only Start zeroes them.
	/// </summary>
	public int gamesPlayed=0;
	public int totalCreditsWon=0;
	public float averageCreditsWon=0.0f;
	
	private int autoPickIndex;
	
	private class BonusPay
	{
		private int[] payAmounts;
		
		public BonusPay(int[] amts)
		{
			payAmounts = amts;
		}
		
		public int[] PayAmounts{get{return payAmounts;}}
	}
	
	public void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(gameObject.transform.position, new Vector3(desiredResolution.x,desiredResolution.y));
	}
	
	// Use this for initialization
	void Start () {
		gamesPlayed=0;
		totalCreditsWon=0;
		averageCreditsWon=0.0f;
		
		CreateAnimations();
		
		// The camera stays off until StartBonus turns it on.
		Camera cam = gameObject.GetComponent<Camera>();   
		if(cam!=null)
			cam.enabled=false;
		
		pickActive=false;
		pickedObjectIndex=-1;

		state = EGameState.EGS_BONUS_DISABLED;
		
		SetupTextObjects();
		
		// Both lists must exist before ResetBonus, which clears them.
		goPickedList = new List<GameObject>();
		goNotPickedList = new List<GameObject>();
		Debug.LogError ("Start b4 Reset");
		ResetBonus();

		for (int i=0 ; i < goPickArray.Length ; i++)
		{
			GameObject rowGo=goPickArray[i];
			TouchScript ts=rowGo.gameObject.GetComponent<TouchScript>();
			if(ts!=null)
			{
				// The listener is built with the array index i, which BonusItemTouched later
				// unboxes as an int.
				TouchScript.SGameObjectMethod ondownMethod = new TouchScript.SGameObjectMethod(gameObject, "BonusItemTouched", i);
				ts.AddListener(ondownMethod);
			}
		}

		Debug.LogError ("Start b4 STartBonus");
		int[] bonusValues;
		bonusValues = new int[goPickArray.Length];
		PickRandomAwardValues(ref bonusValues);
		StartBonus(bonusValues);
	}

	private bool ExistsInIntegerArray(int[] arr, int val)
	{
		foreach(int i in arr)
		{
			if(i==val) return true;
		}
		return false;
		
	}
	/// <summary>
	/// Shuffles 0..24 and treats the first four as losing indices. For example, a shuffle starting
	/// 7, 19, 2, 11 gives -1 at indices 2, 7, 11 and 19, and 150 everywhere else. Losing indices
	/// past bonusValues' length are dropped, so a round can have from zero to four losers. The swap
	/// target is read through picks, and because picks is always a permutation of 0..24 it stays in
	/// range.
	/// </summary>
	private void PickRandomAwardValues(ref int[] bonusValues)
	{
		//randomly pick 4 out of 25
		const int NPICKS = 25;
		int[] picks = new int[NPICKS];
		for(int i=0; i<NPICKS; i++) 
		{
			picks[i]=i;
		}
		//shuffle
		for(int i=0; i<NPICKS; i++)
		{
			int indexToSwap = picks[Random.Range(0, NPICKS)];
			int tmp = picks[i];
			picks[i]=picks[indexToSwap];
			picks[indexToSwap]=tmp;
		}
		
		const int NAWARDS = 4;
		int[] awardPicks = new int[NAWARDS];
		//pick first 4
		for(int i=0; i<NAWARDS; i++)
		{
			awardPicks[i]=picks[i];
		}
		
		for(int k=0; k<bonusValues.Length; k++)
		{
			if(!ExistsInIntegerArray(awardPicks, k)) 
			{
				bonusValues[k] = 150;
			}
			else
			{
				bonusValues[k] = -1;
			}
		}
	}
	
	
	
	/// <summary>
	/// The index is stored only in EGS_BONUS_WAIT_FOR_PICK, but touches are turned off in every
	/// state.
	/// </summary>
	private void PickMade(int index)
	{
		if(state==EGameState.EGS_BONUS_WAIT_FOR_PICK)
		{
			pickedObjectIndex=index;
		}
		
		DisablePicks();
	}

	private void BonusItemTouched(object ob)
	{
		int i=(int)ob;
		Debug.Log("BonusItemTouched index="+i);
		if(pickActive)
		{
			PickMade(i);
			pickActive=false;
		}
	}
	
	/// <summary>
	/// Leaves an existing clip of the same name alone; the object needs an Animation component.
	/// </summary>
	private void CreateAnimationIfMissing(SpriteGameObject sgo, int[] frameSet, string name, WrapMode wrapMode)
	{
		AnimationClip animClip = sgo.gameObject.GetComponent<Animation>().GetClip(name);
		if(!animClip)
		{
			sgo.CreateAnimation(frameSet, name, wrapMode);
		}
	}
	
	/// <summary>
	/// Objects without a SpriteGameObject are skipped, and so get none of these clips.
	/// </summary>
	private void CreateAnimations()
	{
		foreach(GameObject obj in goPickArray)
		{
			SpriteGameObject sgo = obj.GetComponent<SpriteGameObject>();
			if(sgo!=null)
			{
				int[] frameSet;

				//generic set frame animation
				//idle(0-6)
				frameSet = new int[7];
				for(int anim=0; anim<7; anim++) frameSet[anim]=anim;
				CreateAnimationIfMissing(sgo, frameSet, "intro", WrapMode.Loop);
				
				//open(7-26)
				frameSet = new int[20];
				for(int anim=7; anim<27; anim++) 
				{
					frameSet[anim-7]=anim;
				}
				CreateAnimationIfMissing(sgo, frameSet, "reveal", WrapMode.Loop);
				
				//open pooper(29-35)
				frameSet = new int[7];
				for(int anim=29; anim<36; anim++) 
				{
					frameSet[anim-29]=anim;
				}

				CreateAnimationIfMissing(sgo, frameSet, "pooper", WrapMode.Loop);
				
				//pooper greyscale(36)
				CreateAnimationIfMissing(sgo, new int[]{36}, "grey_pooper", WrapMode.Loop);

				//greyout(28)
				CreateAnimationIfMissing(sgo, new int[]{28}, "grey_reveal", WrapMode.Loop);
			}
			
		}
	}
	private void ResetAnimations()
	{
		foreach(GameObject obj in goPickArray)
		{
			obj.GetComponent<Animation>().Stop();
			obj.GetComponent<Animation>().Play("intro");
		}
	}
	
	/// <summary>
	/// Each object gets a child named "text" at z -0.01, just in front of it; ResetBonus and
	/// RevealAward find it by that name. font and fontMaterial must be assigned, since the log line
	/// reads their names.
	/// </summary>
	private void SetupTextObjects()
	{
		foreach(GameObject obj in goPickArray)
		{
			GameObject textObject = new GameObject("text");
			textObject.transform.parent = obj.gameObject.transform;
			textObject.transform.localPosition = Vector3.zero;

			textObject.transform.localPosition=new Vector3(0.0f, 0.0f, -0.01f);

			TextMesh ts = (TextMesh) textObject.AddComponent(typeof(TextMesh));
			MeshRenderer mr = (MeshRenderer) textObject.AddComponent(typeof(MeshRenderer));
			
			Debug.LogWarning ("font = " + font.name +  " fontMaterial = " + fontMaterial.name);
			if(mr!=null && ts!=null)
			{
				mr.material = fontMaterial;
				ts.text = string.Empty;
				ts.font = font;
				ts.characterSize=5.0f;
				ts.anchor=textAnchor;
			}
		}
	}
	
	/// <summary>
	/// Puts every object back in the not-picked list, turns touches off, clears the texts, turns
	/// the renderers on and restarts intro.
	/// </summary>
	private void ResetBonus()
	{
		goPickedList.Clear();
		goNotPickedList.Clear();
		DisablePicks();
		foreach(GameObject obj in goPickArray)
		{
			goNotPickedList.Add(obj);
			
			//a child is needed
			if(obj.transform.GetChildCount()>0)
			{
				GameObject textObject = obj.transform.Find("text").gameObject;
				TextMesh ts = textObject.GetComponent<TextMesh>();
				MeshRenderer mr = textObject.GetComponent<MeshRenderer>();
				if(mr!=null && ts!=null)
				{
					ts.text = string.Empty;
				}
			}
			
			if(obj.GetComponent<Renderer>())
			{
				obj.GetComponent<Renderer>().enabled = true;
			}
			
			//restart
			obj.GetComponent<Animation>().Play("intro");
		}	
		
		autoPickIndex=0;
		
		Debug.LogError ("ResetBonus"+" sgoPickArray.len = " + goPickArray.Length + " sgoNotPicked.len = " + goNotPickedList.Count);
	}
	
	/// <summary>
	/// Only objects not yet picked accept touches. Resetting pickedObjectIndex to -1 makes
	/// EGS_BONUS_WAIT_FOR_PICK wait for a new pick.
	/// </summary>
	private void EnablePicks()
	{
		foreach(GameObject rowGo in goNotPickedList)
		{
			//input can only happen on not yet picked sgo
			TouchScript ts=rowGo.gameObject.GetComponent<TouchScript>();
			ts.Enable(true);
		}
		
		pickActive=true;
		pickedObjectIndex=-1;
	}

	private void RemoveFromNotPickedList(int pickedObjectIndex)
	{
		GameObject rowGo = goPickArray[pickedObjectIndex];
		goNotPickedList.Remove(rowGo);
		goPickedList.Add(rowGo);
		
	}
	private void DisablePicks()
	{
		foreach(GameObject rowGo in goPickArray)
		{
			TouchScript ts=rowGo.gameObject.GetComponent<TouchScript>();
			ts.Enable(false);
		}
		
		pickActive=false;
	}

	private void PlayRevealAnimation(int index)
	{
		GameObject rowGo=goPickArray[index];
		if(rowGo!=null)
		{
			// A value of -1 plays the pooper clip; any other value plays reveal.
			if(pays.PayAmounts[index]==-1)
			{
				rowGo.GetComponent<Animation>().Play("pooper");
			}
			else
			{
				Debug.Log ("PLAY REVEAL");
				
				rowGo.GetComponent<Animation>().Play("reveal");
			}
		}
	}
	
	private void PlayGreyedRevealAnimation(int index)
	{
		GameObject rowGo=goPickArray[index];
		if(rowGo!=null)
		{
			if(pays.PayAmounts[index]==-1)
			{
				rowGo.GetComponent<Animation>().Play("grey_pooper");
			}
			else
			{
				Debug.Log ("PLAY REVEAL");
				
				rowGo.GetComponent<Animation>().Play("grey_reveal");
			}
		}
	}
	
	/// <summary>
	/// A value of -1 leaves the text empty; any other value is printed, for example "150".
	/// </summary>
	private void RevealAward(int index)
	{
		GameObject rowGo=goPickArray[index];
		if(rowGo!=null)
		{
			//Find will SEARCH RECURSIVELY!
			GameObject textObject = rowGo.transform.Find("text").gameObject;
			TextMesh ts = textObject.GetComponent<TextMesh>();
			if(ts!=null)
			{
				if(pays.PayAmounts[index]!=-1)
				{
					ts.text = string.Empty+pays.PayAmounts[index];
				}
			}
		}
	}

	/// <summary>
	/// Each call reveals one unopened object, the lowest index first, greyed, and returns whether
	/// any remain. For example, with three left it reveals one and returns true; once none are left
	/// it returns false.
	/// </summary>
	private bool RevealUnopened()
	{
		//search not picked list
		for(int i=0; i<goPickArray.Length; i++)
		{
			if(goNotPickedList.Exists(match => match==goPickArray[i]))
			{
				goNotPickedList.Remove(goPickArray[i]);
				PlayGreyedRevealAnimation(i);
				RevealAward(i);
				return goNotPickedList.Count>0;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Ignored in any state other than DISABLED or CLEANUP. values should hold one entry per
	/// goPickArray object, and BonusPay keeps this array itself.
	/// </summary>
	public void StartBonus(int[] values)
	{
		if(state==EGameState.EGS_BONUS_DISABLED || state==EGameState.EGS_BONUS_CLEANUP)
		{
			ResetBonus();
			
			pays = new BonusPay(values);
			
			state = EGameState.EGS_BONUS_INIT;

			       
			Camera cam = gameObject.GetComponent<Camera>();   
			if(cam!=null)
			{
				cam.enabled=true;
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		//just debug output
		EGameState old_state=state;
		
		switch (state) {
		
		case EGameState.EGS_BONUS_DISABLED:
			
			break;
		
		// StartBonus does not rearm stateWait. The value left over, 0 on the first round and below
		// 0 after EGS_BONUS_DONE, makes this state pass after a single frame.
		case EGameState.EGS_BONUS_INIT:
			stateWait-=Time.deltaTime;
			if(stateWait<0.0f)
				{
					state = EGameState.EGS_BONUS;
				}
				
				
			
			break;
		
		case EGameState.EGS_BONUS:
			
			EnablePicks();
			state=EGameState.EGS_BONUS_WAIT_FOR_PICK;
			
			
			break;
		
		// With autoCasino set, each frame without a pick feeds the next index in order.
		case EGameState.EGS_BONUS_WAIT_FOR_PICK:
			
			if(pickedObjectIndex!=-1)
				{
					RemoveFromNotPickedList(pickedObjectIndex);
					
					state = EGameState.EGS_BONUS_PICKED_REVEAL;
				}
			//if this is a casino game, auto pick if has ability
			else if(autoCasino)
				{
					BonusItemTouched(autoPickIndex++);
				}
			
			break;
		
		// Waits for the object's current clip to stop before starting its reveal clip.
		case EGameState.EGS_BONUS_PICKED_REVEAL:
			if(goPickArray[pickedObjectIndex].GetComponent<Animation>().isPlaying==false)
				{
					PlayRevealAnimation(pickedObjectIndex);
					state=EGameState.EGS_BONUS_PICKED_REVEAL_ANIM_WAIT;
				}
			break;

		case EGameState.EGS_BONUS_PICKED_REVEAL_ANIM_WAIT:
			if(goPickArray[pickedObjectIndex].GetComponent<Animation>().isPlaying==true)
			{
				//wait for animation to end
			}
			else
			{
					RevealAward(pickedObjectIndex);
					state = EGameState.EGS_BONUS_PICKED_REVEAL_WAIT;
					stateWait=0.0f;
			}
			break;
		
		
		// stateWait was set to 0, so this hold lasts one frame. If the last object was just
		// picked, its value is credited unless it is -1, and the round ends. A -1 with objects
		// left reveals the rest. Otherwise the value is credited and play returns to EGS_BONUS, so
		// picking 150 with objects left adds 150 and waits for the next pick.
		case EGameState.EGS_BONUS_PICKED_REVEAL_WAIT:
			stateWait-=Time.deltaTime;
				
			if(stateWait<0.0f)
				{
					//check to see if this was the last to be picked
					if(goPickArray.Length == goPickedList.Count)
					{
						if(pays.PayAmounts[pickedObjectIndex]!=-1)
						{
							totalCreditsWon+=pays.PayAmounts[pickedObjectIndex];
						}
						state = EGameState.EGS_BONUS_DONE_INIT;

					}
					else if(pays.PayAmounts[pickedObjectIndex]==-1)
					{
						state = EGameState.EGS_BONUS_REVEAL_UNOPENED;
					}
				else
					{
						totalCreditsWon+=pays.PayAmounts[pickedObjectIndex];
						//otherwise wait for next
						state = EGameState.EGS_BONUS;
					}
				}
			break;
		// Alternates with the wait state and reveals one object per pass; stateWait ends at 0, so
		// each pass takes one frame.
		case EGameState.EGS_BONUS_REVEAL_UNOPENED:
			if(!RevealUnopened())
			{
				state = EGameState.EGS_BONUS_DONE_INIT;
			}
			else
			{
				stateWait = 0.1f;
				stateWait = 0.0f;
				state = EGameState.EGS_BONUS_REVEAL_WAIT_FOR_UNOPENED;
			}
			break;		
		
		case EGameState.EGS_BONUS_REVEAL_WAIT_FOR_UNOPENED:
			stateWait-=Time.deltaTime;
			if(stateWait<0.0f)
			{
				state = EGameState.EGS_BONUS_REVEAL_UNOPENED;
				break;
			}
			break;
		
		
		// Holds the finished board for one second before the restart.
		case EGameState.EGS_BONUS_DONE_INIT:
			stateWait=1.0f;//wait a second before cleaning up is done
			state=EGameState.EGS_BONUS_DONE;
			break;
		
		case EGameState.EGS_BONUS_DONE:
			stateWait-=Time.deltaTime;
			if(stateWait<0.0f)
			{
				state=EGameState.EGS_BONUS_CLEANUP;
			}
			break;
			
		// For example, 600 credits over 2 games gives an average of 300. StartBonus accepts the
		// new values because the state is still CLEANUP, and it moves to EGS_BONUS_INIT.
		case EGameState.EGS_BONUS_CLEANUP:
			gamesPlayed++;
			averageCreditsWon = (float)totalCreditsWon/gamesPlayed;
			int[] bonusValues;
			bonusValues = new int[goPickArray.Length];

			PickRandomAwardValues(ref bonusValues);
			StartBonus(bonusValues);
			break;
		
		case EGameState.EGS_BONUS_CLEANUP_DONE:
			break;
			
		
		
		}
		
		// Logs only the frames where the state changed.
		if(old_state!=state)
		{
			
			Debug.Log("switching from state " + old_state + " to "+ state);
		}
	}
}
