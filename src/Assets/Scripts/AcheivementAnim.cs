/*
 * Shows one achievement banner after a delay, plays a sound and the object's Animation, and can
 * start a coin drop. It then hides every banner renderer once the animation has stopped and a
 * fixed show time has run out. ShowAchievement only sets the timers, and Update does the firing
 * and the hiding. The public playing flag tells callers when the object can be used again.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AcheivementAnim : MonoBehaviour {

	/// <summary>
	/// Stays -1 until ShowAchievement sets an index, and ShowBanners reads it only after that.
	/// </summary>
	int idxToShow = -1;
	public bool playing ;
	double showTime;
	double delayTime;
	bool  delayedFire;
	double coinDropTime;
	public CoinDumper coinDumper;
	AudioSource audioS;
	
	public AudioClip soundEffect;
	public GameObject[] achieveArr;
	public GameObject bigWin ;
	public GameObject achieveBanner ; 
	public GameObject biggestWin ;

	void Awake()
	{
		audioS = gameObject.GetComponent<AudioSource>();
		audioS.clip = soundEffect;
		playing = false;
		delayTime = 0f;
		delayedFire = false;
		Hide();
	}

	void Hide()
	{
		foreach (GameObject ob in achieveArr)
		{
			ob.GetComponent<Renderer>().enabled = false;
		}
		if (bigWin) {
			bigWin.GetComponent<Renderer> ().enabled = false;
		}
		if (biggestWin) {
			biggestWin.GetComponent<Renderer> ().enabled = false;
		}
		if (achieveBanner) {
			achieveBanner.GetComponent<Renderer> ().enabled = false;
		}
	}

	// Use this for initialization
	void Start () {

	}

	public void ShowAchievement(int idx, double timeDelay,double coinDropTime)
	{

		this.coinDropTime = coinDropTime;
		delayTime = timeDelay;
		delayedFire = true;
		// Update counts this down only once the delay has fired, so the banner stays up for at
		// least 3.25 seconds after Go.
		showTime = 3.25;
		idxToShow = idx ;
		playing = true;

	}

	void ShowBanners()
	{
		if (idxToShow == (int) BonusTypes.EBonus_BigWin) {
			bigWin.GetComponent<Renderer>().enabled = true;
		}
		else if (idxToShow == (int) BonusTypes.EBonus_BiggestWin) {
			biggestWin.GetComponent<Renderer>().enabled = true;
		} else {

			// Any index other than the two big-win values indexes achieveArr directly, so it must
			// be within the array's range.
			achieveArr[idxToShow].GetComponent<Renderer>().enabled = true;
		}
	}

	void Go()
	{
		audioS.Play();
		ShowBanners();

		// The generic banner is added only when neither big-win renderer is on, or when either
		// big-win object is unassigned.
		if (bigWin == null || biggestWin == null || (biggestWin.GetComponent<Renderer> ().enabled == false && bigWin.GetComponent<Renderer> ().enabled == false))
		{
			if (achieveBanner) {
				achieveBanner.GetComponent<Renderer> ().enabled = true;
			}
		}
		gameObject.GetComponent<Animation>().Play();

		DropCoins (coinDropTime);

	}
	public void DropCoins(double time)
	{
		if (coinDumper && time > 0) {
			coinDumper.DumpCoins (time);
		}
	}
	public void StopCoins()
	{
		if (coinDumper) {
			coinDumper.StopCoins();
		}
	}
	// Update is called once per frame
	void Update () {

		if (delayedFire) {

			// The check comes before the decrement, so a zero delay fires on the first Update
			// after ShowAchievement.
			if (delayTime <= 0)
			{
				Go();
				delayedFire = false;
			}
			delayTime -= Time.deltaTime;
		}
		else if (playing || showTime > 0)
		{
			// Hiding needs both the animation to be finished and the show time to be spent,
			// whichever comes last.
			if ( gameObject.GetComponent<Animation>().isPlaying == false && showTime <= 0)
			{
				playing = false;
				Hide();
			}
			showTime -= Time.deltaTime;
		}
	}

}
