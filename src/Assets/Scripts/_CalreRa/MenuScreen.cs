using UnityEngine;

/// <summary>
/// The game's menu screen: Banking shows the fantasy-mode setting on its toggle button.
/// </summary>
public class MenuScreen : MonoBehaviour {

	public ButtonScript		fantasyModeButton;

	public static MenuScreen FindMgr() {
		return FindObjectOfType(typeof(MenuScreen)) as MenuScreen;
	}
}
