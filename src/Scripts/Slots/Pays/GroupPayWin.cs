/*
 * Groups several line wins into one payout, together with the wild positions that add multipliers,
 * a game-specific multiplier and a line-pattern multiplier. The total Multiplier is the special
 * multiplier times every wild multiplier; LineMultiplier is kept apart from it. Positions are
 * (int,int) pairs used as dictionary and set keys.
 */
using UnityEngine;
using System.Collections.Generic;

// a payout winner.
public class GroupPayWin {
	// set if multiline payout has wilds
	Dictionary<KeyValuePair<int,int>,int>  wildMultiplierPositionDict;
	HashSet<KeyValuePair<int,int>> symbolPositionsToAnimate;
	List<LinePayWin>  linePayGroupList;
	int               lineMultiplier;
	int               specialMultiplier;

	/// <summary>
	/// lineMultiplier defaults to the number of line wins. The other constructor takes it
	/// explicitly.
	/// </summary>
	public GroupPayWin( List<LinePayWin> linePayWins ) {
		linePayGroupList = linePayWins;
		wildMultiplierPositionDict = new Dictionary<KeyValuePair<int,int>,int>();
		symbolPositionsToAnimate = new HashSet<KeyValuePair<int, int>>();
		specialMultiplier = 1;
		lineMultiplier = linePayWins.Count;
	}

	public GroupPayWin( List<LinePayWin> linePayWins, int lineMult ) {
		linePayGroupList = linePayWins;
		wildMultiplierPositionDict = new Dictionary<KeyValuePair<int,int>,int>();
		symbolPositionsToAnimate = new HashSet<KeyValuePair<int, int>>();
		specialMultiplier = 1;
		lineMultiplier = lineMult;
	}

	/// <summary>
	/// A position already recorded keeps its first multiplier, and later ones for that position are
	/// ignored.
	/// </summary>
	public void AddWild( KeyValuePair<int,int> wildPos, int multiplier ) {
		if ( !wildMultiplierPositionDict.ContainsKey( wildPos ) ) {
			wildMultiplierPositionDict[ wildPos ] = multiplier;
		}
	}
	/// <summary>
	/// Both lists are fresh copies from the same dictionary. Dictionary Keys and Values enumerate
	/// in matching order, so the entries at each index belong together.
	/// </summary>
	public List<KeyValuePair<int,int>> WildPositions { 
		get { 
			List<KeyValuePair<int,int>> l = new List<KeyValuePair<int,int>>();
			foreach ( KeyValuePair<int,int> kvp in wildMultiplierPositionDict.Keys ) {
				l.Add( kvp );
			}
			return( l );
		} 
	}
	public List<int> WildMultipliers { 
		get {
			List<int> l = new List<int>();
			foreach ( int m in wildMultiplierPositionDict.Values ) {
				l.Add( m );
			}
			return( l );
		}
	}

	public List<LinePayWin> LinePayWinList {
		get { return( linePayGroupList ); }
	}

	/// <summary>
	/// With a special multiplier of 2 and wilds of 3 and 2 this gives 12. With no wilds it is just
	/// the special multiplier.
	/// </summary>
	public int Multiplier { 
		get {
			int mult = specialMultiplier;
			foreach ( KeyValuePair<KeyValuePair<int,int>,int> kvp in wildMultiplierPositionDict ) {
				mult *= kvp.Value;
			}
			return( mult );
		}
	}

	public int SpecialMultiplier {	// gets game-dependent multiplier. do not use multipliers from wild spots.
		get { return( specialMultiplier ); }
		set { specialMultiplier = value; }
	}

	public int LineMultiplier {	// number of line patterns represented here. 720 line = 12*6 = 2 line multiplier, etc.
		get { return( lineMultiplier ); }
		set { lineMultiplier = value; }
	}

	public HashSet<KeyValuePair<int,int>> SymbolPositionsToAnimate {
		get { return symbolPositionsToAnimate; }
		set { symbolPositionsToAnimate = value; }
	}
}
