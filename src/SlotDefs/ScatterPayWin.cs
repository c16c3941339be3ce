/*
 * Records one scatter result: the rule it satisfied, how many symbols matched, whether the
 * required last-reel symbol was present, the bet, and the strip indices and offsets where the
 * matches were found.
 */
using UnityEngine;

public class ScatterPayWin {
	private ScatterPay scatterPay;
	private int        numSymbolsMatched;
	private bool       requiredLastSymbolMatched;
	private long       lineBet;
	private int[]      stripIndices;
	private int[]      stripOffsets;

	/// <summary>
	/// The index and offset arrays are kept by reference, so the caller must not reuse them for
	/// another win.
	/// </summary>
	public ScatterPayWin( ScatterPay sp, int numMatched, bool lastSymbolMatched, long lineBet, int[] stripIndices, int[] stripOffsets ) {
		scatterPay = sp;
		numSymbolsMatched = numMatched;
		requiredLastSymbolMatched = lastSymbolMatched;
		this.stripIndices = stripIndices;
		this.stripOffsets = stripOffsets;
		this.lineBet = lineBet;
	}

	public ScatterPay ScatterPay { get { return( scatterPay ); } }
	public bool RequiredLastSymbolMatched { get { return( requiredLastSymbolMatched ); } }
	public int NumSymbolsMatched { get { return( numSymbolsMatched ); } }
	public int[] StripIndices { get { return( stripIndices ); } }
	public int[] StripOffsets { get { return( stripOffsets ); } }
	public long LineBet { get { return( lineBet ); } }
}
