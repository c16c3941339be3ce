/*
 * Declares a callback that receives the SgoMove of a picked card.
 */
using UnityEngine;

public interface ICardCallBack
{
    void CardPicked( SgoMove cm );
};
