/*
 * Holds the fixed game math as static tables and, when the component wakes, hands them to the two
 * reel controllers and to the wheel and pick bonus objects it finds in the scene. Reel strips are
 * arrays of symbol entries with five weights each, combined into a base set and a bonus set that
 * differ only on reels two and four. Weighted value tables are wrapped in RandomMgr.SWeightedList
 * objects and grouped into arrays that the bonus objects receive through SetMath. Tornado tables
 * go instead into a string-keyed dictionary that both reel controllers share.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity component with no per-frame work: its whole effect happens in Awake. The data it pushes
/// into the controllers and bonus objects is in place only after that Awake has run, so a consumer
/// that reads earlier sees whatever it held before.
/// </summary>
public class ConfigMath : MonoBehaviour
{
    /// <summary>
    /// One reel stop: a symbol name plus five weights. Because weights is an array, copying the
    /// struct copies only the reference, so copies share one array; a default-constructed value has
    /// a null weights array.
    /// </summary>
    public struct SSymbolNameWeights
    {
        /// <summary>
        /// Symbol identifier exactly as written in the tables below; the same name repeats many
        /// times on one strip.
        /// </summary>
        public string   	symName;
        /// <summary>
        /// Five entries when built by the constructor, in argument order i1 to i5; nothing here
        /// enforces that length for other writers. In every strip in this class the fifth value is
        /// at least 1, while rows such as 0,0,0,0,1 are non-zero only in that last slot.
        /// </summary>
        public int[]		weights;
		
		/// <summary>
		/// Allocates a new array on every call, so no two entries built this way share their
		/// weights.
		/// </summary>
		public SSymbolNameWeights(string name, int i1, int i2, int i3, int i4, int i5)
		{
			symName = name; weights = new int[]{i1, i2, i3, i4, i5};
		}
    };
	
    /// <summary>
    /// Reel controller for the base game. Awake gives it baseSNWDefs and the tornado dictionary; if
    /// it is left null, it is skipped without error.
    /// </summary>
    public ReelControlFSM               baseGame;
    /// <summary>
    /// Counterpart of baseGame for the bonus game. It receives bonusSNWDefs instead, together with
    /// the very same dictionary object.
    /// </summary>
    public ReelControlFSM               bonusGame;
    /// <summary>
    /// Overwritten in Awake by the first scene component implementing IWheel, or by null if there
    /// is none, so any value held before Awake does not survive.
    /// </summary>
    public IWheel						wheelBonusGame;
    /// <summary>
    /// Overwritten in Awake in the same way as wheelBonusGame, using the first scene component
    /// implementing IPick, or null.
    /// </summary>
    public IPick						pickBonusGame;

	/// <summary>
	/// Per-instance map from a string key to a static weighted list. It is filled once in
	/// CreateWeightedListDict and handed by reference to both reel controllers, so an entry added
	/// or removed through either controller is seen by the other.
	/// </summary>
	Dictionary<string, RandomMgr.SWeightedList>		weightedListDict	= new Dictionary<string, RandomMgr.SWeightedList>();

	/// <summary>
	/// Reel-one strip, used unchanged by both the base and the bonus set. As a static array it is a
	/// single object for the whole program, so a consumer that writes into it alters the strip for
	/// every game and every instance.
	/// </summary>
	private static     SSymbolNameWeights[]    	reel1_def   =
    {
        new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("9", 0,0,0,0,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("10", 0,0,0,0,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("10", 0,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("10", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("10", 0,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("q", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
    };
    /// <summary>
    /// Base reel-two strip with 85 entries. reel2_bonus_def keeps this symbol order and these first
    /// four weights entry for entry, and differs only in the fifth weight.
    /// </summary>
    private static     SSymbolNameWeights[]    	reel2_def   =
    {
        new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("k", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("q", 0,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,2),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("10", 0,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,0,1,1),
new SSymbolNameWeights("m", 0,1,0,0,1),
new SSymbolNameWeights("j", 0,1,0,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 0,1,1,1,1),
new SSymbolNameWeights("m", 1,0,0,0,1),
new SSymbolNameWeights("j", 1,1,0,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("q", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("9", 0,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,0,1,1),
new SSymbolNameWeights("m", 0,0,0,0,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
    };
    /// <summary>
    /// Reel-three strip, shared by the base and bonus sets. The "o" row with 0,1,0,0,2 is the only
    /// entry here whose fifth weight is above 1.
    /// </summary>
    private static     SSymbolNameWeights[]    	reel3_def   =
    {
        new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("q", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,1,0,0,2),
new SSymbolNameWeights("k", 0,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("k", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("k", 0,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
    };
    /// <summary>
    /// Base reel-four strip with 94 entries. reel4_bonus_def mirrors it entry for entry except in
    /// the fifth weight.
    /// </summary>
    private static     SSymbolNameWeights[]    	reel4_def   =
    {
        new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("m", 0,0,0,0,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("m", 0,0,0,0,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("10", 0,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("k", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
    };
    /// <summary>
    /// Reel-five strip, shared by both sets like reel1_def and reel3_def, so any change here
    /// affects base and bonus play alike.
    /// </summary>
    private static     SSymbolNameWeights[]    	reel5_def   =
    {
        new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 0,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("o", 0,0,0,0,1),
new SSymbolNameWeights("10", 0,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("b", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("d", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("10", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("q", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("w", 1,1,1,1,1),
new SSymbolNameWeights("k", 1,1,1,1,1),
new SSymbolNameWeights("c", 1,1,1,1,1),
new SSymbolNameWeights("9", 1,1,1,1,1),
new SSymbolNameWeights("j", 1,1,1,1,1),
new SSymbolNameWeights("g", 1,1,1,1,1),
    };
	/// <summary>
	/// Bonus version of reel2_def, with the same 85 symbols in the same order and the same first
	/// four weights. The fifth weight is 5, or 10 on two runs of rows, where reel2_def has 1 or 2.
	/// The run from the "q" row before the first "m" through the following "d" row gets 10.
	/// </summary>
	private static 	   SSymbolNameWeights[]    	reel2_bonus_def   =
	{
		new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("k", 0,1,1,1,5),
new SSymbolNameWeights("o", 0,0,0,0,5),
new SSymbolNameWeights("q", 0,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("o", 0,0,0,0,5),
new SSymbolNameWeights("10", 0,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("g", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,10),
new SSymbolNameWeights("9", 1,1,0,1,10),
new SSymbolNameWeights("m", 0,1,0,0,10),
new SSymbolNameWeights("j", 0,1,0,1,10),
new SSymbolNameWeights("q", 1,1,1,1,10),
new SSymbolNameWeights("c", 1,1,1,1,10),
new SSymbolNameWeights("9", 0,1,1,1,10),
new SSymbolNameWeights("m", 1,0,0,0,10),
new SSymbolNameWeights("j", 1,1,0,1,10),
new SSymbolNameWeights("d", 1,1,1,1,10),
new SSymbolNameWeights("q", 0,1,1,1,5),
new SSymbolNameWeights("o", 0,0,0,0,5),
new SSymbolNameWeights("9", 0,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,10),
new SSymbolNameWeights("10", 1,1,0,1,10),
new SSymbolNameWeights("m", 0,0,0,0,10),
new SSymbolNameWeights("j", 1,1,1,1,10),
new SSymbolNameWeights("d", 1,1,1,1,10),
new SSymbolNameWeights("d", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("g", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("d", 1,1,1,1,5),
	};
	/// <summary>
	/// Bonus version of reel4_def, with the same 94 symbols and first four weights. The fifth
	/// weight is 5, raised to 10 on two five-row runs that each contain one "m" entry.
	/// </summary>
	private static 	   SSymbolNameWeights[]    	reel4_bonus_def   =
	{
		new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("d", 1,1,1,1,5),
new SSymbolNameWeights("d", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("d", 1,1,1,1,10),
new SSymbolNameWeights("k", 1,1,1,1,10),
new SSymbolNameWeights("m", 0,0,0,0,10),
new SSymbolNameWeights("9", 1,1,1,1,10),
new SSymbolNameWeights("10", 1,1,1,1,10),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("d", 1,1,1,1,10),
new SSymbolNameWeights("k", 1,1,1,1,10),
new SSymbolNameWeights("m", 0,0,0,0,10),
new SSymbolNameWeights("9", 1,1,1,1,10),
new SSymbolNameWeights("g", 1,1,1,1,10),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("g", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("c", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("o", 0,0,0,0,5),
new SSymbolNameWeights("10", 0,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("b", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("10", 1,1,1,1,5),
new SSymbolNameWeights("k", 0,1,1,1,5),
new SSymbolNameWeights("o", 0,0,0,0,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("d", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
new SSymbolNameWeights("d", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("k", 1,1,1,1,5),
new SSymbolNameWeights("j", 1,1,1,1,5),
new SSymbolNameWeights("g", 1,1,1,1,5),
new SSymbolNameWeights("g", 1,1,1,1,5),
new SSymbolNameWeights("q", 1,1,1,1,5),
new SSymbolNameWeights("w", 1,1,1,1,5),
new SSymbolNameWeights("9", 1,1,1,1,5),
	};
    /// <summary>
    /// Base strip set, indexed by reel from 0 to 4. Static initializers run in textual order, so
    /// every strip referenced here must be declared above it. If a strip were moved below this
    /// array, its slot would hold null.
    /// </summary>
    static SSymbolNameWeights[][]  			baseSNWDefs =
	{
		reel1_def,
		reel2_def,
		reel3_def,
		reel4_def,
		reel5_def,
	};
    /// <summary>
    /// Same positions as baseSNWDefs, except that index 1 and index 3 point to the bonus strips.
    /// Indexes 0, 2 and 4 are the very same array objects as in the base set.
    /// </summary>
    static SSymbolNameWeights[][]         	bonusSNWDefs =          
    {
        reel1_def,
		reel2_bonus_def,
		reel3_def,
		reel4_bonus_def,
        reel5_def,
    };
	
	// Credits
	static int[]							wheelCreditAmounts			 = 	{10, 25, 10, 500, 10, 50, 5, 100, 10, 250};
	/// <summary>
	/// Weights for drawing a wheel credit value; each value from 5 to 500 also appears in
	/// wheelCreditAmounts. The weights total 283, so 500 carries 8 of 283, while 25 and 50 each
	/// carry 70 of 283.
	/// </summary>
	static RandomMgr.SWeightValue[]			wheelValWTable 		= 	{new RandomMgr.SWeightValue(5, 35), new RandomMgr.SWeightValue(10, 65), new RandomMgr.SWeightValue(25, 70), new RandomMgr.SWeightValue(50, 70), new RandomMgr.SWeightValue(100, 25), new RandomMgr.SWeightValue(250, 10), new RandomMgr.SWeightValue(500, 8)};
	/// <summary>
	/// Built once per program run during static initialization, after the array above it exists,
	/// and shared by every ConfigMath instance.
	/// </summary>
	static RandomMgr.SWeightedList			wheelValWTableList 	= 	new RandomMgr.SWeightedList(wheelValWTable);
	/// <summary>
	/// Second credit table, with weights totalling 207. The weight shifts toward large values: 100
	/// carries 75 of 207 here, against 25 of 283 in the first table.
	/// </summary>
	static RandomMgr.SWeightValue[]			wheelValWTable3		= 	{new RandomMgr.SWeightValue(5, 12), new RandomMgr.SWeightValue(10, 20), new RandomMgr.SWeightValue(25, 23), new RandomMgr.SWeightValue(50, 23), new RandomMgr.SWeightValue(100, 75), new RandomMgr.SWeightValue(250, 30), new RandomMgr.SWeightValue(500, 24)};
	static RandomMgr.SWeightedList			wheelValWTable3List	= 	new RandomMgr.SWeightedList(wheelValWTable3);
	/// <summary>
	/// Third credit table, with weights totalling 220. Here 100 alone carries 100 of 220, and 500
	/// carries 32 of 220.
	/// </summary>
	static RandomMgr.SWeightValue[]			wheelValWTable4		= 	{new RandomMgr.SWeightValue(5, 7), new RandomMgr.SWeightValue(10, 13), new RandomMgr.SWeightValue(25, 14), new RandomMgr.SWeightValue(50, 14), new RandomMgr.SWeightValue(100, 100), new RandomMgr.SWeightValue(250, 40), new RandomMgr.SWeightValue(500, 32)};
	static RandomMgr.SWeightedList			wheelValWTable4List	= 	new RandomMgr.SWeightedList(wheelValWTable4);
	
	/// <summary>
	/// Credit tables at index 0, 1 and 2, in the order unsuffixed, 3, 4, so the name suffix is not
	/// the index. The whole array goes to the wheel's SetMath.
	/// </summary>
	static RandomMgr.SWeightedList[]		wheelValWTableLists	= 	{wheelValWTableList, wheelValWTable3List, wheelValWTable4List};

	// Multipliers
	static int[]							wheelMultiplierAmounts=	 	{2, 25, 2, 10, 5, 15, 5, 10};
	/// <summary>
	/// Multiplier weights over 2, 5, 10, 15 and 25, the same values found in
	/// wheelMultiplierAmounts. The weights total 62, so 10 carries 25 of 62 and 25 carries 3 of 62.
	/// </summary>
	static RandomMgr.SWeightValue[]			wheelMultWTable		= 	{new RandomMgr.SWeightValue(2, 7), new RandomMgr.SWeightValue(5, 15), new RandomMgr.SWeightValue(10, 25), new RandomMgr.SWeightValue(15, 12), new RandomMgr.SWeightValue(25, 3)};
	static RandomMgr.SWeightedList			wheelMultWTableList = 	new RandomMgr.SWeightedList(wheelMultWTable);
	/// <summary>
	/// The total stays at 62, but weight moves from 2 and 5 onto 15, which now carries 24 of 62.
	/// </summary>
	static RandomMgr.SWeightValue[]			wheelMultWTable3		= 	{new RandomMgr.SWeightValue(2, 3), new RandomMgr.SWeightValue(5, 7), new RandomMgr.SWeightValue(10, 25), new RandomMgr.SWeightValue(15, 24), new RandomMgr.SWeightValue(25, 3)};
	static RandomMgr.SWeightedList			wheelMultWTable3List	= 	new RandomMgr.SWeightedList(wheelMultWTable3);
	/// <summary>
	/// Weights total 72; 15 leads with 36 of 72, and 2 drops to 2 of 72.
	/// </summary>
	static RandomMgr.SWeightValue[]			wheelMultWTable4		= 	{new RandomMgr.SWeightValue(2, 2), new RandomMgr.SWeightValue(5, 4), new RandomMgr.SWeightValue(10, 25), new RandomMgr.SWeightValue(15, 36), new RandomMgr.SWeightValue(25, 5)};
	static RandomMgr.SWeightedList			wheelMultWTable4List	= 	new RandomMgr.SWeightedList(wheelMultWTable4);

	/// <summary>
	/// Multiplier tables laid out in the same unsuffixed, 3, 4 order as wheelValWTableLists.
	/// </summary>
	static RandomMgr.SWeightedList[]		wheelMultWTableLists	= 	{wheelMultWTableList, wheelMultWTable3List, wheelMultWTable4List};
	
	/// <summary>
	/// Index 0 holds the ten credit amounts and index 1 the eight multiplier amounts. Both arrays
	/// repeat values: 10 appears four times among the credits, and 2, 5 and 10 each appear twice
	/// among the multipliers.
	/// </summary>
	static int[][]							wheelValues		=	{wheelCreditAmounts, wheelMultiplierAmounts};
	
	//*** PICK BONUS *****
	static RandomMgr.SWeightValue[]			pickLevel1Vals			= 	{new RandomMgr.SWeightValue(10, 25), new RandomMgr.SWeightValue(20, 50), new RandomMgr.SWeightValue(24, 5)};
	static RandomMgr.SWeightedList			pickLevel1ValsList		= 	new RandomMgr.SWeightedList(pickLevel1Vals);
	static RandomMgr.SWeightValue[]			pickLevel2Vals			= 	{new RandomMgr.SWeightValue(20, 25), new RandomMgr.SWeightValue(24, 50), new RandomMgr.SWeightValue(30, 15)};
	static RandomMgr.SWeightedList			pickLevel2ValsList		= 	new RandomMgr.SWeightedList(pickLevel2Vals);
	static RandomMgr.SWeightValue[]			pickLevel3Vals			= 	{new RandomMgr.SWeightValue(50, 25), new RandomMgr.SWeightValue(60, 50), new RandomMgr.SWeightValue(70, 15)};
	static RandomMgr.SWeightedList			pickLevel3ValsList		= 	new RandomMgr.SWeightedList(pickLevel3Vals);
	static RandomMgr.SWeightValue[]			pickLevel4Vals			= 	{new RandomMgr.SWeightValue(80, 25), new RandomMgr.SWeightValue(100, 50), new RandomMgr.SWeightValue(150, 5)};
	static RandomMgr.SWeightedList			pickLevel4ValsList		= 	new RandomMgr.SWeightedList(pickLevel4Vals);
	/// <summary>
	/// The four lists named dorothy, scarecrow, tinman and lion hold two values each, where the
	/// level lists above hold three.
	/// </summary>
	static RandomMgr.SWeightValue[]			dorothyVals				= 	{new RandomMgr.SWeightValue(50, 25), new RandomMgr.SWeightValue(60, 50)};
	static RandomMgr.SWeightedList			dorothyValsList			= 	new RandomMgr.SWeightedList(dorothyVals);
	static RandomMgr.SWeightValue[]			scarecrowVals			= 	{new RandomMgr.SWeightValue(60, 50), new RandomMgr.SWeightValue(70, 15)};
	static RandomMgr.SWeightedList			scarecrowValsList		= 	new RandomMgr.SWeightedList(scarecrowVals);
	static RandomMgr.SWeightValue[]			tinmanVals				= 	{new RandomMgr.SWeightValue(80, 50), new RandomMgr.SWeightValue(90, 15)};
	static RandomMgr.SWeightedList			tinmanValsList			= 	new RandomMgr.SWeightedList(tinmanVals);
	static RandomMgr.SWeightValue[]			lionVals				= 	{new RandomMgr.SWeightValue(100, 50), new RandomMgr.SWeightValue(150, 5)};
	static RandomMgr.SWeightedList			lionValsList			= 	new RandomMgr.SWeightedList(lionVals);
	/// <summary>
	/// Eight lists in a fixed order: the four level lists at index 0 to 3, then the four two-value
	/// lists at 4 to 7. pickLevelVals3BonusList and pickLevelVals4BonusList keep this order, so a
	/// slot index means the same list in all three sets.
	/// </summary>
	static RandomMgr.SWeightedList[]		pickLevelVals2BonusList	= 	{pickLevel1ValsList, pickLevel2ValsList, pickLevel3ValsList, pickLevel4ValsList, 
																		dorothyValsList, scarecrowValsList, tinmanValsList, lionValsList};
	
	/// <summary>
	/// Second pick set. Across all three sets only the values change; every weight matches its slot
	/// in the first set. For example, level 1 in the first set draws 10, 20 or 24 with weights 25,
	/// 50 and 5 (total 80), and here it draws 10, 20 or 30 with the same 25, 50 and 5.
	/// </summary>
	static RandomMgr.SWeightValue[]			pickLevel1Vals3			= 	{new RandomMgr.SWeightValue(10, 25), new RandomMgr.SWeightValue(20, 50), new RandomMgr.SWeightValue(30, 5)};
	static RandomMgr.SWeightedList			pickLevel1ValsList3		= 	new RandomMgr.SWeightedList(pickLevel1Vals3);
	static RandomMgr.SWeightValue[]			pickLevel2Vals3			= 	{new RandomMgr.SWeightValue(20, 25), new RandomMgr.SWeightValue(30, 50), new RandomMgr.SWeightValue(50, 15)};
	static RandomMgr.SWeightedList			pickLevel2ValsList3		= 	new RandomMgr.SWeightedList(pickLevel2Vals3);
	static RandomMgr.SWeightValue[]			pickLevel3Vals3			= 	{new RandomMgr.SWeightValue(70, 25), new RandomMgr.SWeightValue(80, 50), new RandomMgr.SWeightValue(100, 15)};
	static RandomMgr.SWeightedList			pickLevel3ValsList3		= 	new RandomMgr.SWeightedList(pickLevel3Vals3);
	static RandomMgr.SWeightValue[]			pickLevel4Vals3			= 	{new RandomMgr.SWeightValue(100, 25), new RandomMgr.SWeightValue(140, 50), new RandomMgr.SWeightValue(200, 5)};
	static RandomMgr.SWeightedList			pickLevel4ValsList3		= 	new RandomMgr.SWeightedList(pickLevel4Vals3);
	static RandomMgr.SWeightValue[]			dorothyVals3			= 	{new RandomMgr.SWeightValue(70, 25), new RandomMgr.SWeightValue(80, 50)};
	static RandomMgr.SWeightedList			dorothyValsList3		= 	new RandomMgr.SWeightedList(dorothyVals3);
	static RandomMgr.SWeightValue[]			scarecrowVals3			= 	{new RandomMgr.SWeightValue(80, 50), new RandomMgr.SWeightValue(90, 15)};
	static RandomMgr.SWeightedList			scarecrowValsList3		= 	new RandomMgr.SWeightedList(scarecrowVals3);
	static RandomMgr.SWeightValue[]			tinmanVals3				= 	{new RandomMgr.SWeightValue(100, 50), new RandomMgr.SWeightValue(110, 15)};
	static RandomMgr.SWeightedList			tinmanValsList3			= 	new RandomMgr.SWeightedList(tinmanVals3);
	static RandomMgr.SWeightValue[]			lionVals3				= 	{new RandomMgr.SWeightValue(120, 50), new RandomMgr.SWeightValue(170, 5)};
	static RandomMgr.SWeightedList			lionValsList3			= 	new RandomMgr.SWeightedList(lionVals3);
	static RandomMgr.SWeightedList[]		pickLevelVals3BonusList	= 	{pickLevel1ValsList3, pickLevel2ValsList3, pickLevel3ValsList3, pickLevel4ValsList3, 
																		dorothyValsList3, scarecrowValsList3, tinmanValsList3, lionValsList3 };
	
	/// <summary>
	/// Third pick set, again with unchanged weights but much larger values. Level 4 draws 600, 800
	/// or 1000 here, against 80, 100 or 150 in the first set.
	/// </summary>
	static RandomMgr.SWeightValue[]			pickLevel1Vals4			= 	{new RandomMgr.SWeightValue(40, 25), new RandomMgr.SWeightValue(80, 50), new RandomMgr.SWeightValue(150, 5)};
	static RandomMgr.SWeightedList			pickLevel1ValsList4		= 	new RandomMgr.SWeightedList(pickLevel1Vals4);
	static RandomMgr.SWeightValue[]			pickLevel2Vals4			= 	{new RandomMgr.SWeightValue(150, 25), new RandomMgr.SWeightValue(200, 50), new RandomMgr.SWeightValue(250, 15)};
	static RandomMgr.SWeightedList			pickLevel2ValsList4		= 	new RandomMgr.SWeightedList(pickLevel2Vals4);
	static RandomMgr.SWeightValue[]			pickLevel3Vals4			= 	{new RandomMgr.SWeightValue(300, 25), new RandomMgr.SWeightValue(330, 50), new RandomMgr.SWeightValue(450, 15)};
	static RandomMgr.SWeightedList			pickLevel3ValsList4		= 	new RandomMgr.SWeightedList(pickLevel3Vals4);
	static RandomMgr.SWeightValue[]			pickLevel4Vals4			= 	{new RandomMgr.SWeightValue(600, 25), new RandomMgr.SWeightValue(800, 50), new RandomMgr.SWeightValue(1000, 5)};
	static RandomMgr.SWeightedList			pickLevel4ValsList4		= 	new RandomMgr.SWeightedList(pickLevel4Vals4);
	static RandomMgr.SWeightValue[]			dorothyVals4			= 	{new RandomMgr.SWeightValue(100, 25), new RandomMgr.SWeightValue(120, 50)};
	static RandomMgr.SWeightedList			dorothyValsList4		= 	new RandomMgr.SWeightedList(dorothyVals4);
	static RandomMgr.SWeightValue[]			scarecrowVals4			= 	{new RandomMgr.SWeightValue(120, 50), new RandomMgr.SWeightValue(150, 15)};
	static RandomMgr.SWeightedList			scarecrowValsList4		= 	new RandomMgr.SWeightedList(scarecrowVals4);
	static RandomMgr.SWeightValue[]			tinmanVals4				= 	{new RandomMgr.SWeightValue(160, 50), new RandomMgr.SWeightValue(190, 15)};
	static RandomMgr.SWeightedList			tinmanValsList4			= 	new RandomMgr.SWeightedList(tinmanVals4);
	static RandomMgr.SWeightValue[]			lionVals4				= 	{new RandomMgr.SWeightValue(200, 50), new RandomMgr.SWeightValue(250, 5)};
	static RandomMgr.SWeightedList			lionValsList4			= 	new RandomMgr.SWeightedList(lionVals4);
	static RandomMgr.SWeightedList[]		pickLevelVals4BonusList	= 	{pickLevel1ValsList4, pickLevel2ValsList4, pickLevel3ValsList4, pickLevel4ValsList4, 
																		dorothyValsList4, scarecrowValsList4, tinmanValsList4, lionValsList4 };
	
	/// <summary>
	/// The outer index 0, 1 or 2 selects the set whose name ends in 2, 3 or 4, so the suffix equals
	/// the index plus 2. A valid lookup is [0..2][0..7]; any other index throws
	/// IndexOutOfRangeException when accessed.
	/// </summary>
	static RandomMgr.SWeightedList[][]		pickLevelValsBonusList	= 	{pickLevelVals2BonusList, pickLevelVals3BonusList, pickLevelVals4BonusList};
	
	/// <summary>
	/// Each level table draws -1 or 1 with weights totalling 100. The weight of -1 falls from 25 at
	/// level 1 to 20, 10 and 5 at levels 2 to 4.
	/// </summary>
	static RandomMgr.SWeightValue[]			pickLevel1Poop			= 	{new RandomMgr.SWeightValue(-1, 25), new RandomMgr.SWeightValue(1, 75)};
	static RandomMgr.SWeightedList			pickLevel1PoopList		= 	new RandomMgr.SWeightedList(pickLevel1Poop);
	static RandomMgr.SWeightValue[]			pickLevel2Poop			= 	{new RandomMgr.SWeightValue(-1, 20), new RandomMgr.SWeightValue(1, 80)};
	static RandomMgr.SWeightedList			pickLevel2PoopList		= 	new RandomMgr.SWeightedList(pickLevel2Poop);
	static RandomMgr.SWeightValue[]			pickLevel3Poop			= 	{new RandomMgr.SWeightValue(-1, 10), new RandomMgr.SWeightValue(1, 90)};
	static RandomMgr.SWeightedList			pickLevel3PoopList		= 	new RandomMgr.SWeightedList(pickLevel3Poop);
	static RandomMgr.SWeightValue[]			pickLevel4Poop			= 	{new RandomMgr.SWeightValue(-1, 5), new RandomMgr.SWeightValue(1, 95)};
	static RandomMgr.SWeightedList			pickLevel4PoopList		= 	new RandomMgr.SWeightedList(pickLevel4Poop);
	/// <summary>
	/// Four lists, one per level at index 0 to 3, matching the first four slots of each pick value
	/// set. There are no entries for the four two-value slots at 4 to 7.
	/// </summary>
	static RandomMgr.SWeightedList[]		pickLevelPoopList		= 	{pickLevel1PoopList, pickLevel2PoopList, pickLevel3PoopList, pickLevel4PoopList};

	// Tornado
	static RandomMgr.SWeightValue[]        	tornadoVals5           	= {new RandomMgr.SWeightValue(0, 97), new RandomMgr.SWeightValue(1, 3)};
    static RandomMgr.SWeightedList        	tornadoList5            = new RandomMgr.SWeightedList(tornadoVals5);
    /// <summary>
    /// Across the five event tables, value 1 carries 3 of 100 in table 5, 8 of 100 in table 4, 3 of
    /// 100 in table 3, 3 of 400 in table 2 and 3 of 2000 in table 1. Value 0 takes the rest of the
    /// weight in each table.
    /// </summary>
    static RandomMgr.SWeightValue[]        	tornadoVals4           	= {new RandomMgr.SWeightValue(0, 92), new RandomMgr.SWeightValue(1, 8)};
    static RandomMgr.SWeightedList        	tornadoList4            = new RandomMgr.SWeightedList(tornadoVals4);
    static RandomMgr.SWeightValue[]        	tornadoVals3           	= {new RandomMgr.SWeightValue(0, 97), new RandomMgr.SWeightValue(1, 3)};
    static RandomMgr.SWeightedList        	tornadoList3            = new RandomMgr.SWeightedList(tornadoVals3);
    /// <summary>
    /// Totals 400, so 1 has a quarter of the share it has in tables 3 and 5.
    /// </summary>
    static RandomMgr.SWeightValue[]        	tornadoVals2           	= {new RandomMgr.SWeightValue(0, 397), new RandomMgr.SWeightValue(1, 3)};
    static RandomMgr.SWeightedList        	tornadoList2            = new RandomMgr.SWeightedList(tornadoVals2);
    /// <summary>
    /// Totals 2000, so 1 carries 3 of 2000, the smallest share of the five tables.
    /// </summary>
    static RandomMgr.SWeightValue[]        	tornadoVals1           	= {new RandomMgr.SWeightValue(0, 1997), new RandomMgr.SWeightValue(1, 3)};
    static RandomMgr.SWeightedList        	tornadoList1            = new RandomMgr.SWeightedList(tornadoVals1);
	/// <summary>
	/// Count values are 1 to 5 and 8, with no 6 or 7. The weights total 535, so 3 is the most
	/// likely at 200 of 535, and 8 the least likely at 5 of 535.
	/// </summary>
	static RandomMgr.SWeightValue[]        	tornadoWildCountVals   	= {new RandomMgr.SWeightValue(1, 80), new RandomMgr.SWeightValue(2, 120), new RandomMgr.SWeightValue(3, 200), new RandomMgr.SWeightValue(4, 85), new RandomMgr.SWeightValue(5, 45), new RandomMgr.SWeightValue(8, 5)};
    static RandomMgr.SWeightedList        	tornadoWildCountList    = new RandomMgr.SWeightedList(tornadoWildCountVals);
    /// <summary>
    /// Values 1 to 4 only, so 0 can never be drawn. The weights total 370, with 2 and 4 at 150 each
    /// and 3 at 20.
    /// </summary>
    static RandomMgr.SWeightValue[]        	tornadoReelIndexVals   	= {new RandomMgr.SWeightValue(1, 50), new RandomMgr.SWeightValue(2, 150), new RandomMgr.SWeightValue(3, 20), new RandomMgr.SWeightValue(4, 150)};
    static RandomMgr.SWeightedList        	tornadoReelIndexList    = new RandomMgr.SWeightedList(tornadoReelIndexVals);	
	
	/// <summary>
	/// Returns the first MonoBehaviour whose runtime type is interType, derives from it or
	/// implements it, or null if none matches. Each call scans every GameObject and every component
	/// in the scene, so its cost grows with scene size; Awake calls it twice.
	/// </summary>
	private object FindInterface(System.Type interType)
	{
		object 	foundChild 			= null;
		// When several components match, which one is returned depends on the order in which this
		// query yields the objects.
		GameObject[] 		allGOs 	= Object.FindSceneObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach(GameObject go in allGOs)
		{
			// Entries can compare equal to null, and the next check logs such entries and skips
			// them.
			MonoBehaviour[] theMBs	= go.GetComponents<MonoBehaviour>();
			foreach(MonoBehaviour mb in theMBs)
			{
				// Unity's overloaded == also makes this true for destroyed components. Such an
				// entry is logged as an error and the scan carries on.
				if(mb == null) Debug.LogError("Monobehaviour is null on gameobject : " + go.name);
				else
				{
					// True when mb's type equals interType, derives from it or implements it, so
					// subclasses and any class implementing the interface all match.
					if(interType.IsAssignableFrom(mb.GetType()))
					{
						foundChild 			= mb;
						Debug.LogWarning("Found IWheel Object!");
						// Stops at the first match and skips the rest of the scene.
						return foundChild;
					}
				}
			}
		}
		return foundChild;
	}
	
	/// <summary>
	/// Adds the seven tornado lists under fixed string keys. Dictionary.Add throws
	/// ArgumentException on a key that is already present, so a second call on the same instance
	/// fails on the first key; Awake calls this only once.
	/// </summary>
	private void CreateWeightedListDict()
	{
		// The key suffix N maps to tornadoListN; for example, TORNADO_EVENT_2 maps to the table
		// where 1 carries 3 of 400.
		weightedListDict.Add("TORNADO_EVENT_1",			tornadoList1									);
		weightedListDict.Add("TORNADO_EVENT_2",			tornadoList2									);
		weightedListDict.Add("TORNADO_EVENT_3",			tornadoList3									);
		weightedListDict.Add("TORNADO_EVENT_4",			tornadoList4									);
		weightedListDict.Add("TORNADO_EVENT_5",			tornadoList5									);
		// The two non-event keys map to the count and reel-index tables above.
		weightedListDict.Add("TORNADO_WILD_COUNT",		tornadoWildCountList							);
		weightedListDict.Add("TORNADO_REEL_INDEX",		tornadoReelIndexList							);
	}

    /// <summary>
    /// Runs once per component instance, when Unity wakes it. It builds the dictionary, hands the
    /// strips and the dictionary to each reel controller that is set, then locates the wheel and
    /// pick objects and passes them their tables.
    /// </summary>
    public void Awake()
    {
		// Filled before being handed out, so both controllers hold all seven entries from the
		// moment they receive the reference.
		CreateWeightedListDict();
		// A missing controller is skipped silently, so a scene can carry just one of the two
		// games.
		if(baseGame != null)
		{
	        // Assigns references, not copies, so the controller works on the static strip arrays
	        // themselves.
	        baseGame.reelDefsArr       						= baseSNWDefs;
			baseGame.weightedListDict						= weightedListDict;
		}
		
		// Handled like baseGame; only the strip set differs.
		if(bonusGame != null)
		{
			bonusGame.reelDefsArr          					= bonusSNWDefs;
			bonusGame.weightedListDict						= weightedListDict;
		}
		
		
		
		// The as cast yields null when nothing is found, and SetMath is then skipped.
		wheelBonusGame = FindInterface(typeof(IWheel))	as IWheel;
		if(wheelBonusGame != null)
		{
			// Passes the amount arrays and both table sets by reference: the credit tables first,
			// then the multiplier tables.
			wheelBonusGame.SetMath(wheelValues, wheelValWTableLists, wheelMultWTableLists);
					
		}
		
		// Searches the scene again from the start. A component that implements both IWheel and
		// IPick could be returned by both searches.
		pickBonusGame	= FindInterface(typeof(IPick))	as IPick;
		if(pickBonusGame != null)
		{
			// Passes the three-by-eight value table set together with the four per-level -1/1
			// tables.
			pickBonusGame.SetMath(pickLevelValsBonusList, pickLevelPoopList);		
		}
    }
}
