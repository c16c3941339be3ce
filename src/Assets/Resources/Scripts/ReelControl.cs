/*
 * Runs a slot-machine demo. It finds the reels placed beside it, spins them to chosen stops, and
 * checks the stopped symbols against a fixed pay table. A win then either animates the winning
 * symbols or runs a physics bonus effect. Update drives an EGameState machine from spinning
 * through evaluation to cycling or bonus, and then back to ready. Spins are started by the
 * assigned ButtonScript or, without one, by an OnGUI button. Pressing while reels move skill-stops
 * them, and pressing while a win cycles ends the display early. A frame-rate readout is updated
 * about once per second.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReelControl : MonoBehaviour {

	private List<ReelGameObject>		rgoList;

	private int							frameCount;
	private float						updateTimeInterval;
	private float						curTime;
	private float						fps;
	private string						fpsString;
	private Rect						labelRect;
	private Rect						butRect;
	private int							[,]combos;
	/// <summary>
	/// False only while a win is cycling. Any button press sets it true, which ends EGS_CYCLING in
	/// Update.
	/// </summary>
	private bool						buttonOut		= true;
	private EGameState					state;
	private float						stateWait;
	private Pays						[]pays;
	private GameObject					bonusGO;

	public ButtonScript					spinButton;
	public GameObject					detonatorPrefab;
	public Transform					explosionTn;
	private Camera						baseCam;

	// AUDIO SOURCES (pointers to the original ones in the prefab)
	public AudioSource					ambientSource;
	public AudioClip					ambientSound;
	public AudioSource					winSource;
	public AudioClip					winSound;
	public AudioSource					spinSource;
	public AudioClip[]					spinSounds;
	public AudioSource					bonusSource;
	public AudioClip					bonusSound;
	public AudioSource					bonusTrackSource;
	public AudioClip					bonusTrackSound;

	private enum	EGameState
	{
		EGS_READY,
		EGS_SPINNING,
		EGS_EVAL,
		EGS_CYCLING,
		EGS_CYCLING_END,
		EGS_BONUS_INIT,
		EGS_BONUS,
		EGS_BONUS_CLEANUP
	};

	/// <summary>
	/// One pay-table row: a pay amount, whether the row triggers the bonus, and a symbol index per
	/// reel, where -1 matches anything.
	/// </summary>
	private class Pays
	{
		private int			pay;
		private bool		bonus;
		private int			[]match;

		public Pays(int amt, bool bonus, int []vals)
		{
			this.pay			= amt;
			this.bonus			= bonus;
			this.match			= vals;
		}

		public int		Pay		{ get { return this.pay; } }
		public bool		Bonus	{ get { return this.bonus; } }
		public int[]	Match	{ get { return this.match; } }
	}

	/// <summary>
	/// Symbols lifted out for the bonus effect, each paired with the parent it came from, so
	/// RestoreSymbols can put it back.
	/// </summary>
	private List<System.Collections.Generic.KeyValuePair<SpriteGameObject, GameObject> > ownedSymbolList;

	// Use this for initialization
	void Start () {

		ownedSymbolList		= new List<KeyValuePair<SpriteGameObject, GameObject> >();

		state				= EGameState.EGS_READY;
		rgoList				= new List<ReelGameObject>();

		int	reelIndex	= 0;
		// Looks for siblings named Reel0, Reel1 and so on, and stops at the first missing name. A
		// found object without a ReelGameObject is skipped, but the search continues.
		while (true)
		{
			string		rgoName		= "Reel" + reelIndex;

			Debug.Log("Searching <" + rgoName + ">");

			GameObject	rgo			= null;
			Transform	allParent	= transform.parent;
			for (int i = 0; i < allParent.GetChildCount(); ++i)
			{
				if (allParent.GetChild(i).name == rgoName)
				{
					rgo			= allParent.GetChild(i).gameObject;
					break;
				}
			}

			if (rgo == null)
			{
				Debug.Log("Done Searching <" + rgoName + ">");
				break;
			}

			ReelGameObject		r		= rgo.GetComponentInChildren<ReelGameObject>();
			if (r != null)
			{
				rgoList.Add(r);
				r.InitReel();
				r.SetSymbolAnimations(new Dictionary<string, SymbolAnimationSetting>());
			}

			++reelIndex;
		}

		Application.targetFrameRate	= 500;

		updateTimeInterval				= 1.0f;
		curTime							= 0.0f;
		fps								= 0.0f;
		fpsString						= "fps:";
		labelRect						= new Rect(10, 10, 100, 20);
		butRect							= new Rect(600, 550, 100, 75);

		// Both rows hold stop index 2 for all five reels. Spin uses one of these rows on about
		// half of all spins.
		combos							= new int[,]{{2, 2, 2, 2, 2},
														{2, 2, 2, 2, 2}};

		// Eval tries rows in order and the first match wins. Row 7, which needs symbol 10 on reels
		// 0, 2 and 4, is the only bonus row.
		pays							= new Pays[10];
		pays[0]							= new Pays(10, false, new int[]{6,6,6,-1,-1});
		pays[1]							= new Pays(10, false, new int[]{7,7,7,-1,-1});
		pays[2]							= new Pays(10, false, new int[]{8,8,8,-1,-1});
		pays[3]							= new Pays(10, false, new int[]{9,9,9,-1,-1});
		pays[4]							= new Pays(10, false, new int[]{5,5,5,-1,-1});
		pays[5]							= new Pays(10, false, new int[]{6,6,6,-1,-1});
		pays[6]							= new Pays(10, false, new int[]{7,7,7,-1,-1});
		pays[7]							= new Pays(1000, true, new int[]{10,-1,10,-1,10});
		pays[8]							= new Pays(10, false, new int[]{8,8,8,-1,-1});
		pays[9]							= new Pays(10, false, new int[]{9,9,9,-1,-1});

		baseCam = null;
		if (gameObject.transform.parent != null &&
			gameObject.transform.parent.gameObject.transform.parent != null)
		{
			baseCam = gameObject.transform.parent.gameObject.transform.parent.gameObject.GetComponentInChildren<Camera>();
		}

		if (baseCam == null)
		{
			Debug.LogError("Hey can't find camera.");
		}
		else if (baseCam.enabled == false)
		{
			Debug.LogError("Camera not active.");
		}

		AudioSource[]		sources	= gameObject.GetComponents<AudioSource>();
		// When any AudioSource exists, five are expected. They are taken in component order as
		// ambient, spin, win, bonus and bonus track.
		if (sources != null && sources.Length > 0)
		{
			ambientSource			= sources[0];
			ambientSource.loop		= true;
			ambientSource.volume	= 0.1f;
			ambientSource.playOnAwake	= false;
			ambientSource.clip		= ambientSound;
			ambientSource.Play();
			spinSource				= sources[1];
			spinSource.playOnAwake	= false;
			spinSource.volume		= 0.24f;
			winSource				= sources[2];
			winSource.playOnAwake	= false;
			winSource.volume		= 0.45f;
			bonusSource				= sources[3];
			bonusSource.playOnAwake	= false;
			bonusSource.volume		= 1.0f;
			bonusSource.clip		= bonusSound;
			bonusTrackSource		= sources[4];
			bonusTrackSource.playOnAwake	= false;
			bonusTrackSource.volume	= 0.7f;
			bonusTrackSource.clip	= bonusTrackSound;

		}

		if (spinButton != null)
		{
			Debug.LogWarning("Add listener called");
			spinButton.AddListener(this.gameObject);
		}
	}

	/// <summary>
	/// Always sets buttonOut, which ends a win display. It starts or skill-stops the reels only
	/// when ready or spinning.
	/// </summary>
	private void	ButtonPressed()
	{
		Debug.Log("button pressed recvd!");

		buttonOut		= true;
		if (state == EGameState.EGS_READY || state == EGameState.EGS_SPINNING)
		{
			Spin();
		}
	}

	private void	PlayRandomSpinSound()
	{
		if (spinSounds != null && spinSounds.Length > 0)
		{
			spinSource.clip		= spinSounds[UnityEngine.Random.Range(0, spinSounds.Length)];
			spinSource.Play();
		}
	}
	/// <summary>
	/// Evaluate results in the slot. Return the number of credits
	/// </summary>
	/// <returns>The eval.</returns>
	private int	Eval(ref int payline, ref int matchLen)
	{
		// A value of -1 in both outputs means no pay row matched.
		payline					= -1;
		matchLen				= -1;
		bool		goodMatch	= true;
		for (int	i = 0; i < pays.Length; ++i)
		{
			goodMatch = true;
			int		j = 0;
			// Compares each reel's stop symbol at row 0 with the row's entry for that reel. A reel
			// beyond the row's length fails the match.
			foreach (ReelGameObject rgo in rgoList)
			{
				if (j < pays[i].Match.Length)
				{
			        if (rgo.GetStopAtIndex(0) != pays[i].Match[j] && pays[i].Match[j] != -1)
					{
						goodMatch	= false;
					}
				}
				else
				{
					goodMatch	= false;
				}

				if (!goodMatch)
				{
					break;
				}
				++j;
			}

			if (goodMatch)
			{
				Debug.LogError("Found a match");
				// The match length is fixed at 3, whatever row matched.
				matchLen		= 3;
				payline			= i;
				return pays[i].Pay;
			}
		}
		return 0;
	}

	/// <summary>
	/// Evaluate the results
	/// </summary>
	private EGameState	Evaluate()
	{
		EGameState		saveState	= EGameState.EGS_READY;

		// Check results and award credits

		int		payline		= 0;
		int		matchLen	= 0;
		int		credits		= Eval(ref payline, ref matchLen);	

		Debug.LogError("credits/payline/matchlen = " + credits + "," + payline + "," + matchLen);

		if (payline != -1)
		{
			if (pays[payline].Bonus)
			{
				Debug.Log("BONUS!");
				// This is a bonus line, do bonus stuff here

				int		sgoIndex = 0;
				// For each reel, the three symbols at rows -1 to 1 are detached and placed at
				// their former parent's world position. Each gets a gravity-free rigidbody, a box
				// collider, and a child sprite of the same name turned 180 degrees about Y.
				foreach (ReelGameObject rgo in rgoList)
				{
					for (int iSymbol = -1; iSymbol < 2; ++iSymbol)
					{

						SpriteGameObject	sgo				= rgo.GetGameObjectAtIndex(iSymbol, string.Empty);
						Debug.LogWarning("sgo index = " + sgoIndex++);


						GameObject	origParent	= sgo.gameObject.transform.parent.gameObject;
						sgo.gameObject.transform.parent		= null;
						sgo.gameObject.transform.position	= Vector3.zero;
						sgo.gameObject.transform.localPosition = Vector3.zero;
						sgo.gameObject.transform.position	= origParent.transform.position;

						// Add the rigidbody and collider
						Rigidbody		rb		= sgo.gameObject.AddComponent<Rigidbody>();
						rb.useGravity			= false;

						BoxCollider		box		= sgo.gameObject.AddComponent<BoxCollider>();
						box.center				= Vector3.zero;
						box.size				= new Vector3(208, 180, 40);

						SpriteGameObject	target	=
							SpriteGameObject.CreateSpriteGameObject(sgo.name, Vector3.zero, false);
						target.Flags			= SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center;
						target.transform.parent	= sgo.transform;
						target.transform.localPosition		= Vector3.zero;
						target.transform.localRotation		= Quaternion.Euler(0, 180, 0);
						ownedSymbolList.Add(new KeyValuePair<SpriteGameObject, GameObject>(sgo, origParent));
					}
				}

				bonusSource.Play();
				stateWait			= 3.0f;
				saveState			= EGameState.EGS_BONUS_INIT;
			}
			else if (credits > 0)
			{
				int			i = 0;
				foreach (ReelGameObject rgo in rgoList)
				{
					rgo.PlaySymbolAnimation(0, string.Empty);
					++i;
					// Stops after matchLen reels, so with 3 only the first three reels animate.
					if (i > matchLen - 1)
					{
						break;
					}
				}

				Debug.Log("CYCLING!");

				// Cycling lasts five seconds unless the button is pressed first.
				stateWait			= 5.0f;
				saveState			= EGameState.EGS_CYCLING;
				// Set the button in so we'll know if stop was pressed
				buttonOut			= false;
			}
		}

		return saveState;
	}

	private void	ResetSymbolAnimations()
	{
		foreach (ReelGameObject rgo in rgoList)
		{
			rgo.ResetSymbolAnimation(0, true, false);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		switch (state)
		{
		case EGameState.EGS_READY:
			break;

		case EGameState.EGS_SPINNING:
			if (ReadyToSpin() == true)
			{
				state				= EGameState.EGS_EVAL;
				stateWait			= 1.0f;
			}
			break;

		case EGameState.EGS_CYCLING:
			stateWait	-= Time.deltaTime;
			if (stateWait < 0 || buttonOut == true)
			{
				state				= EGameState.EGS_CYCLING_END;
			}
			break;

		case EGameState.EGS_CYCLING_END:
			ResetSymbolAnimations();
			state				= EGameState.EGS_READY;
			break;

		case EGameState.EGS_EVAL:
			Debug.LogWarning("In EGameState.EGS_EVAL");
			state				= Evaluate();
			break;
		
		// Stop is called every frame of the 3 s wait that Evaluate set.
		case EGameState.EGS_BONUS_INIT:
			// Turn off the sound
			ambientSource.Stop();

			stateWait			-= Time.deltaTime;
			if (stateWait < 0)
			{
				state			= EGameState.EGS_BONUS_CLEANUP;
			}
			break;

		case EGameState.EGS_BONUS:
			state				= EGameState.EGS_BONUS_CLEANUP;
			break;

		case EGameState.EGS_BONUS_CLEANUP:
			// Symbols are restored before the state returns to ready, so the next spin sees each
			// one back under its reel.
			RestoreSymbols();
			state				= EGameState.EGS_READY;
			// Turn on background sound
			bonusTrackSource.Stop();
			ambientSource.Play();
			break;
		}

		// Will give us the frame rate in an easy to read string.
		++frameCount;
		curTime += Time.deltaTime * 1;
		// fps is frames divided by elapsed time over a window just over one second. For example,
		// 120 frames in 1.01 s gives about 118.8.
		if (curTime > updateTimeInterval)
		{
			fps = frameCount / curTime;
			fpsString = "fps:" + fps;
			frameCount = 0;
			curTime = 0.0f;
		}

	}

	private void	RestoreSymbols()
	{
		foreach (KeyValuePair<SpriteGameObject, GameObject> p in ownedSymbolList)
		{
			// Child 0 is taken as the turned sprite added in Evaluate. It is unparented before
			// DestroyImmediate.
			GameObject	temp		= p.Key.transform.GetChild(0).gameObject;
			if (temp != null)
			{
				temp.transform.parent	= null;
				DestroyImmediate(temp);
			}

			Debug.Log("CLEANUP!" + p.Key.name + "," + p.Value.name +
				" ownedSymbolList.Count=" + ownedSymbolList.Count);


			// Get rid of the collider
			BoxCollider		box		= p.Key.GetComponent<BoxCollider>();
			if (box)
			{
				DestroyImmediate(box);
			}

			// Get rid of the rigidbody
			Rigidbody		rb		= p.Key.GetComponent<Rigidbody>();
			if (rb)
			{
				DestroyImmediate(rb);
			}


			// Reparents the symbol to its saved holder and resets local position and rotation,
			// which undoes the detach done in Evaluate.
			p.Key.transform.parent		= p.Value.transform;
			p.Key.transform.localPosition	= Vector3.zero;
			p.Key.transform.localRotation	= Quaternion.identity;
		}

		// Clearing the list stops the next bonus from restoring these symbols a second time.
		ownedSymbolList.Clear();
	}

	/// <summary>
	/// Determines if is ready to spin.
	/// </summary>
	/// <returns><c>true</c> if is ready to spin; otherwise, <c>false</c>.</returns>
	private	bool ReadyToSpin()
	{
		bool	isReady			= true;
		foreach (ReelGameObject rgo in rgoList)
		{
			// DonePresentingResults is called on every reel. Once any reel reports not ready, &&
			// skips ReadyToSpin on the rest.
			rgo.DonePresentingResults();

			isReady				= isReady && rgo.ReadyToSpin();
		}
		return isReady;
	}

	private bool	ReadyToSkillStop()
	{
		bool	isReady			= true;
		foreach (ReelGameObject rgo in rgoList)
		{
			isReady				= isReady && rgo.ReadyToSkillStop();
		}
		return isReady;
	}

	private void Spin()
	{
		if (ReadyToSpin())
		{
			Debug.LogError("OK");
			float	interval				= 0.0f;
			float	add						= 0.15f;

			// default stops
			int[]	stopAt					= new int[]{
				0, 0, 0, 0, 0
			};

			// Indexes the first five reels, so Start must have found at least five.
			for (int i = 0; i < 5; ++i)
			{
				stopAt[i] = UnityEngine.Random.Range(0, rgoList[i].spriteArray.Length);
			}


			// The int form of Random.Range excludes 100, so values 51 to 99 take a combos row: 49
			// chances in 100.
			if (UnityEngine.Random.Range(0, 100) > 50)
			{
				int		comboRow = UnityEngine.Random.Range(0, combos.GetLength(0));
				for(int i = 0; i < 5; ++i)
				{
					stopAt[i]					= combos[comboRow, i];
				}
			}

			int			index					= 0;
			foreach (ReelGameObject rgo in rgoList)
			{
				Debug.LogError("OK.");
				int		stopInd					= stopAt[index++];
				// Each reel starts 0.15 s after the previous one, giving delays of 0, 0.15, 0.3,
				// 0.45 and 0.6 s.
				rgo.Spin(stopInd, interval, 1.2f, false);
				interval						+= add;
			}
			PlayRandomSpinSound();

			state = EGameState.EGS_SPINNING;
		}
		else if (ReadyToSkillStop())
		{
			// Reels that are still moving are skill-stopped when every one of them allows it.
			foreach (ReelGameObject rgo in rgoList)
			{
				Debug.LogError("SS.");
				rgo.SkillStop();
			}
		}
	}

	void OnGUI()
	{
		GUI.Label(labelRect, fpsString);

		// The built-in button is drawn only when no ButtonScript is assigned, and is hidden during
		// EGS_BONUS.
		if (spinButton == null)
		{
			GUI.Label(labelRect, fpsString);
		
			if (state != EGameState.EGS_BONUS && GUI.Button(butRect, "Spin!"))
			{
				buttonOut						= true;
				if (state == EGameState.EGS_READY || state == EGameState.EGS_SPINNING)
				{
					Spin();
				}
			}
		}
	}
}
