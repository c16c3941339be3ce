/*
 * Describes one scatter-pay rule: which symbol to count, a symbol needed on the last reel, the
 * allowed count range, the pay, a bonus name and whether the matches must be adjacent. All of
 * these are read-only once built.
 */
using UnityEngine;

public class ScatterPay {
	private ESymbols  matchedSymbol;
	private ESymbols  requiredLastReelSymbol;
	private int       minMatchLen;
	private int       maxMatchLen;
	private int       pay;
	private string    bonusName;
	private bool      adjacent;

	/// <summary>
	/// The argument order differs from the field order: the required last-reel symbol comes second,
	/// and adjacent defaults to false.
	/// </summary>
	public ScatterPay( ESymbols scatterSymbol, ESymbols requiredLastSymbol, int minToMatch, int maxToMatch, int pay, string bonusName, bool adjacent = false ) {
		matchedSymbol = scatterSymbol;
		minMatchLen = minToMatch;
		maxMatchLen = maxToMatch;
		this.pay = pay;
		this.bonusName = bonusName;
		requiredLastReelSymbol = requiredLastSymbol;
		this.adjacent = adjacent;
	}

	public ESymbols MatchedSymbol { get{ return( matchedSymbol ); } }
	public ESymbols RequiredLastSymbol { get{ return( requiredLastReelSymbol ); } }
	public int MinMatchLen { get{ return( minMatchLen ); } }
	public int MaxMatchLen { get{ return( maxMatchLen ); } }
	public int Pay { get{ return( pay ); } }
	public string BonusName { get{ return( bonusName ); } }
	public bool Adjacent { get{ return( adjacent ); } }
}
