using UnityEngine;

/// <summary>
/// Declares a wheel that receives its values and weighted value and multiplier lists.
/// </summary>
public interface IWheel
{
    void SetMath( int[][] wheelValues, RandomMgr.SWeightedList[] wheelValWLists, RandomMgr.SWeightedList[] wheelMultWLists );
};
