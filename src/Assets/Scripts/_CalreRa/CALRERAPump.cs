using UnityEngine;

/// <summary>
/// The message pump between the game and its server: keeps the session's game data and the purchases to report.
/// </summary>
public class CALRERAPump : MonoBehaviour {

	public GameDataDef		gameData		= new GameDataDef();

	public static CALRERAPump FindMgr() {
		return FindObjectOfType(typeof(CALRERAPump)) as CALRERAPump;
	}

	//! Reports a purchase that billing has consumed.
	public void PurchaseProduct(long purchaseTime, string orderId, string productId, string purchaseToken) {
		PurchaseDef def = new PurchaseDef(purchaseTime, orderId, productId, purchaseToken);
		Debug.Log("Purchase " + def.productId + " order " + def.orderId);
	}

	public void ShowInAppMenu() {
		Debug.Log("In-app menu");
	}
}
