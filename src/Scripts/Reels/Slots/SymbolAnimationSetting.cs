using UnityEngine;

/// <summary>
/// How a reel plays the win animation of one symbol (see ReelGameObject.PlaySymbolAnimation).
/// </summary>
public class SymbolAnimationSetting
{
	/// <summary>
	/// No initializers: unset fields stay null, 0, false or WrapMode.Default.
	/// </summary>
	public string	AnimName;
	public string	BlendAnimName;
	public float	AnimSpeed;
	public float	AnimSpeed2;
	public WrapMode	AnimWrapMode1;
	public WrapMode	AnimWrapMode2;
	public bool		AnimKeepCycling;
}
