/*
 * Evaluates a spin of a reel slot. The stops chosen for each reel are turned into a visible window
 * of symbols, which then drives a ways-style match search, scatter pay selection and a per-reel
 * expand check. Callers set stops with SetStopsAndBet, or with the anticipation variant for
 * scatters only, optionally queue wild and symbol replacements, and then call CompleteEvaluation.
 * That call rebuilds the window, applies the queued replacements and recomputes matches, scatters
 * and expands. The window is held twice, as a zero-based list per reel and as a dictionary keyed
 * by signed offset from the stop, and every method that edits it updates both views. Match results
 * live in a cache of SMatchDesc entries that GetGroupedPayWins pairs with the pay table, and
 * per-reel expand flags double those wins for expanding symbols.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EvaluatorReel
{
/// <summary>
/// Per-reel expand result: the expanding symbol, and the window offset that CalcExpands picked via
/// AdjacentSymbols as the centre of its run of adjacent copies.
/// </summary>
public struct SExpandInfo
{
    public SExpandInfo(ESymbols sym, int row )
    {
        symbol = sym;
        this.row = row;
    }
    public ESymbols symbol;
    public int row;
}

    /// <summary>
    /// Keeps the strip, pay and scatter lists by reference, so SortLinePays below reorders the
    /// caller's own payDefinitions and scatterPays lists in place. The visible window stays null
    /// until SetStopsAndBet or CompleteEvaluation first builds it.
    /// </summary>
    public EvaluatorReel(RandomMgr rngMgr,
                     List<List<ESymbols>> stripDefinitions,
                     List<Pays> payDefinitions,
                     List<ScatterPay> scatterPays,
                     List<Evaluator.SSymbolWindowOffset> reelOffetList)
    {
        rng = rngMgr;
        // The field initializer already made an empty list; adding one set per strip keeps
        // stripsShouldExpandList indexable by reel index.
        stripsShouldExpandList.Clear();
        for (int i = 0; i < stripDefinitions.Count; ++i)
        {
            stripsShouldExpandList.Add(new HashSet<int>());
        }
        wildReplacementList = new List<KeyValuePair<int, int>>();
        stripsList  = stripDefinitions;
        payDefsList = payDefinitions;
        this.scatterPays = scatterPays;
        currentStopsList = new List<int>();
        bonusTriggerList = new List<string>();
        scatterPayList = new List<ScatterPayWin>();
        scatterPayAnticipationList = new List<ScatterPayWin>();
        wildToMatchingDict = new Dictionary<ESymbols, List<ESymbols>>();
        symbolReplaceDict = new Dictionary<ESymbols, ESymbols>();
        visibleSymbols = null;
        visibleSymbolDictList = null;
        reelOffsetList = reelOffetList;
        SortLinePays(); // Default sort is from highest to lowest payout.
        // Bet values default to one until SetStopsAndBet supplies real ones.
        betPerLine = 1;
        numReelsBet = 1;
    }
    
    /// <summary>
    /// Reads the raw strip without wrapping, so stop must lie in 0 to strip length minus 1, unlike
    /// GetStripSymbol.
    /// </summary>
    public ESymbols GetSymbol(int reelIndex, int stop)
    {
        return stripsList[reelIndex][stop];
    }

    public void SetReelOffsets(List<Evaluator.SSymbolWindowOffset> reelOffetList)
    {
        reelOffsetList = reelOffetList;
    }

    /// <summary>
    /// Walks a tree of window offsets, one reel per level. Each child of node is keyed by an offset
    /// on reel level, and that branch is followed only if the visible symbol there equals
    /// pay.Match[level] or is a wild whose list contains it. Once level reaches the pay's length,
    /// the first line index stored at that node is returned, so the result gathers every line whose
    /// leading positions spell the pay. Every offset key in the tree must exist in
    /// visibleSymbolDictList.
    /// </summary>
    List<int> FindMatchingLines(Pays pay, CTreeClass2 node, int level)
    {
        List<int> resultsList = new List<int>();

        if (level < pay.Match.Length)
        {
            foreach (var kvp in node.IntTCDict) // for each node in level.
            {
                if (visibleSymbolDictList[level][kvp.Key] == pay.Match[level])
                {
                    resultsList.AddRange(
                        FindMatchingLines(pay, kvp.Value, level + 1).ToArray());
                }
                else if (wildToMatchingDict.ContainsKey(visibleSymbolDictList[level][kvp.Key]))
                {
                    bool foundMatch = false;
                    foreach (ESymbols s in wildToMatchingDict[visibleSymbolDictList[level][kvp.Key]])
                    {
                        if (s == pay.Match[level])
                        {
                            foundMatch = true;
                            break;
                        }
                    }
                    if (foundMatch)
                    {
                        resultsList.AddRange(
                            FindMatchingLines(pay, kvp.Value, level + 1).ToArray());
                    }
                    
                }
            }

            return resultsList;
        }
        else
        {
            List<int> retList = new List<int>();
            retList.Add(node.LineDefIndexList[0]);
            return retList;
        }
    }

    /// <summary>
    /// Comparison for List.Sort: a higher Pay sorts first, and equal pays compare as 0, so their
    /// relative order is not guaranteed by the sort.
    /// </summary>
    static int LinePaidSortByDescendingWinAmount(Pays a, Pays b)
    {
        if (a.Pay < b.Pay)
            return 1;
        else if (a.Pay > b.Pay)
            return -1;
        else
            return 0;
    }

    static int ScatterPaySortByDescendingWinAmount(ScatterPay a, ScatterPay b)
    {
        if (a.Pay < b.Pay)
            return 1;
        else if (a.Pay > b.Pay)
            return -1;
        else
            return 0;
    }

    /// <summary>
    /// Orders groups by the sum of their base Pay values, highest first. Multipliers are not
    /// included, so a group paying 10 with 8 ways still sorts below one paying 20 with 1 way.
    /// </summary>
    static int GroupPaySortByDescendingWinAmount(GroupPayWin a, GroupPayWin b)
    {
        int sumA = 0;
        foreach (LinePayWin lp in a.LinePayWinList)
        {
            sumA += lp.Pay.Pay;
        }
        
        int sumB = 0;
        foreach (LinePayWin lp in b.LinePayWinList)
        {
            sumB += lp.Pay.Pay;
        }

        if (sumA < sumB)
            return 1;
        else if (sumA > sumB)
            return -1;
        else
            return 0;
    }


    private void SortLinePays()
    {
        payDefsList.Sort(LinePaidSortByDescendingWinAmount);
        scatterPays.Sort(ScatterPaySortByDescendingWinAmount);
    }

    /// <summary>
    /// Orders only by Match length, longer first; the pay amount is not consulted.
    /// </summary>
    static int LinesPaidListSortByDescendingWinAmount(LinePayWin a, LinePayWin b) 
    {
       if (a.Pay.Match.Length < b.Pay.Match.Length)
            return 1;
       else if (a.Pay.Match.Length > b.Pay.Match.Length)
            return -1;
       else
            return 0;
    }

    /// <summary>
    /// Registers which symbols a wild stands in for, keeping the list by reference, so later edits
    /// by the caller change matching. A second registration for the same wild is logged and pauses
    /// the editor, and the first mapping stays in place.
    /// </summary>
    public void SetWild(ESymbols wildSymbol, List<ESymbols> symbolsMatched)
    {
        if (!wildToMatchingDict.ContainsKey(wildSymbol))
        {
            wildToMatchingDict[wildSymbol] = symbolsMatched;
        }
        else
        {
            Debug.LogError("Wild dictionary already contains key <" + wildSymbol + ">!");
            Debug.Break();
        }
    }

    public void SetWildExpand(ESymbols wildSymbol, ESymbols replaceSymbol)
    {
        // Dictionary.Add throws if this wild already has a replacement.
        symbolReplaceDict.Add(wildSymbol, replaceSymbol);
    }

    /// <summary>
    /// Precomputes, per reel, the strip stops at which symThatExpands can expand. A stop qualifies
    /// when every strip position from stop+expandOffset1 to stop+expandOffset2, wrapping around the
    /// strip, holds that symbol. With the defaults -1 and 1 this means three in a row centred on
    /// the stop. Calls for several symbols union their stops into the same per-reel set.
    /// </summary>
    public void SetExpandSymbol(ESymbols
        symThatExpands, int expandOffset1 = -1, int expandOffset2 = 1)
    {
        expandSymbolList.Add(symThatExpands);
        for (int reelIdx = 0; reelIdx < stripsList.Count; ++reelIdx)
        {
            int reelLen = stripsList[reelIdx].Count;
            HashSet<int> symPosSet = new HashSet<int>();
            for (int reelStop = 0; reelStop < reelLen; ++reelStop)
            {
                if (stripsList[reelIdx][reelStop] == symThatExpands)
                {
                    bool symMatch = true;
                    for (int offset = expandOffset1; offset <= expandOffset2; ++offset)
                    {
                        // Wraps the neighbour index: with a strip of 10 and stop 0, offset -1
                        // gives -1 % 10 = -1, which is then corrected to 9.
                        int newpos = (reelStop + offset) % reelLen;
                        if (newpos < 0)
                        {
                            newpos += reelLen;
                        }
                        symMatch = symMatch && (stripsList[reelIdx][newpos] == symThatExpands);
                    }
                    if (symMatch)
                    {
                        // Each qualifying stop is reported on the error log channel.
                        Debug.LogError("Expand " + symThatExpands.ToString() + " reelidx = " + reelIdx + " stop = " + reelStop);
                        symPosSet.Add(reelStop);
                    }
                }
            }
            stripsShouldExpandList[reelIdx].UnionWith(symPosSet);
        }
    }

    /// <summary>
    /// Same setup as SetStopsAndBet, but only the scatter pass runs afterwards. Clearing the
    /// replacement lists here drops any wilds or symbols queued before this call.
    /// </summary>
    public void SetStopsAndBetForAnticipation(List<int> stops, long numReelsBet, long lineBet)
    {
        wildReplacementList.Clear();
        symbolReplacementList.Clear();
        this.numReelsBet = numReelsBet;
        betPerLine = lineBet;
        currentStopsList = stops;
        SetVisibleSymbols();
        mmatchCache = BuildMatchCache();
        PerformEvaluationNewJustScatters();
    }

    /// <summary>
    /// Queues (reel, offset) positions that ReplaceWilds will overwrite with replacementSymbol; the
    /// list is kept by reference. Call this after SetStopsAndBet, which clears the list, and before
    /// CompleteEvaluation, which applies it.
    /// </summary>
    public void SetReplacementWilds(List<KeyValuePair<int,int>> replacementWilds, ESymbols
        replacementSymbol) 
    {
        wildReplacementList = replacementWilds;
        this.replacementSymbol = replacementSymbol;
    }

    public bool WouldExpandOnReel(int reelIdx, ESymbols expandSym)
    {
        // True only when the reel's current stop is in the precomputed expand set and the strip
        // symbol at that stop is expandSym. This reads the strip, not the visible window, so
        // replacements have no effect on it.
        bool expands = stripsShouldExpandList[reelIdx].Contains(currentStopsList[reelIdx])
            && stripsList[reelIdx][currentStopsList[reelIdx]] == expandSym;
        return expands;
    }

    public bool WouldExpandOnAnyReel(ESymbols expandSym)
    {
        // For all reels in the spin, check if that reel would expand.
        for (int reel = 0; reel < currentStopsList.Count; ++reel)
        {
            if (WouldExpandOnReel(reel, expandSym))
            {
                return true;
            }
        }
        return false;
    }

    // need to find the midpoint of sequential symbols within the hashset
    bool AdjacentSymbols(HashSet<int> hs, int expandCount, out int mid)
    {
        // Scans every integer from the smallest to the largest offset in hs, counting the current
        // run of consecutive offsets. When a run reaches expandCount, mid is the integer midpoint
        // of the run's first and last offsets: {0,1,2,3} gives (0+3)/2 = 1, and {-2,-1,0,1} gives
        // (-2+1)/2, which C# truncates to 0. An empty set leaves min above max, skips the loop and
        // returns false with mid = -1.
        int min = Int32.MaxValue;
        int max = Int32.MinValue;
        mid = -1;
        foreach (int pos in hs)
        {
            if (pos < min)
            {
                min = pos;
            }
            if (pos > max)
            {
                max = pos;
            }
        }

        int count = 0;
        int startPos = 0;
        for(int pos = min; pos <= max; ++pos)
        {
            if(hs.Contains(pos))
            {
                if (count == 0) 
                {
                    startPos = pos;
                }
                ++count;
                if (count >= expandCount) 
                {
                    mid = (startPos + pos) / 2;
                    return true;
                }
            }
            else
            {
                count = 0;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds expandList with one entry per reel for the current stops. For each expanding symbol,
    /// a reel qualifies when its stop is in the expand set, it lies within that symbol's longest
    /// run in mmatchCache, and it is below numReelsBet. The window must then also show at least
    /// four adjacent offsets holding the symbol.
    /// </summary>
    void CalcExpands()
    {
        // for each expanding symbol, create an entry in the expandList.
        expandList.Clear();

        if (expandSymbolList.Count > 0)
        {
            foreach(ESymbols expandSym in expandSymbolList)
            {
                List<KeyValuePair<bool, SExpandInfo>> expandStruct = new List<KeyValuePair<bool, SExpandInfo>>();
                    
                // maxMatchLen stays 0 when the symbol is absent from the cache, and then no reel
                // passes the reelIdx < maxMatchLen test. A run of length 3 lets only reels 0, 1
                // and 2 expand.
                int maxMatchLen = 0;
                // find longest match length
                foreach(SMatchDesc sm in mmatchCache)
                {
                    if(sm.sym == expandSym)
                    {
                        if(sm.len > maxMatchLen)
                        {
                            maxMatchLen = sm.len;
                        }
                    }
                }
               
                // Declared outside the reel loop, so an entry whose flag is false can carry a row
                // left from an earlier reel, -100 or -1. The row is only meaningful where the flag
                // is true.
                int midpoint = -100;
                for (int reelIdx = 0; reelIdx < currentStopsList.Count; ++reelIdx)
                {
                    // Add a true/false if this symbol would expand on the reel.
                    // Add the symbol that is being expanded
                    bool doesExpand = stripsShouldExpandList[reelIdx].Contains(currentStopsList[reelIdx])
                        && reelIdx < maxMatchLen && reelIdx < numReelsBet;

                    if (doesExpand)
                    {
                        // get all the visible symbols this is a consequence of a match
                        Dictionary<int, ESymbols> visSymbols = visibleSymbolDictList[reelIdx];
                        HashSet<int> positionsWithSymbol = new HashSet<int>();

                        foreach(KeyValuePair<int, ESymbols> kvp in visSymbols)
                        {
                            if(kvp.Value == expandSym)
                            {
                                positionsWithSymbol.Add(kvp.Key);
                            }
                        }
                        
                        // find out if there is a series of 4 symbols in a position hashset
                        doesExpand = AdjacentSymbols(positionsWithSymbol, 4, out midpoint);
                    }

                    expandStruct.Add(new KeyValuePair<bool, SExpandInfo>(doesExpand,
                        new SExpandInfo(expandSym, midpoint)));
                }

                // then build up cases on a symbol by symbol basis
                if (expandList.Count == 0)
                {
                    // The first symbol's pass fills one entry per reel. Later passes only
                    // overwrite entries flagged true and never reset one to false, so a reel
                    // flagged by any symbol stays flagged with that symbol's info.
                    expandList.AddRange(expandStruct);
                }
                else
                {
                    for (int i = 0; i < expandStruct.Count; ++i )
                    {
                        if( expandStruct[i].Key )
                        {
                            expandList[i] = new KeyValuePair<bool, SExpandInfo>(true, expandStruct[i].Value);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Final evaluation for the stops set by SetStopsAndBet. It rebuilds the window from the
    /// strips, which discards edits made by ReplaceSymbols, then applies the queued replacements.
    /// The order matters: the cache and the scatter pass must see the replaced symbols, and
    /// CalcExpands reads the fresh cache.
    /// </summary>
    public void CompleteEvaluation()
    {
        SetVisibleSymbols();
        ReplaceWilds(); // Only replace wilds when we know the end results of the stops.
        mmatchCache = BuildMatchCache();
        PerformEvaluationNew();
        CalcExpands();
    }

    public bool HasSymbol(int reelIndex, ESymbols sym, out KeyValuePair<int, int> pos)
    {
        // Scans the reel's window from minOffset upward and returns the first (reel, offset)
        // holding sym. On failure pos is a default (0, 0) pair, so only the return value tells a
        // miss from a real hit.
        for (int offset = reelOffsetList[reelIndex].minOffset;
            offset <= reelOffsetList[reelIndex].maxOffset; ++offset)
        {
            if (visibleSymbolDictList[reelIndex][offset] == sym)
            {
                pos = new KeyValuePair<int, int>(reelIndex, offset);
                return true;
            }
        }

        pos = new KeyValuePair<int, int>();
        return false;
    }

    public bool HasSymbols(int reelIndex, ESymbols sym, out HashSet<KeyValuePair<int, int>> posHash)
    {
        // Collects every matching position on the reel; posHash is empty, not null, when nothing
        // matches.
        bool retVal = false;
        posHash = new HashSet<KeyValuePair<int, int>>();
        
        for (int offset = reelOffsetList[reelIndex].minOffset;
            offset <= reelOffsetList[reelIndex].maxOffset; ++offset)
        {
            KeyValuePair<int, int> idxOffPair = new KeyValuePair<int, int>(reelIndex, offset);
            if(visibleSymbolDictList[reelIndex][offset] == sym)
            {
                posHash.Add(idxOffPair);
                retVal = true;
            }
        }

        return retVal;
    }


    /// <summary>
    /// Starts a new spin. It clears queued replacements, stores the stops list by reference (one
    /// stop per strip, the strip index shown at offset 0), and builds the window, match cache and
    /// scatter results. Expands are not recomputed here, so expandList keeps the previous flags
    /// until CompleteEvaluation runs.
    /// </summary>
    public void SetStopsAndBet(List<int> stops, int numReelsBet, int lineBet)
    {
        wildReplacementList.Clear();
        symbolReplacementList.Clear();
        this.numReelsBet = numReelsBet;
        betPerLine = lineBet;
        currentStopsList = stops;
        SetVisibleSymbols();
        mmatchCache = BuildMatchCache();
        PerformEvaluationNew();
    }

    public string[] GetBonusList()
    {
        return bonusTriggerList.ToArray();
    }

    public LinePayWin[] GetLinePayWins()
    {
        return null;
    }

    /// <summary>
    /// Turns each cached match into a group win for every pay whose first symbol and length equal
    /// the match's symbol and run length, so a 3-symbol pay pairs only with a run of exactly 3
    /// reels. Each group holds one LinePayWin with line index -1 and carries the ways count as its
    /// multiplier.
    /// </summary>
    public List<GroupPayWin> GetGroupedPayWins()
    {
        List<GroupPayWin> groupMatch = new List<GroupPayWin>();

        foreach (SMatchDesc sm in mmatchCache)
        {
            foreach (Pays p in payDefsList)
            {
                if (p.Match[0] == sm.sym && p.Match.Length == sm.len)
                {
                    List<LinePayWin> linePayList = new List<LinePayWin>();
                    linePayList.Add(new LinePayWin(-1, betPerLine, p));
                    GroupPayWin gpw = new GroupPayWin(linePayList, sm.mult);
                    gpw.SymbolPositionsToAnimate = sm.symbolPositionsToAnimate;
                    // Set multiplier for expands
                    int mult = 1;
                    if(expandSymbolList.Contains(sm.sym))
                    {
                        int expandLen = sm.len;
                        for (int reelIdx = 0; reelIdx < expandLen; ++reelIdx)
                        {
                            if (expandList[reelIdx].Key)
                            {
                                mult *= 2;
                            }
                        }
                    }
                    gpw.SpecialMultiplier = mult;
                    
                    groupMatch.Add(gpw);
                }
            }
        }

        groupMatch.Sort(GroupPaySortByDescendingWinAmount);
    
        return groupMatch;
    }

    /// <summary>
    /// Returns every scatter win found in the last pass, before one is chosen per symbol.
    /// </summary>
    public ScatterPayWin[] GetScatterPayWinsForAnticipation()
    {
        return scatterPayAnticipationList.ToArray();
    }

    /// <summary>
    /// Returns only the chosen scatter win for each scatter symbol.
    /// </summary>
    public ScatterPayWin[] GetScatterPayWins()
    {
        return scatterPayList.ToArray();
    }

    ESymbols GetStripSymbol(int stop, List<ESymbols> strip)
    {
        // Wraps a stop that ran past either end of the strip: with 20 symbols, -1 maps to 19 and
        // 21 maps to 1.
        int symStop = stop % strip.Count;
        if(symStop < 0)  // Mod function respects the sign so deal with negative stops
        {
            symStop += strip.Count;
        }

        return strip[symStop];
    }

    ESymbols GetVisibleSymbol(int offset, List<ESymbols> visibleStrip, Evaluator.SSymbolWindowOffset soff)
    {
        // Converts a signed window offset into a list index: with minOffset -1, offset 1 lands at
        // index 2. An out-of-range offset is logged and pauses the editor, and the lookup still
        // runs afterwards.
        if(offset < soff.minOffset ||
           offset > soff.maxOffset)
        {
            Debug.LogError("Trying to lookup offset " + offset + " in visibleStrip!");
            Debug.Break();
        }
        return visibleStrip[-soff.minOffset+offset];
    }

    bool MatchScatterSymbol(ESymbols matchSymbol, int stop, List<ESymbols> strip, 
                            out int offset, Evaluator.SSymbolWindowOffset soff)
    {
        // Stops at the first window offset, counting from minOffset upward, that shows matchSymbol
        // and reports that offset. A reel therefore contributes at most one scatter position,
        // however many copies it shows.
        offset = soff.minOffset;

        while(offset <= soff.maxOffset)
        {
            if (GetVisibleSymbol(offset, strip, soff) == matchSymbol)
            {
                return true;
            }
            ++offset;
        }
        return false;
    }

    ScatterPayWin CheckScatterBonus(ScatterPay sp)
    {
        // Counts the reels whose window shows the scatter symbol, at most one per reel, and
        // records each reel index and offset. If the pay names a required last symbol, a hit on
        // the final reel adds one more count and sets lastSymbolMatch. The count is capped at
        // MaxMatchLen, so five hits against a MaxMatchLen of 4 report 4; no hits returns null.
        int matchCount = 0;

        // Count number of matching scatters
        int stripIdx = 0;
        List<int> posList = new List<int>();
        List<int> offsetList = new List<int>();
        foreach (List<ESymbols> vStrip in visibleSymbols)
        {
            int matchOffset = 0;
            if (MatchScatterSymbol(sp.MatchedSymbol, 
                currentStopsList[stripIdx], vStrip, out matchOffset, reelOffsetList[stripIdx]))
            {
                offsetList.Add(matchOffset);
                posList.Add(stripIdx);
                ++matchCount;
            }
            ++stripIdx;
        }

        // Check if last symbol matches
        bool lastSymbolMatch = false;
        if (sp.RequiredLastSymbol != ESymbols.eInvalid)
        {
            stripIdx = currentStopsList.Count - 1;
            int matchOffset = 0;
            if(MatchScatterSymbol(sp.RequiredLastSymbol, currentStopsList[stripIdx], 
                visibleSymbols[stripIdx], out matchOffset, reelOffsetList[stripIdx]))
            {
                offsetList.Add(matchOffset);
                posList.Add (stripIdx);
                lastSymbolMatch = true;
                ++matchCount;
            }
        }

        // Only count symbols that actually match the paytable
        if (matchCount > sp.MaxMatchLen)
        {
            matchCount = sp.MaxMatchLen;
        }
        
        if (matchCount > 0)
        {
            return new ScatterPayWin(sp, matchCount, lastSymbolMatch, 
                                     betPerLine,posList.ToArray(), offsetList.ToArray());
        }

        return null;
    }

    bool PayMatch(Pays pay, ref List<int> lineDef)
    {
        // Checks one line against a pay: each symbol in pay.Match is compared with the visible
        // symbol on reel i at offset lineDef[i]. A wild passes when its list contains the wanted
        // symbol, and any other symbol must be equal to it. lineDef needs at least as many offsets
        // as the pay has symbols.
        int i = 0;
        foreach (ESymbols e in pay.Match)
        {
            ESymbols sym = visibleSymbolDictList[i][lineDef[i]];
            // Wild check
            if (wildToMatchingDict.ContainsKey(sym))
            {
                bool foundMatch = false;
                foreach (ESymbols s in wildToMatchingDict[sym])
                {
                    if (s == e)
                    {
                        foundMatch = true;
                        break;
                    }
                }
                if (!foundMatch)
                {
                    return false;
                }
            }
            else if (e != sym)
            {
                return false;
            }
            ++i;
        }

        return true;
    }

    bool PayMatch(Pays pay, List<ESymbols> symbols)
    {
        // Same rule as the line form, but checked against a plain list with one symbol per reel.
        int i = 0;
        foreach (ESymbols e in pay.Match)
        {
            // Wild check
            if (wildToMatchingDict.ContainsKey(symbols[i]))
            {
                bool foundMatch = false;
                foreach (ESymbols s in wildToMatchingDict[symbols[i]])
                {
                    if (s == e)
                    {
                        foundMatch = true;
                        break;
                    }
                }
                if (!foundMatch)
                {
                    return false;
                }
            }
            else if (e != symbols[i])
            {
                return false;
            }
            ++i;
        }

        return true;
    }

    public void ReplaceSymbolAtPosition(KeyValuePair<int,int> pos, ESymbols replaceSym)
    {
        // Queues a (reel, offset) overwrite for ReplaceWilds. It is applied after wild
        // replacements, so on a shared position this symbol wins. SetStopsAndBet clears the queue.
        symbolReplacementList.Add(new KeyValuePair<KeyValuePair<int, int>, ESymbols>(pos, replaceSym));    
    }

    public void DumpVisSymbolDict()
    {
        int i = 0;
        foreach(Dictionary<int, ESymbols> x in visibleSymbolDictList)
        {
            Debug.Log("dict " + i);
            foreach (KeyValuePair<int, ESymbols> kvp in x)
            {
                Debug.Log(kvp.Key + "=" + kvp.Value);
            }
            ++i;
        }
    }

    /// <summary>
    /// Swaps every visible copy of sourceSymbol for replaceSym in both window views and returns the
    /// changed (reel, offset) positions. If anything changed, matches, scatters and expands are
    /// recomputed at once. The edit lives only in the window, so the next window rebuild restores
    /// the strip symbols.
    /// </summary>
    public List<KeyValuePair<int,int>> ReplaceSymbols(ESymbols sourceSymbol, ESymbols replaceSym)
    {
        bool replace = false;
        int replaceCnt = 0;  // Used to check integrity of data structures
        int dictIndx = 0;
        List<KeyValuePair<int, int>> retPosList = new List<KeyValuePair<int, int>>();
        foreach(Dictionary<int, ESymbols> vStr in visibleSymbolDictList)
        {
            // Positions are gathered before any write, so the dictionary is not modified while its
            // keys are being enumerated.
            List<int> posKeyList = new List<int>();
            foreach (int posKey in vStr.Keys)
            {
                if(vStr[posKey] == sourceSymbol)
                {
                    posKeyList.Add(posKey);
                    replace = true;
                    ++replaceCnt;
                }
            }

            // Replace on the stop position.
            if (replace)
            {
                foreach (int posKey in posKeyList)
                {
                    visibleSymbolDictList[dictIndx][posKey] = replaceSym;
                    // The list view is indexed from zero, so the signed offset is shifted by
                    // minOffset to keep both views in step.
                    visibleSymbols[dictIndx][posKey - reelOffsetList[dictIndx].minOffset] = replaceSym;
                    retPosList.Add(new KeyValuePair<int,int>(dictIndx,posKey));
                }
            }
            ++dictIndx;
        }

        if (replace)
        {
            mmatchCache = BuildMatchCache();
            PerformEvaluationNew();
            CalcExpands();
        }

        return retPosList;
    }

    /// <summary>
    /// Lists every (reel, offset) in the current window showing sourceSymbol, including copies
    /// placed by replacements.
    /// </summary>
    public List<KeyValuePair<int, int>> GetSymbols(ESymbols sourceSymbol)
    {
        List<KeyValuePair<int, int>> retPosList = new List<KeyValuePair<int, int>>();
        int dictIndx = 0;
        foreach (Dictionary<int, ESymbols> vStr in visibleSymbolDictList)
        {
            foreach(int posKey in vStr.Keys)
            {
                if (vStr[posKey] == sourceSymbol)
                {
                    retPosList.Add(new KeyValuePair<int, int>(dictIndx, posKey));
                }
            }
            ++dictIndx;
        }        
        return retPosList;
    }

    public void ReplaceWilds()
    {
        // Applies queued overwrites to both window views and skips any offset outside the reel's
        // window. Wild replacements go first and explicit symbol replacements second, so the
        // latter win on shared positions.
        foreach(KeyValuePair<int,int> pos in wildReplacementList)
        {
            int idx = pos.Key;
            int rep = pos.Value;
            ESymbols sym = replacementSymbol;
            if(rep >= reelOffsetList[idx].minOffset)
            {
                if(rep <= reelOffsetList[idx].maxOffset)
                {
                    visibleSymbolDictList[idx][rep] = sym;
                    visibleSymbols[idx][rep - reelOffsetList[idx].minOffset] = sym;
                }
            }
        }
        foreach (KeyValuePair<KeyValuePair<int,int>, ESymbols> pos in symbolReplacementList)
        {
            int idx = pos.Key.Key;
            int rep = pos.Key.Value;
            ESymbols sym = pos.Value;
            if (rep >= reelOffsetList[idx].minOffset)
            {
                if(rep <= reelOffsetList[idx].maxOffset)
                {
                    visibleSymbolDictList[idx][rep] = sym;
                    visibleSymbols[idx][rep - reelOffsetList[idx].minOffset] = sym;
                }
            }
        }
    }

    public List<KeyValuePair<bool, SExpandInfo>> ExpandList
    {
       // Returns the live list, which CalcExpands clears and refills on each run.
       get { return expandList; }
    }

    public bool HasExpands
    {
        // True once any SetExpandSymbol call has registered a symbol.
        get { return expandSymbolList.Count > 0; }
    }
    
    void SetVisibleSymbols()
    {
        // Rebuilds both window views from the strips and current stops. For stop 5 with offsets -1
        // to 1 the reel shows strip positions 4, 5 and 6: the list holds them at indexes 0, 1 and
        // 2, and the dictionary under keys -1, 0 and 1. currentStopsList needs one entry per
        // strip.
        visibleSymbols = new List<List<ESymbols>>();
        visibleSymbolDictList = new List<Dictionary<int, ESymbols>>();
        for (int i = 0; i < stripsList.Count; ++i)
        {
            Dictionary<int, ESymbols> vstrDict = new Dictionary<int, ESymbols>();
            List<ESymbols> vstr = new List<ESymbols>();
            for (int p = reelOffsetList[i].minOffset; p <= reelOffsetList[i].maxOffset; ++p)
            {
                ESymbols sym = GetStripSymbol(currentStopsList[i] + p, stripsList[i]);
                vstr.Add(sym);
                vstrDict[p] = sym;
            }

            visibleSymbols.Add(vstr);
            visibleSymbolDictList.Add(vstrDict);
        }
    }

    // foreach symbol create the longest line that it can be
    struct SMatchDesc
    {
        public SMatchDesc(ESymbols sym, int len, int mult, HashSet<KeyValuePair<int, int>> symbolPositionsToAnimate)
        {
            this.sym = sym;
            this.len = len;
            this.mult = mult;
            this.symbolPositionsToAnimate = symbolPositionsToAnimate;
        }

        /// <summary>
        /// len counts the leading reels of the run, starting at reel 0. mult is the product of
        /// matching positions per reel over those reels, and symbolPositionsToAnimate holds (reel,
        /// offset) pairs.
        /// </summary>
        public ESymbols sym;
        public int len;
        public int mult;
        public HashSet<KeyValuePair<int, int>> symbolPositionsToAnimate;
    }
    
    List<SMatchDesc> BuildMatchCache()   // takes input from visibleSymboldDictList
    {
        // Collects the distinct symbols visible on each reel, then seeds the search with reel 0's
        // symbols, replacing each wild by the symbols it stands for so a run can start on a wild.
        // GenerateMatchCache begins at reel 1, so at least two reels are expected.
        List<HashSet<ESymbols>> symbolHashList = new List<HashSet<ESymbols>>();
        for (int i = 0; i < visibleSymbolDictList.Count; ++i)
        {
            symbolHashList.Add(new HashSet<ESymbols>());
            foreach(KeyValuePair<int, ESymbols> kvp in visibleSymbolDictList[i])
            {
                symbolHashList[i].Add(kvp.Value);
            }
        }
        
        // now check for wilds on the first reel
        HashSet<ESymbols> symbolsToSearch = new HashSet<ESymbols>();
        foreach (ESymbols sym in symbolHashList[0])
        {
            if(wildToMatchingDict.ContainsKey(sym))
            {
                foreach(ESymbols s in wildToMatchingDict[sym])
                {
                    symbolsToSearch.Add(s);
                }
            }
            else
            {
                symbolsToSearch.Add(sym);
            }
        }

        List<SMatchDesc> matchCache = new List<SMatchDesc>(); 
        GenerateMatchCache(ref symbolHashList, ref matchCache, symbolsToSearch, 1);

        return matchCache;
    }

    void DumpMatchCache(List<SMatchDesc> matchCache)
    {
        foreach(SMatchDesc sm in matchCache)
        {
            Debug.Log("Match :" + sm.sym + " len = " + sm.len);
        }
    }

    void GenerateMatchCache(ref List<HashSet<ESymbols>> symbolHashList, ref List<SMatchDesc> 
        matchCache, HashSet<ESymbols> symbolsToConsider, int reelIndex)
    {
        // Recursive ways search: at reelIndex a candidate continues if the reel shows it or a wild
        // standing for it, and a candidate that fails ends with length reelIndex. After the last
        // reel, the survivors are recorded with the full reel count. Example with three reels:
        // reel 0 {A, B}, reel 1 {A, W} where W stands for A and B, reel 2 {C}. Both candidates
        // survive reel 1, both fail at reel 2, and A and B are each recorded with length 2.
        HashSet<ESymbols> symbolsOnThisReel = new HashSet<ESymbols>();
        // consider the symbols on the preceeding symbols first
        foreach(ESymbols sym in symbolHashList[reelIndex])
        {
            if(wildToMatchingDict.ContainsKey(sym))
            {
                foreach(ESymbols s in symbolsToConsider)
                {
                    if(wildToMatchingDict[sym].Contains(s))
                    {
                        symbolsOnThisReel.Add(s);
                    }
                }
            }
        }

        // Raw symbols, wilds included, are added after the wild expansion; the intersection below
        // drops anything that was not a candidate.
        symbolsOnThisReel.UnionWith(symbolHashList[reelIndex]);

        HashSet<ESymbols> matchesFound = new HashSet<ESymbols>(symbolsOnThisReel);
        matchesFound.IntersectWith(symbolsToConsider);

        //everything that doesn't match from pool of new symbols to search for
        HashSet<ESymbols> noMatchSymbols = new HashSet<ESymbols>(symbolsToConsider);
        noMatchSymbols.ExceptWith(matchesFound);
        
        foreach (ESymbols sym in noMatchSymbols)
        {
            int multiplier = ScanForTotalMultiplier(sym, reelIndex);
            var symbolPositionsToAnimate = ScanForSymbolPositions(sym, reelIndex);
            SMatchDesc sm = new SMatchDesc(sym, reelIndex, multiplier, symbolPositionsToAnimate);
            matchCache.Add(sm);
        }
        
        if (reelIndex + 1 < symbolHashList.Count)
        {
            GenerateMatchCache(ref symbolHashList, ref matchCache,
            matchesFound, reelIndex + 1);
        }
        else
        {
            // even though all the reel matches have been found earlier we need to 
            // commit longest length for all symbols in the hash
            foreach (ESymbols sym in matchesFound)
            {
                int multiplier = ScanForTotalMultiplier(sym, reelIndex + 1);
                var symbolPositionsToAnimate = ScanForSymbolPositions(sym, reelIndex + 1);
                SMatchDesc sm = new SMatchDesc(sym, reelIndex + 1, multiplier, symbolPositionsToAnimate);
                matchCache.Add(sm);
            }
        }
    }
    
    int ScanForTotalMultiplier(ESymbols sym, int matchLen)
    {
        // Ways count: the product, over the first matchLen reels, of the positions showing sym or
        // a wild that stands for it. Two A on reel 0, and one A plus one wild for A on reel 1,
        // give 2 * 2 = 4.
        int multiplier = 1;
        for (int idx = 0; idx < matchLen; ++idx)
        {
            int count = 0;
            foreach (KeyValuePair<int, ESymbols> kvp in visibleSymbolDictList[idx])
            {
                ESymbols visSym = kvp.Value;
                if (visSym == sym)
                {
                    ++count;
                }
                else if (wildToMatchingDict.ContainsKey(visSym) &&
                    wildToMatchingDict[visSym].Contains(sym)) 
                { 
                    ++count;
                }
            }
            // Count will never be zero since we have already confirmed a match
            if (count == 0)
            {
                Debug.LogError("Hey.. we have major problems here!");
                Debug.DebugBreak();
            }
            multiplier *= count;
        }

        return multiplier;
    }

    HashSet<KeyValuePair<int,int>> ScanForSymbolPositions(ESymbols sym, int matchLen)
    {
        // Gathers the same (reel, offset) positions that ScanForTotalMultiplier counts.
        HashSet<KeyValuePair<int, int>> hs = new HashSet<KeyValuePair<int, int>>();
        for (int reelIdx = 0; reelIdx < matchLen; ++reelIdx)
        {
            // Scan the VisibleSymbolDictionary at indexes less than the matched len and add the
            // symbol positions onto an IdxOffsetList
            foreach (KeyValuePair<int, ESymbols> kvp in visibleSymbolDictList[reelIdx])
            {
                ESymbols visSym = kvp.Value;
                bool matches = false;
                if (visSym == sym)
                {
                    matches = true;
                }
                else if (wildToMatchingDict.ContainsKey(visSym) &&
                    wildToMatchingDict[visSym].Contains(sym))
                {
                    matches = true;
                }

                if( matches ) 
                {
                    KeyValuePair<int, int> valPair = new KeyValuePair<int, int>(reelIdx, kvp.Key);
                    hs.Add(valPair);
                }
            }
        }

        return hs;
    }


    void PerformEvaluationNew()
    {
        // Scatter pass: evaluates each scatter pay in descending pay order from the constructor's
        // sort and keeps every result for anticipation. It then reduces the results to one win per
        // scatter symbol. Line pays are not built here; GetGroupedPayWins derives them from
        // mmatchCache.
        PerformEvaluationSetup();
      
        List<ScatterPayWin> spwLst = new List<ScatterPayWin>();

        // Check Scatter Pay bonuses -----
        foreach (var sp in scatterPays)
        {
            ScatterPayWin ret = CheckScatterBonus(sp);
            if(ret != null)
            {
                spwLst.Add(ret);
                scatterPayAnticipationList.Add(ret);
            }
        }

        // Groups are handled in order of first appearance. Within a group, the first entry whose
        // matched count equals its MinMatchLen is chosen; otherwise the first entry, which has the
        // group's highest pay, is kept.
        while(spwLst.Count>0)
        {
            List<ScatterPayWin> swp = new List<ScatterPayWin>();
            ESymbols sym = spwLst[0].ScatterPay.MatchedSymbol;
            swp.Add(spwLst[0]);
            for(int i=1;i<spwLst.Count;++i)
            {
                if(spwLst[i].ScatterPay.MatchedSymbol == sym)
                {
                    swp.Add(spwLst[i]);
                }
            }

            foreach(ScatterPayWin s in swp)
            {
                spwLst.Remove(s);
            }
            
            bool found = false;
            foreach(ScatterPayWin s in swp)
            {
                if(s.NumSymbolsMatched == s.ScatterPay.MinMatchLen)
                {
                    found = true;
                    scatterPayList.Add(s);
                    break;
                }
            }
            if(!found)
            {
                scatterPayList.Add(swp[0]);
            }
            swp.Clear();
        }
    }

    void PerformEvaluationSetup()
    {
        // Empties the result lists so each pass starts fresh.
        bonusTriggerList.Clear();
        scatterPayList.Clear();
        scatterPayAnticipationList.Clear();
    }

    void CreateSymbolMatches()
    {
    }

    void PerformEvaluationNewJustScatters()
    {
        // Scatter pass used by SetStopsAndBetForAnticipation, with the same selection rules as
        // PerformEvaluationNew.
        PerformEvaluationSetup();

        List<ScatterPayWin> spwLst = new List<ScatterPayWin>();

        // Check Scatter Pay bonuses -----
        foreach (var sp in scatterPays)
        {
            ScatterPayWin ret = CheckScatterBonus(sp);
            if (ret != null)
            {
                spwLst.Add(ret);
                scatterPayAnticipationList.Add(ret);
            }
        }

        while (spwLst.Count > 0)
        {
            List<ScatterPayWin> swp = new List<ScatterPayWin>();
            ESymbols sym = spwLst[0].ScatterPay.MatchedSymbol;
            swp.Add(spwLst[0]);
            for (int i = 1; i < spwLst.Count; ++i)
            {
                if (spwLst[i].ScatterPay.MatchedSymbol == sym)
                {
                    swp.Add(spwLst[i]);
                }
            }

            foreach (ScatterPayWin s in swp)
            {
                spwLst.Remove(s);
            }

            bool found = false;
            foreach (ScatterPayWin s in swp)
            {
                if (s.NumSymbolsMatched == s.ScatterPay.MinMatchLen)
                {
                    found = true;
                    scatterPayList.Add(s);
                    break;
                }
            }
            if (!found)
            {
                scatterPayList.Add(swp[0]);
            }
            swp.Clear();
        }
    }

    private RandomMgr rng;

    List<List<ESymbols>> stripsList;
    List<Pays> payDefsList;
    List<Pays> bonusDefsList;
    
    List<ScatterPay> scatterPays;
    /// <summary>
    /// Per-reel window bounds: the offsets minOffset to maxOffset, inclusive, shown around each
    /// stop.
    /// </summary>
    List<Evaluator.SSymbolWindowOffset> reelOffsetList;

    /// <summary>
    /// Per reel, the strip stops collected by SetExpandSymbol, with one set per strip created in
    /// the constructor.
    /// </summary>
    List<HashSet<int>> stripsShouldExpandList = new List<HashSet<int>>();

    List<ESymbols> expandSymbolList = new List<ESymbols>();
    List<KeyValuePair<int, int>> wildReplacementList;
    ESymbols replacementSymbol;

    /// <summary>
    /// One stop per reel, each the strip index shown at window offset 0.
    /// </summary>
    List<int> currentStopsList;
    List<string> bonusTriggerList;

    List<ScatterPayWin> scatterPayList;
    List<ScatterPayWin> scatterPayAnticipationList;

    Dictionary<ESymbols, List<ESymbols>> wildToMatchingDict;
    Dictionary<ESymbols, ESymbols> symbolReplaceDict;
    /// <summary>
    /// Pending ((reel, offset), symbol) overwrites, applied by ReplaceWilds after wild
    /// replacements.
    /// </summary>
    List<KeyValuePair<KeyValuePair<int,int>, ESymbols>> symbolReplacementList
        = new List<KeyValuePair<KeyValuePair<int,int>, ESymbols>>();
    /// <summary>
    /// One (flag, info) entry per reel, written by CalcExpands.
    /// </summary>
    List<KeyValuePair<bool, SExpandInfo>> expandList 
        = new List<KeyValuePair<bool, SExpandInfo>>();

    /// <summary>
    /// Window views, null until SetVisibleSymbols first runs; visibleSymbols is indexed from 0 and
    /// visibleSymbolDictList by signed offset.
    /// </summary>
    List<List<ESymbols>> visibleSymbols;
    List<Dictionary<int, ESymbols>> visibleSymbolDictList;

    List<SMatchDesc> mmatchCache = new List<SMatchDesc>();

    /// <summary>
    /// betPerLine goes into each win built here; numReelsBet limits which reels may expand.
    /// </summary>
    long betPerLine;
    long numReelsBet;
}
