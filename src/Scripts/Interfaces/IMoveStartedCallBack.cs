/*
 * Declares a callback that is notified with the SgoMove when a move starts.
 */
using UnityEngine;

public interface IMoveStartedCallBack
{
	void MoveStarted( SgoMove cm );
}
