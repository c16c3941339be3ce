using UnityEngine;

/// <summary>
/// The expanded symbol shown over a whole reel when the evaluator expands that reel's symbol.
/// </summary>
public class ExpandController : MonoBehaviour {

	public void Show(bool show)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = show;
		}
	}
}
