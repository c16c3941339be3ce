/*
 * Builds a menu scene with a Banking canvas, a MenuScreen, a CALRERAPump aimed at a local
 * GameServer and a ProceduralCanvas, then drives a purchase through the in-app dialog. Run waits
 * for the pump's messages and prints them, enables the menu buttons, clicks Buy to open the
 * dialog, clicks its buy, install and close buttons and finally lists the requests the server
 * received. DialogButton and PrintDialog pair dialog buttons with the menu's buttonDefs by index,
 * so both depend on the two being in the same order.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Scene "menu" and its purchases: Banking with its buttons, MenuScreen, CALRERAPump pointed at the
// game's server stand-in that the host starts (stubs/GameServer), and ProceduralCanvas, which shows the in-app menu.
public sealed class MenuScene
{
	public GameServer server;
	public Banking bank;
	public CALRERAPump pump;
	public ProceduralCanvas canvas;

	public static MenuScene Build(GameServer server)
	{
		var s = new MenuScene { server = server };
		// The scene's objects, and so the pump, bank and canvas fields, are created inside the
		// callback that Host.LoadScene receives.
		Host.LoadScene(() =>
		{
			var root = new GameObject("Menu");
			s.pump = Child(root, "MessagePump").AddComponent<CALRERAPump>();
			s.pump.serverAddress = server.Address;
			s.pump.pumpSeconds = 5f;
			MenuScreen menu = Child(root, "MenuScreen").AddComponent<MenuScreen>();
			menu.fantasyModeButton = Child(menu.gameObject, "FantasyMode").AddComponent<ButtonScript>();

			GameObject canvasGo = Child(root, "Canvas");
			canvasGo.AddComponent<Canvas>();
			s.bank = canvasGo.AddComponent<Banking>();
			s.bank.mainCanvasGO = canvasGo;
			// One Button is made per name in Banking.EBankElement, in enum order. The assignments
			// below read indices 0 to 8, so the enum needs at least nine names or b[8] throws.
			Button[] b = Enum.GetNames(typeof(Banking.EBankElement)).Select(n => Child(canvasGo, n).AddComponent<Button>()).ToArray();
			s.bank.maxSpinButton = b[0];
			s.bank.spinButton = b[1];
			s.bank.buyButton = b[2];
			// Clicking the buy button opens the in-app menu through DisplayInAppMenu.
			s.bank.buyButton.onClick.AddListener(s.bank.DisplayInAppMenu);
			s.bank.menuButton = b[3];
			s.bank.leftBetButton = b[4];
			s.bank.rightBetButton = b[5];
			s.bank.creditsButton = b[6];
			s.bank.betButton = b[7];
			s.bank.winButton = b[8];

			s.canvas = Child(root, "ProceduralCanvas").AddComponent<ProceduralCanvas>();
		});
		return s;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public Button[] DialogButtons()
	{
		return canvas.GetComponentsInChildren<Button>();
	}

	/// <summary>The dialog's button placed for the shown menu's button of that name.</summary>
	public Button DialogButton(string name)
	{
		// An unknown name makes FindIndex return -1, and the array lookup then throws
		// IndexOutOfRangeException.
		return DialogButtons()[pump.InAppMenu().buttonDefs.FindIndex(d => d.buttonName == name)];
	}

	public void PrintDialog()
	{
		RectTransform bg = canvas.GetComponentInChildren<Image>().rectTransform;
		// The cached .jpg names are sorted, so the printed order does not depend on the file
		// system's listing order.
		Console.WriteLine("[host] dialog shown " + canvas.DialogActive + ", background " + bg.sizeDelta.x + "x" + bg.sizeDelta.y
			+ ", cached images: " + string.Join(" ", Directory.GetFiles(Application.persistentDataPath, "*.jpg").Select(Path.GetFileName).OrderBy(f => f)));
		Button[] buttons = DialogButtons();
		for (int i = 0; i < buttons.Length; i++)
		{
			RectTransform r = buttons[i].GetComponent<RectTransform>();
			Console.WriteLine("[host]   button " + pump.InAppMenu().buttonDefs[i].buttonName + " at " + r.anchoredPosition + " size " + r.sizeDelta);
		}
		foreach (Text t in canvas.GetComponentsInChildren<Text>())
		{
			Console.WriteLine("[host]   text \"" + t.text + "\" at " + t.rectTransform.anchoredPosition + " size " + t.fontSize + ", " + t.alignment);
		}
	}

	public static void Run()
	{
		Host.Reset();
		// The using declaration disposes the server when Run returns, after the final Host.Reset.
		using var server = new GameServer();
		Console.WriteLine("[host] server stand-in on loopback, serving " + Path.Combine("GameServer", "messages.json"));
		MenuScene s = Build(server);
		s.bank.InitInappPurchaseSystems();	// as the base game's Start does (ReelControlFSM)
		// The wait is up to 5 s for the pump to have at least one message.
		Host.RunUntil(() => s.pump.messages.Count > 0, 5f);
		foreach (MessageDef m in s.pump.messages)
		{
			// Each message must be an AdDef, a BonusDef or a SettingsDef; any other MessageDef
			// fails the cast to SettingsDef with InvalidCastException.
			string sub = m is AdDef a ? a.GetSubType().ToString() : m is BonusDef bd ? bd.GetSubType().ToString() : ((SettingsDef)m).GetSubType().ToString();
			Console.WriteLine("[host] message " + m.GetDateTime().ToString("yyyy-MM-dd") + " " + m.GetType() + " " + m.GetName() + " " + sub);
		}

		Host.Run(1f);
		s.bank.EnableMenuButtons(true);	// as the base game's ReadyState does
		Console.WriteLine("[host] click Buy");
		Host.Click(s.bank.buyButton);
		Host.RunUntil(() => s.DialogButtons().Length > 0, 5f);
		s.PrintDialog();

		Console.WriteLine("[host] click buy");
		// Each DialogButton lookup happens at click time, against the menu that is shown then.
		Host.Click(s.DialogButton("buy"));
		Console.WriteLine("[host]   purchase in progress " + s.bank.purchaseProductInProgress);
		Console.WriteLine("[host] click install");
		Host.Click(s.DialogButton("install"));
		Console.WriteLine("[host] click close");
		Host.Click(s.DialogButton("close"));
		Console.WriteLine("[host]   dialog shown " + s.canvas.DialogActive + ", buttons " + s.DialogButtons().Length);

		// Five seconds equals the pump's pumpSeconds, and this runs before the server's received
		// requests are listed.
		Host.Run(5f);
		Console.WriteLine("[host] the server received:");
		foreach (GameServer.Request r in server.Received)
		{
			Console.WriteLine("[host]   " + r);
		}
		Host.Reset();
	}
}
