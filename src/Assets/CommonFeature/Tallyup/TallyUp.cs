/*
 * Counts a displayed score up toward a target over time. The score is drawn either as a CustomFont
 * number object parented to this transform or, when no font is set, as TextMesh text.
 * SetDesiredScore sets the target and rate and starts the looping sound. Update then advances a
 * float accumulator each frame, rounds it into curScore, and on reaching the target plays the end
 * clip and sends "Tallyed" to every listener. EndTallyup, a click, or hiding jumps straight to the
 * target, while SetCurrentScore sets both values with no animation.
 */
using System.Collections.Generic;
using CALRERACommon;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TallyUp : MonoBehaviour
{
	public int curScore;
	public float curScoreF;
	public int desiredScore;
	public float unitsPerSecond;
	public bool tallyUpDone = true;
    private bool changed = false;
    private TextMesh tm;
    public CustomFont cf;
    private GameObject fontString;
    private List<GameObject> tallyUpListeners;
    
    public SoundMgr soundMgr;
    public AudioClip tallyLoop;
    public AudioClip tallyEnd;
    
    private bool visible;

    /// <summary>
    /// TextMesh character size taken in Awake and used as full size when long text is shrunk in
    /// UpdateTally.
    /// </summary>
    private float baseFontCharSize = 0;

    public void AddListener(GameObject go)
    {
        tallyUpListeners.Add(go);
    }

    void Awake()
    {
		if (soundMgr == null)
		{
			soundMgr = FindObjectOfType(typeof(SoundMgr)) as SoundMgr;
		}
    	tallyUpListeners = new List<GameObject>();
    	tm = gameObject.GetComponent<TextMesh>();
    	curScore = 0;
    	SetScore(curScore);
		baseFontCharSize = cf == null ? tm.characterSize : 1.0f;

    	// Hiding calls EndTallyup, which sets changed, so the first Update redraws even when there
    	// is no gap to count.
    	Visible = false;
    }


    private void SetScore(int score)
    {
    	if (cf != null)
    	{
    		if (fontString)
    		{
    			cf.DeleteNum(fontString);
				fontString = null;
    		}
			if (Visible)
			{
				fontString = cf.CreateNum(score, false, 1f, CustomFont.EFontAlign.efa_center);
				fontString.transform.parent = this.gameObject.transform;
				fontString.transform.localPosition = Vector3.zero;
			}
    	}
    	else
		{
			if (tm != null)
				tm.text = curScore.ToString();
		}
    }
	void Start ()
	{
	}


    public void SetCurrentScore(int newAmount)
    {
        this.curScore = newAmount;
        this.desiredScore = newAmount;
        this.curScoreF = curScore;
        this.tallyUpDone = true;
        this.changed = true;
    }

	public bool Visible
	{
		get { return visible; }
		set
		{
			visible = value;
			if (fontString)
			{
				cf.DeleteNum(fontString);
			}
			if (visible)
			{
				SetScore(curScore);
			}
			else
			{
				EndTallyup();
			}
			
		}
	}

    public void SetDesiredScore(int newAmount, float numSeconds)
    {
    	desiredScore = newAmount;
    	curScoreF = curScore;
    	// Keeps the previous rate when numSeconds is zero or less, or when the target is not above
    	// curScore. For example, counting from 0 to 100 over 2 seconds gives 50 units per second.
    	float newUnitsPerSecond = unitsPerSecond;
		if (numSeconds > 0 && this.desiredScore > this.curScore)
		{
			newUnitsPerSecond = ((float)(this.desiredScore - this.curScore)) / numSeconds;
		}

    	unitsPerSecond = newUnitsPerSecond;
    	
    	if ( this.unitsPerSecond > 0 && newAmount > 0)
    	{
    		soundMgr.PlayClip(tallyLoop, true, 0.25f);
    	}
    	
		tallyUpDone = false;
    }

    public bool DoneTallying()
    {
    	return tallyUpDone;
    }

    public void EndTallyup()
    {
    	curScore = desiredScore;
    	curScoreF = curScore;
		changed = true;
    }

    private void NotifyListeners()
    {
    	foreach (GameObject go in tallyUpListeners)
    	{
    		go.SendMessage("Tallyed", this);
    	}
    }

    void Update ()
	{

		if ( desiredScore != curScore || changed)
		{
            // A lower target snaps down at once, with no sound and no listener call.
            if (desiredScore < curScore)
            {
                curScore = desiredScore;
                tallyUpDone = true;
            }
            else
            {
		        float inc = unitsPerSecond * Time.deltaTime;
				curScoreF += inc;
				curScore = Mathf.RoundToInt(curScoreF);
				// A redraw forced by changed with no gap also lands here, so listeners get
				// "Tallyed" again.
				if ( curScore >= desiredScore )
				{
                    curScore = desiredScore;
                    curScoreF = curScore;

					// EndTallyup leaves tallyUpDone false, so a skipped tally still stops the loop
					// and plays the end clip; SetCurrentScore sets it true and stays silent.
					if ( !tallyUpDone )
					{
						soundMgr.StopClip(tallyLoop);
						soundMgr.PlayClip(tallyEnd, false);
					}
					
                    tallyUpDone = true;
                    NotifyListeners();
                }
            }

			UpdateTally ();
			changed = false;
		}

	}

	private void UpdateTally()
	{
		SetScore(curScore);
		if (cf == null)
		{
			// Text longer than 12 characters shrinks by 10% per extra character, floored at half
			// size: 15 characters gives 0.7 and 20 gives 0.5.
			int extraD = tm.text.Length - 12;
			if (extraD > 0)
			{
				float newscale = 1f - (0.1f * extraD);
				if (newscale < 0.5f)
					newscale = 0.5f;
				tm.characterSize = baseFontCharSize * newscale;
			}
			else
			{
				tm.characterSize = baseFontCharSize;
			}
		}
	}

	void OnMouseUp()
	{
		changed = true;
		EndTallyup();
	}
}
