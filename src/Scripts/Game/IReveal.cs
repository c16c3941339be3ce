/*
 * Declares show, hide, perform and reset operations for an element that can be revealed.
 */
using UnityEngine;

public interface IReveal
{
    void Show();
    void Hide();
    void Perform();
    void Reset();
};
