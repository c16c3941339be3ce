using System;
using System.Collections.Generic;

/// <summary>
/// A state of an FSMSystem. Transitions are checked in the order they were added.
/// </summary>
public abstract class FSMState<T> where T : class
{
	internal readonly List<KeyValuePair<Func<bool>, FSMState<T>>> transitions = new List<KeyValuePair<Func<bool>, FSMState<T>>>();

	public void AddTransition(Func<bool> transition, FSMState<T> nextState)
	{
		transitions.Add(new KeyValuePair<Func<bool>, FSMState<T>>(transition, nextState));
	}

	public virtual void DoBeforeEntering(T owner)
	{
	}

	public virtual void DoBeforeLeaving(T owner)
	{
	}
}
