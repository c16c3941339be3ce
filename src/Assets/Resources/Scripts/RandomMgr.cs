/*
 * Makes a CALRERARandom generator available as a scene component, which other scripts locate with
 * FindMgr to draw integers or weighted choices. Awake loads its three seeds from the PlayerPrefs
 * keys SEED1 to SEED3 when SEED1 exists, and SaveSeeds writes them back. While allowTumble is set,
 * Update discards one value every 0.2 s, so the values drawn depend on how long the game has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RandomMgr : MonoBehaviour {

	public TextMesh debugText;

	private CALRERARandom	rgen;
	private float		countDown;

	public bool			allowTumble = true;

	public static RandomMgr FindMgr()
	{
		RandomMgr result = FindObjectOfType(typeof(RandomMgr)) as RandomMgr;

		return result;
	}

	void Awake()
	{
		rgen = new CALRERARandom();

		if (PlayerPrefs.HasKey("SEED1"))
		{
			// PlayerPrefs stores only int, so each seed round-trips through an int cast.
			uint	one		= (uint)PlayerPrefs.GetInt("SEED1");
			uint	two		= (uint)PlayerPrefs.GetInt("SEED2");
			uint	three	= (uint)PlayerPrefs.GetInt("SEED3");

			rgen.InitSeeds(one, two, three);
		}

		countDown = 0.2f;
	}

	public void	SeedFromString(string seedString)
	{
		rgen.InitSeedsFromString(seedString);
	}

	// Use this for initialization
	void Start () {
	}

	IEnumerator	DayTumbler()
	{
		yield return new WaitForSeconds(3);

		int	day = 0;
		while (day < 30)
		{
			float	timeStart	= Time.time;
			// Each pass makes 432,000 iterations of ten draws, which is 4,320,000 values, and then
			// logs the time taken.
			for (int i = 0; i < 12 * 60 * 60 * 10; ++i)		
			{
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
				rgen.GetRand();
			}
			float	timeEnd		= Time.time - timeStart;
			Debug.Log("Took " + timeEnd + " seconds to complete");
			yield return new WaitForSeconds(1);
			++day;
		}
	}
		  

	public uint GetRand()
	{
		return rgen.GetRand();
	}

	public int GetRange(int low, int high)
	{
		return rgen.Range(low, high);
	}

	public struct SWeightValue
	{
		private readonly int		val;
		private readonly int		weightStart;
		private readonly int		weight;

		public SWeightValue(int val, int weight)
		{
			this.val			= val;
			this.weight			= weight;
			this.weightStart	= 0;
		}

		public SWeightValue(int val, int weight, int weightStart)
		{
			this.val			= val;
			this.weight			= weight;
			this.weightStart	= weightStart;
		}

		public int		Val		{ get { return this.val; } }
		public int		Weight	{ get { return this.weight; } }
		public int		WeightStart { get { return this.weightStart; } }
	}

	public struct SWeightedList
	{
		private int								totalWeight;
		private List<SWeightValue>				weightedList;

		public SWeightedList(SWeightValue[] weights)
		{
			totalWeight			= 0;
			weightedList		= new List<SWeightValue>();

			foreach (SWeightValue wv in weights)
			{
				// WeightStart is the sum of all earlier weights. Weights 5, 3 and 2 give starts 0,
				// 5 and 8 and a total of 10.
				SWeightValue	toAdd	= new SWeightValue(wv.Val, wv.Weight, totalWeight);
				totalWeight				+= wv.Weight;

				weightedList.Add(toAdd);
			}
		}

		public int TotalWeight	{ get { return this.totalWeight; } }

		public List<SWeightValue>	WeightedList	{ get { return this.weightedList; } }
	}

	/// <summary>
	/// Gets the random value from the weights specified
	/// </summary>
	/// <returns>Random value.</returns>
	/// <param name="swl">Swl.</param>
	public int ValueFromWeighted(SWeightedList swl)
	{
		int	randomVal	= GetRange(0, swl.TotalWeight);

		// Returns the first entry whose successor starts above the drawn value. Example with
		// starts 0, 5 and 8: a 6 is below 8, so the second value is chosen. A 9 passes every test
		// and falls through to the last entry.
		for (int index = 0; index < swl.WeightedList.Count - 1; ++index)
		{
			if (randomVal < swl.WeightedList[index + 1].WeightStart)
			{
				return swl.WeightedList[index].Val;
			}
		}

		return swl.WeightedList[swl.WeightedList.Count - 1].Val;
	}

	public void	SaveSeeds()
	{
		uint	one		= rgen.Seeds[0];
		uint	two		= rgen.Seeds[1];
		uint	three	= rgen.Seeds[2];

		PlayerPrefs.SetInt("SEED1", (int)one);
		PlayerPrefs.SetInt("SEED2", (int)two);
		PlayerPrefs.SetInt("SEED3", (int)three);
	}

	// Update is called once per frame
	void Update () {

		if (allowTumble)
		{
			countDown -= Time.deltaTime;
			if (countDown < 0.0f)
			{
				rgen.GetRand();
				countDown = 0.2f;
			}
		}
	}
}
