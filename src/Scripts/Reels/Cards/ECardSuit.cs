/*
 * Lists the four standard suits as 0 to 3, and a special suit as 4.
 */
using UnityEngine;

public enum ECardSuit
{
    eSuit_Clubs = 0,
    eSuit_Diamonds,
    eSuit_Hearts,
    eSuit_Spades,
    eSuit_Special
};
