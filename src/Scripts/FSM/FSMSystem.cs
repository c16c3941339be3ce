using System.Collections.Generic;

/// <summary>
/// A finite state machine driven by its owner's Update. The first state added is current; a state made current with
/// SetCurrentState is entered at the next Update. Each Update follows the first true transition of the current state.
/// </summary>
public class FSMSystem<T> where T : class
{
	private List<FSMState<T>>	states			= new List<FSMState<T>>();
	private FSMState<T>			currentState;
	private bool				enterPending;

	public void AddState(FSMState<T> state)
	{
		if (currentState == null)
		{
			currentState		= state;
		}
		states.Add(state);
	}

	public void SetCurrentState(FSMState<T> state)
	{
		currentState			= state;
		enterPending			= true;
	}

	public void Update(T owner)
	{
		if (currentState == null)
		{
			return;
		}

		if (enterPending)
		{
			enterPending		= false;
			currentState.DoBeforeEntering(owner);
		}

		foreach (KeyValuePair<System.Func<bool>, FSMState<T>> transition in currentState.transitions)
		{
			if (transition.Key())
			{
				currentState.DoBeforeLeaving(owner);
				currentState	= transition.Value;
				currentState.DoBeforeEntering(owner);
				return;
			}
		}
	}
}
