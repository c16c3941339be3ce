/*
 * Test helpers. When doit is set true, Update logs every loaded Material once and clears the flag.
 * PlayGame is a simulation loop: each iteration charges 25 coin-in, evaluates five random stops at
 * a fixed bet, and adds line pays plus qualifying scatter pays into the public tally fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class testCode : MonoBehaviour 
{
	public bool doit = false;
	public RandomMgr rng;
	
	public int coinIn = 0;
	public int winAmt = 0;
	public int winCount = 0;
	public int gamesPlayed = 0;
	public int bonusTriggered = 0;
	public float take = 0;
	public float winPercentage = 0;
	public float winPercentageRecip = 0;
	public float bonusPercentage = 0;
	public float bonusPercentageRecip = 0;
	
	public Evaluator ev;

	int[] NUM_STOPS;


	public void Start()
	{
	}




		
	void PlayGame(int numIterations)
	{
		for(int i = 0; i < numIterations; i++)
		{
			gamesPlayed++;
			coinIn += 25;
			
			List<int> stops = new List<int>();
			for(int j = 0; j < 5; j++)
			{
				// Each reel's stop is drawn from that reel's entry in NUM_STOPS.
				stops.Add(Random.Range(0,NUM_STOPS[j]));
			}
			
			ev.SetStopsAndBet(stops, 25, 1, 1);
			LinePayWin[] lpw = ev.GetLinePayWins();
			foreach (LinePayWin po in lpw)
			{
				winCount++;
				winAmt += po.Pay.Pay;
				Debug.LogWarning("win on line #" + po.LineIndex + " pay.amt = " + po.Pay.Pay);
			}
			
			ScatterPayWin[] spw = ev.GetScatterPayWins();
			foreach (ScatterPayWin spo in spw)
			{
				// Only scatter wins that reach the pay's minimum match length count as a triggered
				// bonus.
				if (spo.NumSymbolsMatched >= spo.ScatterPay.MinMatchLen)
				{
					bonusTriggered++;
					winAmt += spo.ScatterPay.Pay;
					Debug.LogError("Scatter Bonus Triggered <" + spo.ScatterPay.BonusName + "> length = " + spo.NumSymbolsMatched);
				}
			}
		}

	}
	
	public void Update()
	{
		if (doit)
		{
			// FindObjectsOfTypeAll also returns loaded assets that are not in the scene.
			Object[] Objects = Resources.FindObjectsOfTypeAll(typeof(Material));
			foreach (Object o in Objects)
			{
				Material m = o as Material;
				if (m)
				{
					Debug.LogError("DUMP: material " + m.name  + "," + m);
				}
			}
			// Cleared so the dump runs once per setting of the flag.
			doit = false;
		}
	}
}
