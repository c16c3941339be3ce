/*
 * Scores a hand of cards for a card game whose draws come from RandomMgr. Evaluate groups the
 * cards by suit and by rank, counts the jokers, and draws a random multiplier for each joker from
 * the multiplier table. It then tests hand types from best to worst, letting each joker stand in
 * for any missing card. The first test that passes picks the hand, and the pay is that hand's pay
 * table entry times the product of the joker multipliers. The deal table is only held here and
 * handed out through a property.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A value type, so each copy placed into the grouping lists is independent of the caller's card.
/// </summary>
public struct SCard
{
    public ECardRank rank;
    public ECardSuit suit;

    public SCard(ECardRank rank, ECardSuit suit)
    {
        this.rank = rank;
        this.suit = suit;
    }
}

public class EvaluatorCard
{
    private readonly Dictionary<ECardHand, int> payTable;
    /// <summary>
    /// Weighted list that each joker draws its multiplier from, one draw per joker.
    /// </summary>
    private readonly RandomMgr.SWeightedList multiplierTable;
    private readonly RandomMgr.SWeightedList dealHandTypeTable;
    private RandomMgr rng;


    /// <summary>
    /// Being private, this blocks construction without the tables, so the readonly fields are
    /// always set by the public constructor.
    /// </summary>
    private EvaluatorCard() { }

    public EvaluatorCard(RandomMgr rng, Dictionary<ECardHand, int> cardHandPaytable, RandomMgr.SWeightedList multiplierTable, RandomMgr.SWeightedList dealHandTypeTable)
    {
        this.rng = rng;
        this.payTable = cardHandPaytable;
        this.multiplierTable = multiplierTable;
        this.dealHandTypeTable = dealHandTypeTable;
    }


    /// <summary>
    /// Returns joker multipliers of this hand. Note that we need to return array of multipliers, since they can be different for each joker.
    /// </summary>
    private int GetJokerMultipliers(List<SCard> cards, out int[] multipliers)
    {
        int multipliersFinal = 1;
        multipliers = new int[cards.Count];

        for(int i=0; i< cards.Count; ++i)
        {
            if (cards[i].rank == ECardRank.eCard_Joker)
            {
                multipliers[i] = rng.ValueFromWeighted(multiplierTable);
            }
            else
            {
                multipliers[i] = 1;
            }
            multipliersFinal *= multipliers[i];
        }
        return multipliersFinal;
    }

    public RandomMgr.SWeightedList DealHandTypeTable
    {
        get { return dealHandTypeTable;  }
    }

    /// <summary>
    /// The multipliers array lines up with the cards by index. An empty list ends as NoMatch with a
    /// multiplier of 1.
    /// </summary>
    public ECardHand Evaluate(List<SCard> cards, out int[] multipliers, out int pay)
    {     
        ECardHand cardHand = ECardHand.eHand_NoMatch;

        // determine all hands presented in given cards
        Dictionary<ECardSuit, List<SCard>> suitCardDict = new Dictionary<ECardSuit, List<SCard>>();
        Dictionary<ECardRank, List<SCard>> rankCardDict = new Dictionary<ECardRank, List<SCard>>();

        // Each map key holds its cards, so a map's Count is the number of distinct suits or ranks
        // and a list's Count is how many cards share it.
        foreach (var card in cards)
        {
            if (suitCardDict.ContainsKey(card.suit))
            {
                suitCardDict[card.suit].Add(card);
            }
            else
            {
                List<SCard> suitList = new List<SCard>();
                suitList.Add(card);
                suitCardDict.Add(card.suit, suitList);
            }

            if (rankCardDict.ContainsKey(card.rank))
            {
                rankCardDict[card.rank].Add(card);
            }
            else
            {
                List<SCard> rankList = new List<SCard>();
                rankList.Add(card);
                rankCardDict.Add(card.rank, rankList);
            }
        }

        int jokerCount = GetJokerCount(rankCardDict);
        // The draws happen before any hand test, so jokers consume random values even when the
        // hand ends as NoMatch.
        int jokerMultiplier = GetJokerMultipliers(cards, out multipliers);

        // Check for hands in strict best first order
        if (IsFiveOfAKind(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_FiveOfKind;
        }
        else
        if (IsRoyalFlush(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_RoyalFlush;
        }
        else
        if (IsStraightFlush(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_StraightFlush;
        }
        else
        if (IsFourOfAKind(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_FourOfKind;
        }
        else
        if (IsFullHouse(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_FullHouse;
        }
        else
        if (IsFlush(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_Flush;
        }
        else
        if (IsStraight(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_Straight;
        }
        else
        if (IsThreeOfAKind(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_ThreeOfKind;
        }
        else
        if (IsTwoPair(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_TwoPair;
        }
        else
        if (IsPair(rankCardDict, suitCardDict, jokerCount))
        {
            cardHand = ECardHand.eHand_Pair;
        }



        // The pay table needs an entry for every hand this method can return, NoMatch included, or
        // the Dictionary indexer throws KeyNotFoundException.
        pay = payTable[cardHand] * jokerMultiplier;

        return cardHand;
    }

    /// <summary>
    /// Jokers are grouped under their own rank key, so their count is that list's length, or 0 when
    /// the key is absent.
    /// </summary>
    private int GetJokerCount(Dictionary<ECardRank, List<SCard>> rankCardDict)
    {
        int jokerCount = 0;

        if (rankCardDict.ContainsKey(ECardRank.eCard_Joker))
        {
            jokerCount = rankCardDict[ECardRank.eCard_Joker].Count;
        }
        return jokerCount;
    }

    private bool IsRoyalFlush(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        // Uses the same suit rule as IsFlush: one suit, or two suits when jokers are present.
        if (suitCardDict.Count == 1 || (suitCardDict.Count == 2 && jokerCount > 0))
        {
            // Check if we have 10 J Q K A
            int count = 0;
            for (ECardRank iRank = ECardRank.eCard_10; iRank <= ECardRank.eCard_A; ++iRank)
            {
                if (rankCardDict.ContainsKey(iRank))
                {
                    count++;
                }
            }
            // Each joker fills one missing rank, so with two jokers, three distinct ranks from the
            // counted range are enough.
            if (count >= (5 - jokerCount))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsStraightFlush(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        // Both tests run on the same joker count, so each one checks only its own pattern.
        return (IsFlush(rankCardDict, suitCardDict, jokerCount) && IsStraight(rankCardDict, suitCardDict, jokerCount));
    }

    private bool IsFlush(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        // For example, four hearts plus one joker make two distinct suits, and this accepts them
        // as a flush.
        if (suitCardDict.Count == 1 || (suitCardDict.Count == 2 && jokerCount > 0))
        {
            return true;
        }
        return false;
    }

    private bool IsStraight(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        // The first run is A 2 3 4 5: the ace also plays low, just below the two.
        for (ECardRank iRank = ECardRank.eCard_2 - 1; iRank <= ECardRank.eCard_10; ++iRank)
        {
            int count = 0;
            // The window covers five ranks in a row starting at iRank. A rank below eCard_2 is
            // looked up as the ace.
            for (ECardRank iInnerRank = iRank; iInnerRank < (iRank + 5); ++iInnerRank)
            {
                if (rankCardDict.ContainsKey(iInnerRank < ECardRank.eCard_2 ? ECardRank.eCard_A : iInnerRank))
                {
                    count++;
                }
            }
            // For example, three of a window's five ranks plus two jokers count as a straight. Any
            // window that meets this returns true at once.
            if (count >= (5 - jokerCount))
            {
                return true;
            }
        }
        return false;
    }

    private bool IsFiveOfAKind(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        foreach (var rank in rankCardDict)
        {
            // The joker key is skipped because its cards are already counted through jokerCount.
            if (rank.Key == ECardRank.eCard_Joker)
                continue;

            // For example, three eights plus two jokers give 3 + 2 = 5.
            if (rank.Value.Count + jokerCount >= 5)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsFourOfAKind(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        foreach (var rank in rankCardDict)
        {
            if (rank.Key == ECardRank.eCard_Joker)
                continue;

            // Reached only after the five-of-a-kind, royal flush and straight flush tests have all
            // failed.
            if (rank.Value.Count + jokerCount >= 4)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsFullHouse(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        // Note that only real rank count matters here, J J A A J can be FullHouse also
        return ((rankCardDict.Count == 2) || (rankCardDict.Count == 3 && jokerCount > 0));
    }

    private bool IsThreeOfAKind(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        foreach (var rank in rankCardDict)
        {
            if (rank.Key == ECardRank.eCard_Joker)
                continue;

            // One rank plus the jokers reaching three is enough, with no check of the other cards.
            if (rank.Value.Count + jokerCount >= 3)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsTwoPair(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        int pairs = 0;
        foreach (var rank in rankCardDict)
        {
            if (rank.Key == ECardRank.eCard_Joker)
                continue;

            // A rank counts as a pair when its own cards plus the jokers still left reach two.
            if (rank.Value.Count + jokerCount >= 2)
            {
                pairs++;
                // Each counted pair uses up one joker, with the count held at zero, so one joker
                // never fills two pairs.
                jokerCount--;
                jokerCount = (jokerCount < 0) ? 0 : jokerCount;

                if (pairs == 2)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private bool IsPair(Dictionary<ECardRank, List<SCard>> rankCardDict, Dictionary<ECardSuit, List<SCard>> suitCardDict, int jokerCount)
    {
        foreach (var rank in rankCardDict)
        {
            if (rank.Key == ECardRank.eCard_Joker)
                continue;

            // For example, a single king plus one joker counts as a pair.
            if (rank.Value.Count + jokerCount >= 2)
            {
                return true;
            }
        }
        return false;
    }
}
