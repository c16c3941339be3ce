/*
 * Manages a fixed pool of AcheivementAnim objects. Each ShowAchievement takes one from a queue and
 * delays its start by 1.5 seconds for each object already active. Update puts objects back in the
 * queue once their playing flag goes false. Coin calls always go through the first pool entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AchievementController : MonoBehaviour {

	const float kDelayBetweenAchievements = 1.5f; //time in seconds between achievment popups
	public AcheivementAnim[] achievementObjects ;
	Queue<AcheivementAnim> obQ;
	List<AcheivementAnim> activeObList;

	void Awake()
	{
		obQ = new Queue<AcheivementAnim>();

		activeObList = new List<AcheivementAnim>();

		foreach (AcheivementAnim ac in achievementObjects)
		{
			obQ.Enqueue(ac);
		}
	}

	void Start () {
	}

	public void StopCoins()
	{
		// Needs at least one entry in achievementObjects.
		achievementObjects[0].StopCoins();
	}

	public void DropCoins(double time)
	{
		achievementObjects[0].DropCoins(time);
	}

	public void ShowAchievement(int idx,double coinDropTime,bool delayBetween = true)
	{
		// When every pool object is busy, the request is dropped without notice.
		if (obQ.Count > 0)
		{
			// achievements will show in a queued manner - delayed based on achievements currently onscreen
			double delayAmt = delayBetween ? kDelayBetweenAchievements * activeObList.Count : 0.0f;
			AcheivementAnim ob = obQ.Dequeue();
			ob.ShowAchievement(idx,delayAmt,coinDropTime);
			activeObList.Add(ob);
		}
	}

	public void ShowBigWin(double coinDropTime, bool delayBetween = true)
	{
		ShowAchievement((int) BonusTypes.EBonus_BigWin, coinDropTime, delayBetween);
	}

	public void ShowBiggestWin(double coinDropTime, bool delayBetween = true)
	{
		ShowAchievement((int) BonusTypes.EBonus_BiggestWin, coinDropTime, delayBetween);
	}

	void Update () {

		if (activeObList.Count > 0)
		{
			// Finished objects are collected first because removing from activeObList inside its
			// own foreach would throw.
			List<AcheivementAnim> removeList = new List<AcheivementAnim>();
			
			foreach (AcheivementAnim ac in activeObList)
			{
				if (ac.playing == false)
				{
					removeList.Add(ac);
				}
			}
			if (removeList.Count > 0)
			{
				foreach (AcheivementAnim rac in removeList)
				{
					activeObList.Remove(rac);
					// Returned objects go to the back of the queue, so the pool is used in
					// rotation.
					obQ.Enqueue(rac);
				}
			}
		}
	}
}
