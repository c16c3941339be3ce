/*
 * Describes one payout entry: the amount, a bonus name, the symbol sequence that must match and an
 * optional line definition index. Only the line definition index can be changed after
 * construction.
 */
using UnityEngine;

// this class stores winning payouts for side bet games
public class Pays {
	private int pay;
	private string bonus;
	private int   lineDefIndex;
	private ESymbols[] match;

	public Pays( int amt, string bonus, ESymbols[] vals, int lineDefIndex ) {
		this.pay   = amt;
		this.bonus = bonus;
		this.match = vals;
		this.lineDefIndex = lineDefIndex;
	}

	/// <summary>
	/// lineDefIndex keeps its default of 0 here.
	/// </summary>
	public Pays( int amt, string bonus, ESymbols[] vals ) {
		this.pay   = amt;
		this.bonus = bonus;
		this.match = vals;
	}

	/// <summary>
	/// Sets bonus to an empty string, so Bonus is never null from this constructor.
	/// </summary>
	public Pays( int amt, ESymbols[] vals ) {
		this.pay   = amt;
		this.match = vals;
		this.bonus = string.Empty;
	}

	public int Pay {
		get { return( pay ); }
	}

	public string Bonus {
		get { return( bonus ); }
	}

	/// <summary>
	/// Returns the array passed to the constructor, so changes to it affect this entry.
	/// </summary>
	public ESymbols[] Match {
		get { return( match ); }
	}

	public int LineDefIndex {
		get { return( lineDefIndex ); }
		set { lineDefIndex = value; }
	}
}
