/*
 * Declares a fire button that exposes its game object, a recalculable center position, and enabled
 * and preferred flags.
 */
using UnityEngine;

public interface IFireButton
{
    GameObject GetGameObject();
    Vector3 CenterPos { get; }
    void RecalcCenter();
    bool ButtonEnabled { get; }
    bool PreferredButton { get; }
};
