using UnityEngine;

/// <summary>
/// Declares a pick bonus that takes per-row weighted lists and reports completion.
/// </summary>
public interface IPick
{
    void SetMath(RandomMgr.SWeightedList[][] rowValues, RandomMgr.SWeightedList[] rowPoops);
    bool BonusCompleted();
};
