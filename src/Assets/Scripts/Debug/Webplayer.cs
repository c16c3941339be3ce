/*
 * Holds state for a debug web player. It keeps a session id, a time-out, text meshes for output, a
 * stack of per-spin credit snapshots and links to the base game and a random manager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Webplayer : MonoBehaviour 
{
	private const string cBaseURL = "http://www.gameserver.example";
	private const string cLocalBaseURL = "http://localhost:8888";
	
	public struct SSpinStat
	{
		public int curCredits;
		public int creditsPlayed;
		public int creditsWon;
		public int gamePlayed;
		public int amountWon;
		public int amountWonCash;
		
		/// <summary>
		/// Zeroes all six counters.
		/// </summary>
		public void Clear() 
		{ 
			curCredits = 0;
			creditsPlayed = 0;
			gamePlayed = 0;
			amountWon = 0;
			amountWonCash = 0;
			creditsWon = 0;
		}
	}
	
	public ReelControlFSM baseGame;
	private string kVal;
	
	private float timeOut = 1.0f;
	private string sessID = string.Empty;
	private string baseURL = string.Empty;

	public TextMesh sessionID;
	public TextMesh wwwOutput;

	/// <summary>
	/// The most recently pushed snapshot comes off first.
	/// </summary>
	Stack<SSpinStat> creditStack = new Stack<SSpinStat>();
	RandomMgr rng;
}
