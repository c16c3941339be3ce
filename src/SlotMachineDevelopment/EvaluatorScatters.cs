using System.Collections.Generic;

public partial class Evaluator
{
    // Every scatter win found goes to the anticipation list; per scatter symbol, the win whose count equals its
    // minimum match length (else the first found) is the one paid.
    void EvalScatters()
    {
        List<ScatterPayWin> spwLst = new List<ScatterPayWin>();

        foreach (ScatterPay sp in scatterPays)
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
            ESymbols sym = spwLst[0].ScatterPay.MatchedSymbol;
            List<ScatterPayWin> swp = spwLst.FindAll(s => s.ScatterPay.MatchedSymbol == sym);
            spwLst.RemoveAll(s => s.ScatterPay.MatchedSymbol == sym);

            ScatterPayWin paid = swp.Find(s => s.NumSymbolsMatched == s.ScatterPay.MinMatchLen);
            scatterPayList.Add(paid != null ? paid : swp[0]);
        }
    }
}
