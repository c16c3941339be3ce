using UnityEngine;

public interface ICardCallBack
{
    void CardPicked( CardMove cm );
};
