/*
 * Start has to run before anything uses bank or menuCanvas. It looks both up, routes the canvas's
 * buy, install and close buttons here and, when a server address is set, fixes the static post
 * URLs and starts the loop. Each pass of the loop records the session length, waits for the
 * game-data post to finish, then waits for the message fetch, then sleeps pumpSeconds, so two
 * passes never overlap. FromJson and ToJson convert between JSON text and the Hashtable/ArrayList
 * trees that the message and post definitions use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

/// <summary>
/// The message pump between the game and its server: every pumpSeconds it posts the session's game data and fetches the
/// server's messages (ads, bonuses, settings), kept in date order, and loads their images into ProceduralCanvas's cache.
/// It posts the purchases billing has consumed and shows the server's in-app menu through ProceduralCanvas.
/// </summary>
public class CALRERAPump : MonoBehaviour {

	private const string	cMessagesPath	= "/messages";
	private const string	cGameDataPath	= "/gamedata";
	private const string	cPurchasePath	= "/purchase";

	public string			serverAddress	= string.Empty;		// host:port of the game's server (set in the inspector)
	public float			pumpSeconds		= 60.0f;
	public GameDataDef		gameData		= new GameDataDef();
	public List<MessageDef>	messages		= new List<MessageDef>();	// by date

	private Banking				bank;
	private ProceduralCanvas	menuCanvas;
	private float				sessionStart;

	public static CALRERAPump FindMgr() {
		return FindObjectOfType(typeof(CALRERAPump)) as CALRERAPump;
	}

	void Start() {
		bank = Banking.FindMgr();
		menuCanvas = ProceduralCanvas.FindMgr();
		if (menuCanvas != null) {
			menuCanvas.SetButtonActionToDelegate("buy", BuyPressed);
			menuCanvas.SetButtonActionToDelegate("install", InstallPressed);
			menuCanvas.SetButtonActionToDelegate("close", ClosePressed);
		}
		// Without an address the buttons are still routed here, but no pump runs, so messages
		// keeps whatever the inspector set and InAppMenu searches only that list.
		if (serverAddress == string.Empty) {
			Debug.LogWarning("CALRERAPump: no server address, no messages");
			return;
		}
		GameDataDef.urlString = "http://" + serverAddress + cGameDataPath;
		PurchaseDef.urlString = "http://" + serverAddress + cPurchasePath;
		sessionStart = Time.time;
		StartCoroutine(PumpRoutine());
	}

	IEnumerator PumpRoutine() {
		while (true) {
			// Counts whole seconds since Start, e.g. 125.8 s elapsed gives 125; it is set before
			// each post, so every report carries the running session length.
			gameData.sessionTimeSeconds = Math.Floor(Time.time - sessionStart);
			yield return StartCoroutine(PostRoutine(gameData));
			yield return StartCoroutine(FetchMessagesRoutine());
			yield return new WaitForSeconds(pumpSeconds);
		}
	}

	IEnumerator FetchMessagesRoutine() {
		WWW w = new WWW("http://" + serverAddress + cMessagesPath);
		yield return w;
		// On failure the previous messages list and its images stay as they were, and the next
		// pass tries again.
		if (w.error != null) {
			Debug.LogError("Messages not fetched: " + w.error);
			yield break;
		}
		// The reply must be a JSON object; any of the ads, bonuses and settings keys may be
		// absent.
		Hashtable ht = (Hashtable)FromJson(w.text);
		List<MessageDef> defs = new List<MessageDef>();
		if (ht.ContainsKey("ads")) {
			defs.AddRange(AdDef.Parse((ArrayList)ht["ads"]));
		}
		if (ht.ContainsKey("bonuses")) {
			defs.AddRange(BonusDef.Parse((ArrayList)ht["bonuses"]));
		}
		if (ht.ContainsKey("settings")) {
			defs.AddRange(SettingsDef.Parse((ArrayList)ht["settings"]));
		}
		// MessageDef supplies the ordering; InAppMenu relies on it and takes the last match as the
		// newest.
		defs.Sort();
		messages = defs;
		Debug.Log("Messages from " + serverAddress + ": " + messages.Count);

		// images is rebuilt on every fetch, so duplicates are skipped only within one reply and
		// each pass requests every image again; the loads are started without being awaited.
		List<string> images = new List<string>();
		foreach (MessageDef def in messages) {
			foreach (string image in def.GetImagesToLoad()) {
				if (menuCanvas != null && !images.Contains(image)) {
					images.Add(image);
					StartCoroutine(menuCanvas.LoadJpgToCacheRoutine(serverAddress + "/" + image));
				}
			}
		}
	}

	IEnumerator PostRoutine(PostDef def) {
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		WWW w = new WWW(def.Url, Encoding.UTF8.GetBytes(ToJson(def.ToHash())), headers);
		yield return w;
		if (w.error != null) {
			Debug.LogError("Post to " + def.Url + " failed: " + w.error);
		}
	}

	//! Reports a purchase that billing has consumed.
	public void PurchaseProduct(long purchaseTime, string orderId, string productId, string purchaseToken) {
		PurchaseDef def = new PurchaseDef(purchaseTime, orderId, productId, purchaseToken);
		Debug.Log("Purchase " + def.productId + " order " + def.orderId);
		StartCoroutine(PostRoutine(def));
	}

	//! The newest in-app menu from the server that has started, leaving out those that sell while billing is not ready.
	public AdDef InAppMenu() {
		AdDef menu = null;
		foreach (MessageDef def in messages) {
			AdDef ad = def as AdDef;
			// Walks the whole list instead of stopping at the first hit, so the last qualifying ad
			// wins; bank is asked about billing only for ads that sell.
			if (def.GetType() == MessageDef.EType.ET_ad && ad.GetSubType() == AdDef.EADType.EAD_inapp_menu
				&& ad.GetDateTime() <= DateTime.Now && (!ad.RequiresIAP() || bank.InAppSystemReady())) {
				menu = ad;
			}
		}
		return menu;
	}

	public void ShowInAppMenu() {
		AdDef menu = InAppMenu();
		if (menu == null) {
			Debug.LogWarning("No in-app menu from the server");
			return;
		}
		menuCanvas.DoMenu(serverAddress + "/" + menu.bgUrl, menu.buttonDefs, menu.textDefs);
	}

	void BuyPressed(string productId) {
		// Buy and install presses both count as ad clicks, which go out with the next pump post of
		// gameData.
		gameData.numAdClicks++;
		bank.PurchaseProduct(productId);
	}

	void InstallPressed(string installUrl) {
		gameData.numAdClicks++;
		bank.InstallProduct(installUrl);
	}

	void ClosePressed(string action) {
		menuCanvas.CloseDialog();
	}

	//! JSON as the MessageDef parsers read it: objects as Hashtable, arrays as ArrayList, numbers as double.
	public static object FromJson(string json) {
		// The Hashtable tree holds only copied strings, doubles and bools, so it stays usable
		// after the document is disposed.
		using (JsonDocument doc = JsonDocument.Parse(json)) {
			return FromJson(doc.RootElement);
		}
	}

	static object FromJson(JsonElement el) {
		switch (el.ValueKind) {
		case JsonValueKind.Object:
			Hashtable ht = new Hashtable();
			foreach (JsonProperty p in el.EnumerateObject()) {
				ht[p.Name] = FromJson(p.Value);
			}
			return ht;
		case JsonValueKind.Array:
			ArrayList al = new ArrayList();
			foreach (JsonElement item in el.EnumerateArray()) {
				al.Add(FromJson(item));
			}
			return al;
		case JsonValueKind.String:	return el.GetString();
		// Every number becomes a double, e.g. 3 is read as 3.0, so parsers must convert it before
		// using it as an int.
		case JsonValueKind.Number:	return el.GetDouble();
		case JsonValueKind.True:	return true;
		case JsonValueKind.False:	return false;
		default:					return null;
		}
	}

	//! A PostDef's hash as JSON, keys in order.
	public static string ToJson(object value) {
		using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
			// The inner using disposes the writer, which flushes its buffered bytes into the
			// stream before ToArray reads them.
			using (Utf8JsonWriter writer = new Utf8JsonWriter(stream)) {
				Write(writer, value);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	static void Write(Utf8JsonWriter writer, object value) {
		if (value is Hashtable) {
			Hashtable ht = (Hashtable)value;
			List<string> keys = new List<string>();
			foreach (object key in ht.Keys) {
				keys.Add((string)key);
			}
			// Ordinal order puts uppercase before lowercase, e.g. "Zeta" ahead of "alpha"; a key
			// that is not a string throws at the cast above.
			keys.Sort(StringComparer.Ordinal);
			writer.WriteStartObject();
			foreach (string key in keys) {
				writer.WritePropertyName(key);
				Write(writer, ht[key]);
			}
			writer.WriteEndObject();
		} else if (value is ArrayList) {
			writer.WriteStartArray();
			foreach (object item in (ArrayList)value) {
				Write(writer, item);
			}
			writer.WriteEndArray();
		} else if (value is string) {
			writer.WriteStringValue((string)value);
		} else if (value is bool) {
			writer.WriteBooleanValue((bool)value);
		} else if (value == null) {
			writer.WriteNullValue();
		} else {
			// Any other value, such as an int or long, is written as a double, so a long above
			// 2^53 loses precision: 9007199254740993 is written as 9007199254740992.
			writer.WriteNumberValue(Convert.ToDouble(value));
		}
	}
}
