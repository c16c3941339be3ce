/*
 * Evaluates one slot-machine spin. It reads a window of visible symbols from each reel strip at
 * the given stops, applies symbol and wild replacements, and collects line wins, bonus triggers
 * and scatter results. The constructor splits the pay definitions into line pays and bonus pays
 * and sorts them. It also builds a prefix tree of line definitions, so FindMatchingLines only
 * follows row offsets that can still match. Callers register wilds and expanding symbols, then
 * call SetStopsAndBet (or its scatter-only anticipation variant). CompleteEvaluation rebuilds the
 * window, applies per-position wild replacements, re-evaluates and works out reel expansions.
 * Results live in instance lists that each evaluation clears, so an instance holds one spin's
 * state at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Evaluator
{
    CTreeClass lineDefTree;
    /// <summary>
    /// Root of the prefix tree built by CreateLineTree2: depth k stands for reel k, and each child
    /// key is the row offset a line uses on that reel.
    /// </summary>
    CTreeClass2 topNode;
    RandomMgr rng;
    /// <summary>
    /// Read only by GetGroupedPayWins, where it decides whether wilds on reels 1 and 3 get
    /// multipliers of 3 and 5.
    /// </summary>
    bool wildMultiplierFeatureEnabled;

    /// <summary>
    /// One set per reel of strip indices where an expanding symbol also sits at both chosen
    /// neighbour offsets. The constructor creates exactly five sets, so SetExpandSymbol,
    /// WouldExpandOnReel and CalcExpands index past the end for a sixth strip.
    /// </summary>
    List<HashSet<int>> stripsShouldExpandList = new List<HashSet<int>>();
    List<List<ESymbols>> stripsList;
    /// <summary>
    /// After construction this holds only pays with an empty Bonus, sorted by descending Pay.
    /// </summary>
    List<Pays> payDefsList;
    /// <summary>
    /// Pays with a non-empty Bonus string, moved here out of payDefsList by the constructor.
    /// </summary>
    List<Pays> bonusDefsList;
    /// <summary>
    /// Outer index is the line number, compared against numLinesBet; inner index is the reel, and
    /// the value is the row offset within that reel's window.
    /// </summary>
    List<List<int>> lineDefsList;
    List<ScatterPay> scatterPays;
    /// <summary>
    /// Inclusive range of offsets around each reel's stop that is visible; both the window
    /// dictionaries and the scatter scans use it.
    /// </summary>
    List<SSymbolWindowOffset> reelOffsetList;
    /// <summary>
    /// Positions that ReplaceWilds overwrites with replacementSymbol; SetStopsAndBet and
    /// SetStopsAndBetForAnticipation empty it.
    /// </summary>
    List<KeyValuePair<int, int>> wildReplacementList;          // reel,index
    ESymbols replacementSymbol;

    //variables used in evaluation
    List<int> currentStopsList;
    /// <summary>
    /// Line wins from the last evaluation, pruned by RemoveRedundantPays.
    /// </summary>
    List<LinePayWin> linesPaidList;
    /// <summary>
    /// One entry per matching bonus line, so the same bonus name can appear several times when it
    /// matches on several bet lines.
    /// </summary>
    List<string> bonusTriggerList;
    List<ScatterPayWin> scatterPayAnticipationList;
    List<ScatterPayWin> scatterPayList;

    /// <summary>
    /// A visible symbol that is a key here is accepted by PayMatch only for the symbols in its
    /// list, even where it equals the pay symbol itself.
    /// </summary>
    Dictionary<ESymbols, List<ESymbols>> wildToMatchingDict;  // must match at least one
    /// <summary>
    /// Applied to every freshly built window by the parameterless ReplaceSymbols.
    /// </summary>
    Dictionary<ESymbols, ESymbols> symbolReplaceDict;

    List<bool> openCoffinList;
    List<bool> dropCoffinList;

    /// <summary>
    /// Per reel, symbols in window order starting at minOffset. ReplaceWilds and
    /// ReplaceSymbols(source, replace) change only visibleSymbolDictList, so after they run the two
    /// structures can differ.
    /// </summary>
    List<List<ESymbols>> visibleSymbols;
    /// <summary>
    /// Per reel, symbols keyed by window offset; all line, scatter and expand checks read this
    /// copy. Both fields stay null until the first SetVisibleSymbols, so reading results before
    /// that throws NullReferenceException.
    /// </summary>
    List<Dictionary<int,ESymbols>> visibleSymbolDictList;
    /// <summary>
    /// Lines with index numLinesBet or higher never pay.
    /// </summary>
    int numLinesBet;
    int betPerLine;
    /// <summary>
    /// Reels at index numReelsBet or higher never expand in CalcExpands.
    /// </summary>
    int numReelsBet;

    List<ESymbols> expandSymbolList = new List<ESymbols>();
    /// <summary>
    /// After CalcExpands, one entry per reel: whether that reel expands and for which symbol.
    /// </summary>
    List<KeyValuePair<bool , ESymbols> > expandList = new List<KeyValuePair<bool, ESymbols>>();

    /// <summary>
    /// Inclusive offsets around a reel's stop; for example min -1 and max 1 show three rows, with
    /// the stop in the middle.
    /// </summary>
    public struct SSymbolWindowOffset
    {
        public int minOffset;
        public int maxOffset;

        public SSymbolWindowOffset(int min,int max)
        {
            minOffset = min;
            maxOffset = max;
        }
    }

    /// <summary>
    /// Sets up the pay tables and the line tree, with a default bet of one line, one reel and one
    /// credit per line. payDefsList is the same list object as payDefinitions, so removing bonus
    /// pays and sorting also change the caller's list; the same holds for scatterPays.
    /// </summary>
    public Evaluator(RandomMgr rngMgr, 
        List<List<ESymbols>> stripDefinitions,
        List<Pays> payDefinitions,
        List<List<int>> lineDefList,
        List<ScatterPay> scatterPays,
        RandomMgr.SWeightedList numHandsWeightedList,
        RandomMgr.SWeightedList jokerMultiplierWeightedList,
        List<SSymbolWindowOffset> reelOffetList)
    {

        rng = rngMgr;
        // One set per reel, for up to five reels.
        stripsShouldExpandList.Clear();
        stripsShouldExpandList.Add(new HashSet<int>());
        stripsShouldExpandList.Add(new HashSet<int>());
        stripsShouldExpandList.Add(new HashSet<int>());
        stripsShouldExpandList.Add(new HashSet<int>());
        stripsShouldExpandList.Add(new HashSet<int>());

        wildReplacementList = new List<KeyValuePair<int,int>>();
        stripsList = stripDefinitions;
        payDefsList = payDefinitions;
        {
            // Numbering runs before the bonus pays are removed and before sorting, so LineDefIndex
            // keeps each pay's position in the list as given.
            int lineDevIndex = 0;
            foreach(Pays p in payDefinitions)
            {
                p.LineDefIndex = lineDevIndex++;
            }

            bonusDefsList = new List<Pays>();
            // Iterating over a copy lets Remove run on payDefsList without changing the collection
            // being enumerated, which would throw.
            List<Pays> tmpBonusDefsList = new List<Pays>(payDefinitions);
            foreach(Pays p in tmpBonusDefsList)
            {
                // Every pay must have a non-null Bonus string here, or this throws.
                if (p.Bonus.Length > 0)
                {
                    bonusDefsList.Add(p);
                    payDefsList.Remove(p);
                }
            }
        }

        lineDefsList = lineDefList;
        this.scatterPays = scatterPays;

        currentStopsList = new List<int>();
        linesPaidList = new List<LinePayWin>();
        bonusTriggerList = new List<string>();
        scatterPayAnticipationList = new List<ScatterPayWin>();
        scatterPayList = new List<ScatterPayWin>();
        wildToMatchingDict = new Dictionary<ESymbols, List<ESymbols>>();
        symbolReplaceDict = new Dictionary<ESymbols, ESymbols>();
        visibleSymbols = null;
        visibleSymbolDictList = null;
        this.reelOffsetList = reelOffetList;

        openCoffinList = new List<bool>();
        dropCoffinList = new List<bool>();
        // Sorting must follow the bonus split so that only line pays are ordered by descending
        // Pay.
        SortLinePays();
        // Needs lineDefsList, which is assigned above.
        CreateLineTree2();
        numLinesBet = 1;
        betPerLine = 1;
        numReelsBet = 1;
        
    }

    public bool WildMultiplierFeatureEnabled
    {
        get { return wildMultiplierFeatureEnabled; }
        set { wildMultiplierFeatureEnabled = value; }
    }

    /// <summary>
    /// Inserts each line definition as a path from topNode, reusing nodes where lines share a
    /// prefix. For example, lines [0,0,0] and [0,1,1] share the first-level node keyed 0 and then
    /// split. BuildLineDefIndexList runs only when a node is first created.
    /// </summary>
    void CreateLineTree2()
    {

        topNode = new CTreeClass2();

        foreach (List<int> lineDef in lineDefsList)
        {
            CTreeClass2 curNode = topNode;
            List<int> subPath = new List<int>();

            for (int symIdx = 0; symIdx < lineDef.Count; symIdx++)
            {
                int symVal = lineDef[symIdx];
                subPath.Add(symVal);
                CTreeClass2 tmpNode = curNode.FindChild(lineDef[symIdx]);

                if (tmpNode == null)
                {
                    tmpNode = curNode.AddChild(lineDef[symIdx], subPath);
                    tmpNode.BuildLineDefIndexList(lineDefsList);
                }

                curNode = tmpNode;
            }
        }

        // Logs every node; recursion depth equals the line length.
        DumpTree(topNode);
    }

    void DumpTree(CTreeClass2 node)
    {
        node.DumpNode();
        foreach (CTreeClass2 t in node.IntTCDict.Values)
        {
            DumpTree(t);
        }
    }

    /// <summary>
    /// Walks the tree depth-first. At depth k, for each child offset it looks up the visible symbol
    /// on reel k and descends when that symbol equals pay.Match[k], or when it is a wild key whose
    /// list contains it. At depth equal to the match length it returns a single line index for that
    /// prefix. The result therefore lists one line per distinct matching prefix, and
    /// PerformEvaluationNew then filters these by bet and PayMatch. A line offset missing from the
    /// window dictionary throws KeyNotFoundException.
    /// </summary>
    List<int> FindMatchingLines(Pays pay, CTreeClass2 node, int level)
    {
        List<int> lp = new List<int>();
        if (level < pay.Match.Length)
        {
            foreach (KeyValuePair<int, CTreeClass2> keyVal in node.IntTCDict)
            {
                Dictionary<int, ESymbols> dict = visibleSymbolDictList[level];
                ESymbols sym = dict[keyVal.Key];

                if (sym == pay.Match[level])
                {
                    lp.AddRange(FindMatchingLines(pay, keyVal.Value, level + 1).ToArray());
                }
                else if (wildToMatchingDict.ContainsKey(sym))
                {
                    bool matchWildFound = false;
                    foreach (ESymbols syWild in wildToMatchingDict[sym])
                    {
                        if (syWild == pay.Match[level])
                        {
                            matchWildFound = true;
                            break;
                        }
                    }

                    if (matchWildFound)
                    {
                        lp.AddRange(FindMatchingLines(pay, keyVal.Value, level + 1).ToArray());
                    }
                }
            }

            // Concatenates the indices from all branches; the list is empty when no path matches.
            return lp;
        }
        else
        {
            List<int> lineNums = new List<int>();

            // Only the first index stored on the node is returned, even where several lines share
            // this prefix.
            lineNums.Add(node.LineDefIndexList[0]);
            return lineNums;
        }
    }

    #region confusing_code

    void CreateLineTree()
    {
        //this function is confusing and bad at the moment.. it works ok but its confused.

        List<CTreeClass> c = new List<CTreeClass>();
        int lineLength = lineDefsList[0].Count;

        for (int i = 0; i < lineLength; i++)
        {
            c.Add(new CTreeClass(i));
        }

        foreach (List<int> l in lineDefsList)
        {
            for (int i = 0; i < l.Count; i++)
            {
                if (!c[i].IntTCDict.ContainsKey(l[i]))
                {
                    c[i].IntTCDict[l[i]] = null;
                }
            }
        }

        for (int i = 0; i < lineLength; i++)
        {
            List<int> bugFixTempList = new List<int>();
            foreach (KeyValuePair<int, CTreeClass> keyValPair in c[i].IntTCDict)
            {
                bugFixTempList.Add(keyValPair.Key);
            }

            foreach (int keyVal in bugFixTempList)
            {
                if (i + 1 < lineLength)
                {
                    c[i].IntTCDict[keyVal] = c[i + 1];
                }
            }
        }

        lineDefTree = c[0];
    }

    #endregion

    /// <summary>
    /// Returning 1 when a pays less puts larger pays first; used to sort payDefsList.
    /// </summary>
    static int LinePaidSortByDescendingWinAmount(Pays a, Pays b)
    {
        if (a.Pay < b.Pay)
        {
            return 1;
        }
        else if (a.Pay > b.Pay)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Orders scatter wins by descending base Pay of their ScatterPay.
    /// </summary>
    static int ScatterPayWinSortByDescendingWinAmount(ScatterPayWin a,ScatterPayWin b)
    {
        if (a.ScatterPay.Pay < b.ScatterPay.Pay)
        {
            return 1;
        }
        else if (a.ScatterPay.Pay > b.ScatterPay.Pay)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Orders scatter pay definitions by descending Pay, largest first.
    /// </summary>
    static int ScatterPaySortByDescendingWinAmount(ScatterPay a, ScatterPay b)
    {
        if (a.Pay < b.Pay)
        {
            return 1;
        }
        else if (a.Pay > b.Pay)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Orders scatter wins so that those matched on more strips come first.
    /// </summary>
    static int ScatterPayWinSortByDescendingIndicesAmount(ScatterPayWin a, ScatterPayWin b)
    {
        if (a.StripIndices.Length < b.StripIndices.Length)
        {
            return 1;
        }
        else if (a.StripIndices.Length > b.StripIndices.Length)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Totals only the base Pay of each line in the group, without bet or multipliers, and puts the
    /// largest total first.
    /// </summary>
    static int GroupPaySortByDescendingWinAmount(GroupPayWin a, GroupPayWin b)
    {
        int aPayTotal = 0;
        foreach (LinePayWin linePayWin in a.LinePayWinList)
        {
            aPayTotal += (linePayWin.Pay.Pay);
        }

        int bPayTotal = 0;
        foreach (LinePayWin linePayWin in b.LinePayWinList)
        {
            bPayTotal += (linePayWin.Pay.Pay);
        }

        if (aPayTotal < bPayTotal)
        {
            return 1;
        }
        else if (aPayTotal > bPayTotal)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// List.Sort is not stable, so pays with equal values may end up in any relative order.
    /// </summary>
    void SortLinePays()
    {
        payDefsList.Sort(LinePaidSortByDescendingWinAmount);

        scatterPays.Sort(ScatterPaySortByDescendingWinAmount);
    }

    /// <summary>
    /// Orders line wins by Match length, longest first; RemoveRedundantPays relies on this so that
    /// shorter wins come after longer ones.
    /// </summary>
    static int LinesPaidListSortByDescendingWinAmount(LinePayWin a, LinePayWin b)
    {
        if (a.Pay.Match.Length < b.Pay.Match.Length)
        {
            return 1;
        }
        else if (a.Pay.Match.Length > b.Pay.Match.Length)
        {
            return -1;
        }
        else
        {
            return 0;
        }
    }

    void SortLinesPaidList()
    {
        linesPaidList.Sort(LinesPaidListSortByDescendingWinAmount);
    }

    /// <summary>
    /// Each wild symbol can be registered once; a second call logs an error and pauses the Unity
    /// editor, leaving the first list in place.
    /// </summary>
    public void SetWild(ESymbols wildSymbol, List<ESymbols> symbolsMatched)
    {
        if (wildToMatchingDict.ContainsKey(wildSymbol) == false)
        {
            wildToMatchingDict[wildSymbol] = symbolsMatched;
        }
        else
        {
            Debug.LogError("345");
            Debug.Break();
        }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException if the wild symbol already has a replacement. The
    /// replacement applies from the next SetVisibleSymbols.
    /// </summary>
    public void SetWildExpand(ESymbols wildSymbol, ESymbols replaceSymbol)
    {
        symbolReplaceDict.Add(wildSymbol, replaceSymbol);
    }

    /// <summary>
    /// For every strip, records the indices holding the symbol where the positions at expandOffset1
    /// and expandOffset2 also hold it, wrapping around the strip. For example, on a 20-symbol strip
    /// with the default offsets, index 0 qualifies when indices 19 and 1 hold the same symbol.
    /// Results are unioned, so repeated calls for different symbols add up.
    /// </summary>
    public void SetExpandSymbol(ESymbols symThatExpands, int expandOffset1 = -1, int expandOffset2 = 1)
    {
        expandSymbolList.Add(symThatExpands);

        for (int i = 0; i < stripsList.Count; i++)
        {
            int len = stripsList[i].Count;
            HashSet<int> tempHash = new HashSet<int>();

            for (int expandReelsArrayIdx = 0; expandReelsArrayIdx < len; expandReelsArrayIdx++)
            {
                if (stripsList[i][expandReelsArrayIdx] == symThatExpands)
                {
                    // In C# the % operator keeps the sign of the left operand, so (0 + -1) % 20 is
                    // -1, and adding len gives 19.
                    int off1 = (expandReelsArrayIdx + expandOffset1) % len;
                    if (off1 < 0)
                    {
                        off1 += len;
                    }
                    int off2 = (expandReelsArrayIdx + expandOffset2) % len;
                    if (off2 < 0)
                    {
                        off2 += len;
                    }

                    if (stripsList[i][off1] == symThatExpands && stripsList[i][off2] == symThatExpands)
                    {
                        tempHash.Add(expandReelsArrayIdx);
                    }
                }
            }
            stripsShouldExpandList[i].UnionWith(tempHash);
        }

    }

    /// <summary>
    /// Sets the same stops and bet as SetStopsAndBet but evaluates only scatters. Line wins and
    /// bonus triggers are left empty, and no wild replacement is applied.
    /// </summary>
    public void SetStopsAndBetForAnticipation(List<int> stops, int numLines,int numReelsBet, int lineBet)
    {
        wildReplacementList.Clear();
        this.numReelsBet = numReelsBet;
        numLinesBet = numLines;
        betPerLine = lineBet;
        currentStopsList = stops;
        SetVisibleSymbols();
        PerformEvaluationNewJustScatters();
    }
    

    /// <summary>
    /// Has effect only through ReplaceWilds in CompleteEvaluation. SetStopsAndBet clears the list,
    /// so this must be called after it and before CompleteEvaluation.
    /// </summary>
    public void SetReplacementWilds(List<KeyValuePair<int, int>> replacementWilds, ESymbols replacementSymbol)
    {
        wildReplacementList = replacementWilds;
        this.replacementSymbol = replacementSymbol;
    }

    /// <summary>
    /// Checks the raw strip symbol at the stop, not the window, so window replacements do not
    /// count. The stop must already lie within the strip, because there is no wrapping here.
    /// </summary>
    public bool WouldExpandOnReel(int reelIdx, ESymbols expandSym)
    {
        bool expand = (stripsShouldExpandList[reelIdx].Contains(currentStopsList[reelIdx]) &&
            stripsList[reelIdx][currentStopsList[reelIdx]] == expandSym);

        return expand;
    }

    /// <summary>
    /// Stops at the first reel that would expand.
    /// </summary>
    public bool WouldExpandOnAnyReel(ESymbols expandSym)
    {
        for(int i = 0;i<currentStopsList.Count;i++)
        {
            if(WouldExpandOnReel(i,expandSym) == true)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// For each expanding symbol, maxHand is the longest paid line whose first symbol is that
    /// symbol. Reel i expands only when i is below maxHand and below numReelsBet, its stop is in
    /// the precomputed set, and every visible position on it shows the symbol. For example, wins of
    /// 3 and 4 of that symbol give maxHand 4, so only reels 0 to 3 can expand. Later symbols only
    /// turn entries on, so a reel that qualifies for several symbols keeps the last one.
    /// </summary>
    void CalcExpands()
    {
        expandList.Clear();
        if (expandSymbolList.Count > 0)
        {
            foreach (ESymbols expSym in expandSymbolList)
            {
                List<KeyValuePair<bool, ESymbols>> tempList = new List<KeyValuePair<bool, ESymbols>>();
                int maxHand = 0;
                foreach (LinePayWin linePayWin in linesPaidList)
                {
                    if (linePayWin.Pay.Match[0] == expSym && linePayWin.Pay.Match.Length > maxHand)
                    {
                        maxHand = linePayWin.Pay.Match.Length;
                    }
                }
                for (int i = 0; i < currentStopsList.Count; i++)
                {
                    // The window check below reads visibleSymbolDictList, so wild and symbol
                    // replacements affect it.
                    bool paid = stripsShouldExpandList[i].Contains(currentStopsList[i]) && i < maxHand && i < numReelsBet;
                    if (paid)
                    {
                        Dictionary<int, ESymbols> symList = visibleSymbolDictList[i];
                        foreach (KeyValuePair<int, ESymbols> keyValuePair in symList)
                        {
                            if (keyValuePair.Value != expSym)
                            {
                                paid = false;
                                break;
                            }
                        }
                    }
                    tempList.Add(new KeyValuePair<bool, ESymbols>(paid, expSym));
                }

                // The first symbol fills expandList with an entry for every reel; later symbols
                // overwrite by index.
                if (expandList.Count == 0)
                {
                    expandList.AddRange(tempList);
                }
                else
                {
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (tempList[i].Key)
                        {
                            expandList[i] = new KeyValuePair<bool, ESymbols>(true, expSym);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilding the window first discards replacements made earlier by ReplaceSymbols(source,
    /// replace). Wilds are then overwritten before evaluation, and expands are computed last
    /// because they read linesPaidList.
    /// </summary>
    public void CompleteEvaluation()
    {
        SetVisibleSymbols();
        ReplaceWilds();
        PerformEvaluationNew();
        CalcExpands();
    }

    /// <summary>
    /// Scans the reel's visible offsets and collects (reel, offset) pairs holding sym.
    /// </summary>
    public bool HasSymbols(int reelIndex, ESymbols sym, out HashSet<KeyValuePair<int, int>> posHash)
    {
        bool hasSymbol = false;
        posHash = new HashSet<KeyValuePair<int, int>>();

        
        for (int i = reelOffsetList[reelIndex].minOffset; i <= reelOffsetList[reelIndex].maxOffset; i++)
        {
            KeyValuePair<int, int> idxPair = new KeyValuePair<int, int>(reelIndex, i);
            if (visibleSymbolDictList[reelIndex][i] == sym)
            {
                posHash.Add(idxPair);
                hasSymbol = true;
            }
        }

        return hasSymbol;
    }

    /// <summary>
    /// Clears any replacement wilds, stores the bet, rebuilds the window and evaluates lines,
    /// bonuses and scatters. It does not call CalcExpands, so ExpandList keeps its previous
    /// contents until CompleteEvaluation.
    /// </summary>
    public void SetStopsAndBet(List<int> stops, int numLines,int numReelsBet, int lineBet)
    {
        wildReplacementList.Clear();
        this.numReelsBet = numReelsBet;
        numLinesBet = numLines;
        betPerLine = lineBet;
        currentStopsList = stops;
        SetVisibleSymbols();
        PerformEvaluationNew();
    }

    public string[] GetBonusList()
    {
        return bonusTriggerList.ToArray();
    }

    /// <summary>
    /// Returns an array snapshot; later evaluations do not change it.
    /// </summary>
    public LinePayWin[] GetLinePayWins()
    {
        return linesPaidList.ToArray();

    }

    /// <summary>
    /// Groups line wins by first symbol and match length, collecting every covered position for
    /// animation plus a multiplier for each wild position. Multipliers are cached in
    /// globalPosToWildMultiplier, so a wild shared by two groups gets the same value. Groups are
    /// returned sorted by summed base pay.
    /// </summary>
    public List<GroupPayWin> GetGroupedPayWins()
    {
        List<GroupPayWin> groupPayWins = new List<GroupPayWin>();

        Dictionary<KeyValuePair<ESymbols, int>, List<LinePayWin>> keyValuePairToLineWinAmount = new Dictionary<KeyValuePair<ESymbols, int>, List<LinePayWin>>();
        foreach (LinePayWin lineWin in linesPaidList)
        {
            KeyValuePair<ESymbols, int> keyValPair = new KeyValuePair<ESymbols, int>(lineWin.Pay.Match[0], lineWin.Pay.Match.Length);

            if (!keyValuePairToLineWinAmount.ContainsKey(keyValPair))
            {
                keyValuePairToLineWinAmount[keyValPair] = new List<LinePayWin>();
            }

            keyValuePairToLineWinAmount[keyValPair].Add(lineWin);
        }

        Dictionary<KeyValuePair<int, int>, int> globalPosToWildMultiplier = new Dictionary<KeyValuePair<int, int>, int>();

        foreach (KeyValuePair<KeyValuePair<ESymbols, int>, List<LinePayWin>> keyValPairAndLineWinList in keyValuePairToLineWinAmount)
        {
            List<LinePayWin> lineList = new List<LinePayWin>();
            Dictionary<KeyValuePair<int, int>, int> localPosToWild = new Dictionary<KeyValuePair<int, int>, int>();
            HashSet<KeyValuePair<int, int>> symPos = new HashSet<KeyValuePair<int, int>>();

            foreach (LinePayWin linePayWin in keyValPairAndLineWinList.Value)
            {
                for (int i = 0; i < linePayWin.Pay.Match.Length; i++)
                {
                    int lineIndex = linePayWin.LineIndex;
                    List<int> linePos = lineDefsList[lineIndex];
                    // linePos[i] is this line's row offset on reel i.
                    ESymbols sym = visibleSymbolDictList[i][linePos[i]];
                    // Only these two symbols receive multipliers, whatever wildToMatchingDict
                    // says.
                    if (sym == ESymbols.eSymWild || sym == ESymbols.eSymWild2)
                    {
                        KeyValuePair<int, int> pairOfPos = new KeyValuePair<int, int>(i, linePos[i]);
                        if (!localPosToWild.ContainsKey(pairOfPos))
                        {

                            if (globalPosToWildMultiplier.ContainsKey(pairOfPos))
                            {
                                localPosToWild[pairOfPos] = globalPosToWildMultiplier[pairOfPos];
                            }
                            else
                            {
                                int wildMult = 1;

                                // With the feature on, a wild on reel 1 gives 3 and one on reel 3
                                // gives 5; every other reel gives 1.
                                if (wildMultiplierFeatureEnabled)
                                {
                                    if (i == 1)
                                    {
                                        wildMult = 3;
                                    }
                                    else if (i == 3)
                                    {
                                        wildMult = 5;
                                    }
                                }

                                localPosToWild[pairOfPos] = wildMult;
                                globalPosToWildMultiplier[pairOfPos] = wildMult;
                            }
                        }

                    }
                    symPos.Add(new KeyValuePair<int, int>(i, linePos[i]));
                }
                lineList.Add(linePayWin);
            }

            GroupPayWin g = new GroupPayWin(lineList);
            g.SymbolPositionsToAnimate = symPos;
            int specialMultiplier = 1;

            // Doubles for each expanded reel within the match length; for example, a 3-match with
            // reels 0 and 2 expanded gives 4. This relies on CalcExpands having filled expandList,
            // otherwise indexing it throws.
            if (expandSymbolList.Contains(keyValPairAndLineWinList.Key.Key))
            {
                int cnt = lineList[0].Pay.Match.Length;
                for (int i = 0; i < cnt; i++)
                {
                    if (expandList[i].Key)
                    {
                        specialMultiplier *= 2;
                    }
                }
            }

            g.SpecialMultiplier = specialMultiplier;
            foreach (KeyValuePair<KeyValuePair<int, int>, int> posToWildMult in localPosToWild)
            {
                g.AddWild(posToWildMult.Key, posToWildMult.Value);
            }

            groupPayWins.Add(g);
        }

        groupPayWins.Sort(GroupPaySortByDescendingWinAmount);

        return groupPayWins;
    }

    public ScatterPayWin[] GetScatterPayWinsForAnticipation()
    {
        return scatterPayAnticipationList.ToArray();
    }

    public ScatterPayWin[] GetScatterPayWins()
    {
        return scatterPayList.ToArray();
    }

    /// <summary>
    /// Wraps the position both ways; on a 30-symbol strip, position -1 gives -1 % 30 = -1, which
    /// becomes 29.
    /// </summary>
    ESymbols GetStripSymbol(int stop, List<ESymbols> strip)
    {
        int idx = stop % strip.Count;
        if (idx < 0)
        {
            idx += strip.Count;
        }

        return strip[idx];
    }

    /// <summary>
    /// An offset outside the window pauses the editor but still continues. A key missing from the
    /// dictionary returns eInvalid.
    /// </summary>
    ESymbols GetVisibleSymbol(int offset, Dictionary<int, ESymbols> visibleStrip, SSymbolWindowOffset soff)
    {
        if (offset < soff.minOffset || offset > soff.maxOffset)
        {
            Debug.Break();
        }

        if (visibleStrip.ContainsKey(offset) == false)
        {
            Debug.Break();
            return ESymbols.eInvalid;
        }

        return visibleStrip[offset];
    }

    /// <summary>
    /// Scans the window from minOffset down and returns at the first match, leaving offset at that
    /// row. Only eSymWild is treated as a wild here; other wild keys are not.
    /// </summary>
    bool MatchScatterSymbol(ESymbols matchSymbol, int stop, Dictionary<int, ESymbols> strip, out int offset, SSymbolWindowOffset soff)
    {
        for (offset = soff.minOffset; offset <= soff.maxOffset; offset++)
        {
            ESymbols visSym = GetVisibleSymbol(offset, strip, soff);

            if (visSym == matchSymbol)
            {
                return true;
            }

            if (visSym == ESymbols.eSymWild && wildToMatchingDict.ContainsKey(ESymbols.eSymWild))
            {
                List<ESymbols> matchingSymbols = wildToMatchingDict[ESymbols.eSymWild];
                if (matchingSymbols.Contains(matchSymbol))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Counts each reel whose window shows the scatter symbol, one position per reel. If
    /// RequiredLastSymbol is set and shows on the last reel, that counts again and sets autoReveal.
    /// For example, scatters on reels 0, 2 and 4 plus the required symbol on reel 4 give 4. The
    /// count is capped at MaxMatchLen, and zero matches give null.
    /// </summary>
    ScatterPayWin CheckScatterBonus(ScatterPay sp)
    {
        int numStripsMatched = 0;
        int stripIndex = 0;

        List<int> symbolStripIndices = new List<int>();
        List<int> symbolPositions = new List<int>();

        foreach (Dictionary<int, ESymbols> symbolList in visibleSymbolDictList)
        {
            int offset = 0;
            if (MatchScatterSymbol(sp.MatchedSymbol, currentStopsList[stripIndex], symbolList, out offset, reelOffsetList[stripIndex]))
            {
                symbolPositions.Add(offset);
                symbolStripIndices.Add(stripIndex);
                numStripsMatched++;
            }
            stripIndex++;
        }

        bool autoReveal = false;

        if (sp.RequiredLastSymbol != ESymbols.eInvalid)
        {
            stripIndex = currentStopsList.Count - 1;
            int off;
            if (MatchScatterSymbol(sp.RequiredLastSymbol, currentStopsList[stripIndex], visibleSymbolDictList[stripIndex], out off, reelOffsetList[stripIndex]))
            {
                symbolPositions.Add(off);
                symbolStripIndices.Add(stripIndex);
                autoReveal = true;
                numStripsMatched++;
            }
        }

        if (numStripsMatched > sp.MaxMatchLen)
        {
            numStripsMatched = sp.MaxMatchLen;
        }

        if (numStripsMatched > 0)
        {
            return new ScatterPayWin(sp, numStripsMatched, autoReveal, betPerLine, symbolStripIndices.ToArray(), symbolPositions.ToArray());
        }

        return null;
    }

    /// <summary>
    /// Compares the pay's symbols left to right with the line's visible symbols, so a 3-symbol pay
    /// checks only reels 0 to 2. A wild-key symbol passes only if its list contains the pay symbol.
    /// </summary>
    bool PayMatch(Pays pay, ref List<int> lineDef)
    {
        int i = 0;

        foreach (ESymbols sy in pay.Match)
        {
            ESymbols ySym = visibleSymbolDictList[i][lineDef[i]];

            if (wildToMatchingDict.ContainsKey(ySym))
            {
                bool matchWildFound = false;
                foreach (ESymbols syWild in wildToMatchingDict[ySym])
                {
                    if (syWild == sy)
                    {
                        matchWildFound = true;
                        break;
                    }
                }

                if (!matchWildFound)
                {
                    return false;
                }
            }
            else if (sy != ySym)
            {
                return false;
            }

            i++;
        }

        return true;
    }


    /// <summary>
    /// Same rule as the line version, but over a plain list of symbols indexed by reel.
    /// </summary>
    bool PayMatch(Pays pay, List<ESymbols> symbols)
    {
        int i = 0;

        foreach (ESymbols sy in pay.Match)
        {
            ESymbols ySym = symbols[i];

            if (wildToMatchingDict.ContainsKey(ySym))
            {
                bool matchWildFound = false;
                foreach (ESymbols syWild in wildToMatchingDict[ySym])
                {
                    if (syWild == sy)
                    {
                        matchWildFound = true;
                        break;
                    }
                }

                if (!matchWildFound)
                {
                    return false;
                }
            }
            else if (sy != ySym)
            {
                return false;
            }

            i++;
        }

        return true;
    }

    /// <summary>
    /// Single pass over each window: a replaced symbol is not looked up again. List index i maps to
    /// dictionary offset minOffset + i, which keeps both structures in step.
    /// </summary>
    void ReplaceSymbols()
    {
        int reelIdx = 0;
        foreach (List<ESymbols> match in visibleSymbols)
        {
            for (int i = 0; (i < match.Count); i++)
            {
                ESymbols s = match[i];
                if (symbolReplaceDict.ContainsKey(s))
                {
                    match[i] = symbolReplaceDict[s];
                    visibleSymbolDictList[reelIdx][reelOffsetList[reelIdx].minOffset + i] = match[i];
                }
            }
            reelIdx++;
        }
    }

    /// <summary>
    /// Overwrites every visible sourceSymbol in the dictionaries only and returns the (reel,
    /// offset) pairs it changed. If anything changed, it re-evaluates lines and scatters and
    /// recomputes expands on the altered window.
    /// </summary>
    public List<KeyValuePair<int,int>> ReplaceSymbols(ESymbols sourceSymbol, ESymbols replaceSym)
    {
        bool foundSym = false;
        int count = 0;
        List<KeyValuePair<int, int>> stripToIndex = new List<KeyValuePair<int,int>>();

        int reelIdx = 0;

        foreach (Dictionary<int,ESymbols> vsDict in visibleSymbolDictList)
        {
            List<int> tempList = new List<int>();
            foreach (int idx in vsDict.Keys)
            {
                if (vsDict[idx] == sourceSymbol)
                {
                    tempList.Add(idx);
                    foundSym = true;
                    count++;
                }
            }
            if (foundSym)
            {
                foreach (int idx in tempList)
                {
                    visibleSymbolDictList[reelIdx][idx] = replaceSym;
                    stripToIndex.Add(new KeyValuePair<int, int>(reelIdx, idx));
                }
            }
            reelIdx++;
        }

        if (foundSym)
        {
            PerformEvaluationNew();
            CalcExpands();
        }


        return stripToIndex;
    }

    /// <summary>
    /// Pairs come out reel by reel, in the dictionary's enumeration order within each reel.
    /// </summary>
    public List<KeyValuePair<int, int>> GetSymbols(ESymbols sourceSymbol)
    {
        List<KeyValuePair<int, int>> posHash = new List<KeyValuePair<int, int>>();
        int reelIdx = 0;

        foreach (Dictionary<int, ESymbols> vsDict in visibleSymbolDictList)
        {
            foreach(int idx in vsDict.Keys)
            {
                if(vsDict[idx] == sourceSymbol)
                {
                    posHash.Add(new KeyValuePair<int, int>(reelIdx, idx));
                }
            }
            reelIdx++;
        }

        return posHash;
    }

    /// <summary>
    /// Overwrites each listed (reel, offset) with replacementSymbol. The dictionary indexer adds
    /// the key if that offset was not in the window.
    /// </summary>
    public void ReplaceWilds()
    {
        foreach (KeyValuePair<int,int> rsPair in wildReplacementList)
        {
            int reelIndex = rsPair.Key;
            int symbolIndex = rsPair.Value;
            ESymbols replaceSym = replacementSymbol;
            Dictionary<int, ESymbols> vsDict = visibleSymbolDictList[reelIndex];
            visibleSymbolDictList[reelIndex][symbolIndex] = replaceSym;
        }
    }

    void DumpVisibleSymbolDictList(List<Dictionary<int,ESymbols>> d)
    {
        Debug.LogWarning("Dump of visible symbol dict list");
        for(int i = 0;i<d.Count;i++)
        {
            Debug.LogWarning("reel " + i);
            foreach(KeyValuePair<int,ESymbols> kp in d[i])
            {
                Debug.LogWarning("idx = " + kp.Key + " val = " + kp.Value);
            }
        }
    }

    public List<bool> OpenCoffinList
    {
        get
        {
            return openCoffinList;
        }
    }

    public List<bool> DropCoffinList
    {
        get
        {
            return dropCoffinList;
        }
    }

    public List<KeyValuePair<bool, ESymbols>> ExpandList
    {
        get
        {
            return expandList;
        }
    }

    /// <summary>
    /// True once SetExpandSymbol has been called at least once.
    /// </summary>
    public bool HasExpands
    {
        get
        {
            return expandSymbolList.Count > 0;
        }
    }

    /// <summary>
    /// Rebuilds both window structures from the current stops, discarding any earlier replacements,
    /// then applies symbolReplaceDict. For example, stop 10 with window -1..1 reads strip positions
    /// 9, 10 and 11.
    /// </summary>
    void SetVisibleSymbols()
    {
        visibleSymbols = new List<List<ESymbols>>();
        visibleSymbolDictList = new List<Dictionary<int, ESymbols>>();

        for (int stripIndex = 0; stripIndex < stripsList.Count; stripIndex++)
        {
            Dictionary<int, ESymbols> visDict = new Dictionary<int, ESymbols>();
            List<ESymbols> visSym = new List<ESymbols>();

            for (int i = reelOffsetList[stripIndex].minOffset; i <= reelOffsetList[stripIndex].maxOffset; i++)
            {
                ESymbols sym = GetStripSymbol(currentStopsList[stripIndex] + i, stripsList[stripIndex]);
                visSym.Add(sym);
                visDict[i] = sym;
            }
            visibleSymbols.Add(visSym);
            visibleSymbolDictList.Add(visDict);
        }

        ReplaceSymbols();
    }

    /// <summary>
    /// Returns the bonus name of the first bonus pay, in list order, that matches the line, or an
    /// empty string.
    /// </summary>
    string CheckBonus(List<int> lineDef)
    {
        foreach (Pays pd in bonusDefsList)
        {
            if (pd.Bonus.Length > 0 && PayMatch(pd, ref lineDef))
            {
                return pd.Bonus;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Because payDefsList is sorted by descending Pay, this returns the highest-paying matching
    /// pay, or null.
    /// </summary>
    Pays CheckLineWin(List<int> lineDef)
    {
        foreach (Pays pd in payDefsList)
        {
            if (pd.Bonus.Length == 0 && PayMatch(pd, ref lineDef))
            {
                return pd;
            }
        }

        return null;
    }

    #region wins

    /// <summary>
    /// After sorting longest first, a later win with the same first symbol is removed when its line
    /// uses the same offsets as the earlier win over the later win's length. For example, a 5-match
    /// on line A and a 3-match on line B, where both lines share their first three offsets, leaves
    /// only the 5-match. Equal-length duplicates on the same offsets are removed too.
    /// </summary>
    void RemoveRedundantPays()
    {
        SortLinesPaidList();

        bool removalMade = true;

        // Each removal shifts indices, so the scan restarts from the beginning until a full pass
        // removes nothing.
        while (removalMade)
        {
            removalMade = false;
            for (int curPayWinIdx = 0; curPayWinIdx < linesPaidList.Count && !removalMade; curPayWinIdx++)
            {
                int len = linesPaidList[curPayWinIdx].Pay.Match.Length;
                ESymbols constSymbolOnLeft = linesPaidList[curPayWinIdx].Pay.Match[0];

                List<int> linedefMaster = lineDefsList[linesPaidList[curPayWinIdx].LineIndex];
                for (int compWinIdx = curPayWinIdx + 1; compWinIdx < linesPaidList.Count && !removalMade; compWinIdx++)
                {
                    int lenComp = linesPaidList[compWinIdx].Pay.Match.Length;
                    List<int> linedefComp = lineDefsList[linesPaidList[compWinIdx].LineIndex];
                    ESymbols constSymbolOnLeftComp = linesPaidList[compWinIdx].Pay.Match[0];

                    if (constSymbolOnLeft != constSymbolOnLeftComp)
                    {
                        continue;
                    }

                    {
                        bool exactMatch = true;
                        for (int i = 0; i < lenComp && exactMatch; i++)
                        {
                            if (linedefMaster[i] != linedefComp[i])
                            {
                                exactMatch = false;
                            }
                        }

                        if (exactMatch)
                        {
                            removalMade = true;
                            linesPaidList.RemoveAt(compWinIdx);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears all results, then for every line pay and every bonus pay walks the tree and keeps bet
    /// lines that PayMatch confirms. After that it prunes overlapping line wins and evaluates
    /// scatters. Both the window and wildToMatchingDict must be set before this runs.
    /// </summary>
    void PerformEvaluationNew()
    {
        bonusTriggerList.Clear();
        linesPaidList.Clear();
        scatterPayList.Clear();
        scatterPayAnticipationList.Clear();

        int payDefIndex = 0;

        bool haveBonus = bonusDefsList.Count > 0;

        foreach (Pays pd in payDefsList)
        {
            List<int> linesFound = FindMatchingLines(pd, topNode, 0);

            for (int i = 0; i < linesFound.Count; i++)
            {
                int lineNum = linesFound[i];

                if (lineNum < numLinesBet)
                {
                    List<int> linedef = lineDefsList[lineNum];

                    if (PayMatch(pd, ref linedef))
                    {
                        LinePayWin linePayWin = new LinePayWin(lineNum, betPerLine, pd);
                        linesPaidList.Add(linePayWin);
                    }
                }
            }
        }

        foreach (Pays bonusDef in bonusDefsList)
        {
            List<int> linesFound = FindMatchingLines(bonusDef, topNode, 0);

            for (int i = 0; i < linesFound.Count; i++)
            {
                int lineNum = linesFound[i];

                if (lineNum < numLinesBet)
                {
                    List<int> linedef = lineDefsList[lineNum];

                    if (bonusDef.Bonus.Length > 0 && PayMatch(bonusDef, ref linedef))
                    {
                        if (bonusDef.Bonus != string.Empty)
                        {
                            bonusTriggerList.Add(bonusDef.Bonus);
                        }
                    }
                }
            }
        }

        RemoveRedundantPays();

        EvalScatters();
    }

    /// <summary>
    /// True when at least minLen reels matched and reels 0 to minLen-1 are all among them. For
    /// example, minLen 3 with strip indices {0,1,3} is false because reel 2 is missing.
    /// </summary>
    public bool AdjacentScatterMatch(int minLen, ScatterPayWin sp)
    {
        bool adjacentScatterMatchLenFound = false;
        if (sp.NumSymbolsMatched >= minLen)
        {
            adjacentScatterMatchLenFound = true;

            for (int i = 0; i < minLen && adjacentScatterMatchLenFound; i++)
            {
                bool foundScatterIndex = false;
                for (int j = 0; j < sp.StripIndices.Length && foundScatterIndex == false; j++)
                {
                    if (sp.StripIndices[j] == i)
                    {
                        foundScatterIndex = true;
                    }
                }
                adjacentScatterMatchLenFound &= foundScatterIndex;
            }
        }

        return adjacentScatterMatchLenFound;
    }

    /// <summary>
    /// Leaves line wins and bonus triggers empty so that only scatter results come from this
    /// evaluation.
    /// </summary>
    public void PerformEvaluationNewJustScatters()
    {
        bonusTriggerList.Clear();
        linesPaidList.Clear();
        scatterPayAnticipationList.Clear();
        scatterPayList.Clear();

        EvalScatters();
    }

    #endregion
}
