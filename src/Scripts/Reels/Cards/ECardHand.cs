/*
 * Lists poker hands from five of a kind, valued 0, to no match, valued 10.
 */
using UnityEngine;

public enum ECardHand
{
    eHand_FiveOfKind = 0,
    eHand_RoyalFlush,
    eHand_StraightFlush,
    eHand_FourOfKind,
    eHand_FullHouse,
    eHand_Flush,
    eHand_Straight,
    eHand_ThreeOfKind,
    eHand_TwoPair,
    eHand_Pair,
    eHand_NoMatch
};
