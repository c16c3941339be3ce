/*
 * Holds one winning payline: its line index, the bet on that line and the Pays entry it matched.
 * All three are set once in the constructor.
 */
using UnityEngine;

// a payout winner.
public class LinePayWin {
	private int   lineIndex;
	private long  lineBet;
	private Pays  pay;

	public LinePayWin( int lineIndex, long lineBet, Pays pay ) {
		this.lineIndex = lineIndex;
		this.lineBet = lineBet;
		this.pay = pay;
	}

	public Pays Pay {
		get {
			return pay;
		}
	}

	public int LineIndex {
		get {
			return( lineIndex );
		}
	}

	public long LineBet {
		get {
			return lineBet;
		}
	}
}
