/*
 * Drives the in-app message path against a local GameServer: MenuScene.Build wires the pump that
 * fetches messages, the bank that opens the in-app menu and the canvas that draws it, and each
 * scene test waits for the fetch before acting. The later tests parse message defs on their own
 * from JSON written with single quotes, checking fields, defaults and the invalid subtypes that
 * unknown type names fall to. The server records every request it gets, so tests check what was
 * posted by path and body. Frames are pumped through Host with time limits instead of real
 * waiting.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MessageTests : HostTest, IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for each test, so each test gets its own server, which Dispose
	/// below shuts down.
	/// </summary>
	readonly GameServer server = new GameServer();

	/// <summary>
	/// Billing is on by default; Open(false) leaves it off so a menu that needs purchases is
	/// skipped. The five-second wait fails the test if no message arrives, so later steps can rely
	/// on the pump already holding the server's list.
	/// </summary>
	MenuScene Open(bool billing = true)
	{
		MenuScene s = MenuScene.Build(server);
		if (billing)
		{
			s.bank.InitInappPurchaseSystems();
		}
		Assert.True(Host.RunUntil(() => s.pump.messages.Count > 0, 5f));
		return s;
	}

	static void ShowMenu(MenuScene s)
	{
		s.bank.DisplayInAppMenu();
		// The dialog is built over later frames, so its buttons are polled for instead of read at
		// once.
		Assert.True(Host.RunUntil(() => s.DialogButtons().Length > 0, 5f));
	}

	static string[] Texts(MenuScene s)
	{
		return s.canvas.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
	}

	static Hashtable Json(string json)
	{
		// Swapping single for double quotes lets JSON be written inside C# strings without
		// escapes, which also means no value in these tests may contain an apostrophe.
		return (Hashtable)CALRERAPump.FromJson(json.Replace('\'', '"'));
	}

	[Fact]
	public void TheServersInAppMenuReachesTheDialogsButtonsAndTextsAndItsButtonsActByName()
	{
		MenuScene s = Open();
		s.bank.EnableMenuButtons(true);
		Host.Click(s.bank.buyButton);
		Assert.True(Host.RunUntil(() => s.DialogButtons().Length > 0, 5f));

		Assert.Equal(new[] { "Holiday credits", "5000 credits for $0.99" }, Texts(s));
		Text offer = s.canvas.GetComponentsInChildren<Text>()[1];
		Assert.Equal(TextAnchor.MiddleLeft, offer.alignment);
		Assert.Equal(32, offer.fontSize);
		RectTransform[] buttons = s.DialogButtons().Select(b => b.GetComponent<RectTransform>()).ToArray();
		// Buttons come in the order of the message's buttons list, and each position and size is
		// the x, y, w and h given for it.
		Assert.Equal(new[] { new Vector2(0, -50), new Vector2(0, -140), new Vector2(270, 170) }, buttons.Select(r => r.anchoredPosition));
		Assert.Equal(new[] { new Vector2(240, 80), new Vector2(240, 60), new Vector2(50, 50) }, buttons.Select(r => r.sizeDelta));
		Assert.Equal(new Vector2(600, 400), s.canvas.GetComponentInChildren<Image>().rectTransform.sizeDelta);
		// The background is cached in HostTest's data folder under its file name.
		Assert.True(File.Exists(Path.Combine(dataPath, "inapp_menu.jpg")));

		// Each button acts by its name: install opens the store link, and close hides the dialog
		// and removes its buttons.
		Host.Click(s.DialogButton("install"));
		Assert.Equal(new[] { "market://details?id=com.example.moreslots" }, Host.OpenedUrls);
		Host.Click(s.DialogButton("close"));
		Assert.False(s.canvas.DialogActive);
		Assert.Empty(s.DialogButtons());
	}

	[Fact]
	public void BuyFromTheMenuStaysUnpaid()
	{
		MenuScene s = Open();
		ShowMenu(s);

		// The test server leaves this purchase unpaid: the error is logged, the in-progress flag
		// clears, nothing reaches /purchase and the menu stays open.
		Host.Click(s.DialogButton("buy"));
		Host.Step(5);

		Assert.Contains("[Error] GOOGLE PURCHASE FAILED : purchase of com.example.slots.credits.5000 not paid code 1", Host.Log);
		Assert.False(s.bank.purchaseProductInProgress);
		Assert.DoesNotContain(server.Received, r => r.Path == "/purchase");
		Assert.True(s.canvas.DialogActive);
	}

	[Fact]
	public void MessagesAreKeptByDateAndTheMenuShownIsTheNewestStartedOneBillingCanSell()
	{
		// NAME, DATE and BUY are placeholders, so the three ads differ only in name, start date
		// and whether they carry a buy button.
		string menu = "{'name':'NAME','type':'EAD_inapp_menu','startdate':'DATE','bgurl':'images/inapp_menu.jpg','text':[{'text':'NAME'}],"
			+ "'buttons':[{'name':'close'}BUY]}";
		Func<string, string, string, string> ad = (name, date, buy) => menu.Replace("NAME", name).Replace("DATE", date).Replace("BUY", buy);
		server.Messages = ("{'ads':[" + ad("future", "2099-01-01", "") + "," + ad("newest", "2024-06-01", ",{'name':'buy'}") + ","
			+ ad("older", "2024-02-01", "") + "],'bonuses':[{'name':'daily','type':'EBD_scratchcard','startdate':'2024-04-01'}],"
			+ "'settings':[{'name':'undated','type':'ESD_weekly'}]}").Replace('\'', '"');

		MenuScene s = Open(false);
		// a bonus and a settings message of types the game does not know parse as invalid; the fetch keeps them all
		Assert.Equal(new[] { "older", "daily", "newest", "future", "undated" }, s.pump.messages.Select(m => m.GetName()));

		ShowMenu(s);
		// Without billing, newest is skipped because its buy button makes it require purchases,
		// and future has not started yet, so older is the one shown.
		Assert.Equal(new[] { "older" }, Texts(s));
		Host.Click(s.DialogButton("close"));

		s.bank.InitInappPurchaseSystems();
		ShowMenu(s);
		Assert.Equal(new[] { "newest" }, Texts(s));
	}

	[Fact]
	public void AMenuWhoseBackgroundNeverLoadsIsNotShown()
	{
		server.Messages = "{'ads':[{'name':'m','type':'EAD_inapp_menu','startdate':'2024-01-01','bgurl':'images/none.jpg','buttons':[{'name':'close'}]}]}".Replace('\'', '"');
		MenuScene s = Open(false);
		s.bank.DisplayInAppMenu();
		// After sixty seconds of frames the dialog is still closed, and the failure logs the full
		// URL built from the server address and bgurl.
		Host.Run(60f);

		Assert.False(s.canvas.DialogActive);
		Assert.Empty(s.DialogButtons());
		Assert.Contains("[Error] Menu background not loaded: " + server.Address + "/images/none.jpg", Host.Log);
	}

	[Fact]
	public void CachingAnImageAlreadyCachedEndsAtOnce()
	{
		MenuScene s = Open();
		Assert.True(Host.RunUntil(() => File.Exists(Path.Combine(dataPath, "inapp_menu.jpg")), 5f));
		IEnumerator routine = s.canvas.LoadJpgToCacheRoutine(server.Address + "/images/inapp_menu.jpg");
		int frames = 0;
		// Stepping by hand: a single MoveNext that returns true means the routine yields once and
		// ends without fetching the cached image again.
		while (routine.MoveNext())
		{
			frames++;
		}
		Assert.Equal(1, frames);
	}

	[Fact]
	public void GameDataAndPurchasesArePostedAsJsonThatParsesBackToTheSameDefs()
	{
		MenuScene s = MenuScene.Build(server);
		GameDataDef sent = s.pump.gameData;
		// A value past the int range and a fraction check that the JSON round trip keeps doubles
		// exact.
		sent.coinin = 12345678901;
		sent.coinout = 0.1;
		sent.curcredits = 750;
		sent.sessionwagered = 30;
		sent.sessionwon = 45;
		sent.curbetamt = 10;
		sent.sessionspins = 3;
		sent.numAdClicks = 2;
		Host.Step();
		s.pump.PurchaseProduct(1700000000000, "order-1", "com.example.slots.credits.500", "token-1");
		Host.Step();

		Hashtable data = Json(server.Received.First(r => r.Path == "/gamedata").Body);
		Assert.Equal("GameDataDef", data["datatype"]);
		GameDataDef got = GameDataDef.Parse(data);
		// Every double field is compared through reflection, so a new double field on GameDataDef
		// is covered too.
		foreach (var field in typeof(GameDataDef).GetFields().Where(f => f.FieldType == typeof(double)))
		{
			Assert.Equal(field.GetValue(sent), field.GetValue(got));
		}
		Hashtable purchase = Json(server.Received.Single(r => r.Path == "/purchase").Body);
		Assert.Equal("PurchaseDef", purchase["datatype"]);
		PurchaseDef bought = PurchaseDef.Parse(purchase);
		PurchaseDef expected = new PurchaseDef(1700000000000, "order-1", "com.example.slots.credits.500", "token-1");
		Assert.Equal(new[] { expected.purchaseTime, "order-1", "com.example.slots.credits.500", "token-1" },
			new[] { bought.purchaseTime, bought.orderId, bought.productId, bought.purchaseToken });
	}

	[Fact]
	public void AdDefParseReadsItsFieldsAndAnUnknownTypeIsInvalid()
	{
		AdDef ad = AdDef.Parse(Json("{'name':'m','type':'EAD_install','bgurl':'images/a.jpg','startdate':'2024-05-06T07:08:09','reqiap':false,"
			+ "'buttons':[{'name':'buy','bgurl':'sku.100','x':1,'y':2,'w':3,'h':4}],"
			+ "'text':[{'name':'t','text':'Hi','x':5,'y':6,'w':7,'h':8,'align':'right','fontsize':20},{'name':'u'}]}"));

		Assert.Equal("m", ad.GetName());
		Assert.Equal(MessageDef.EType.ET_ad, ad.GetType());
		Assert.Equal(AdDef.EADType.EAD_install, ad.GetSubType());
		Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), ad.GetDateTime());
		Assert.Equal(new[] { "images/a.jpg" }, ad.GetImagesToLoad());
		// reqiap is false, yet RequiresIAP is true: the buy button alone makes the ad need
		// purchases.
		Assert.True(ad.RequiresIAP());
		ButtonDef b = Assert.Single(ad.buttonDefs);
		Assert.Equal(("buy", "sku.100", new Vector2(1, 2), new Vector2(3, 4)), (b.buttonName, b.actionName, b.position, b.dimension));
		TextDef t = ad.textDefs[0];
		Assert.Equal(("t", "Hi", new Vector2(5, 6), new Vector2(7, 8), TextAnchor.MiddleRight, 20), (t.textName, t.text, t.position, t.dimension, t.alignment, t.fontSize));
		// A text with no align or fontsize falls back to MiddleCenter and size 14.
		Assert.Equal((TextAnchor.MiddleCenter, 14), (ad.textDefs[1].alignment, ad.textDefs[1].fontSize));

		// EAD_popup names no ad subtype, so the def is invalid; with no startdate it reports
		// DateTime.MaxValue, which sorts it after every dated message.
		AdDef bad = AdDef.Parse(Json("{'name':'p','type':'EAD_popup'}"));
		Assert.Equal(AdDef.EADType.EAD_invalid, bad.GetSubType());
		Assert.False(bad.RequiresIAP());
		Assert.Equal(DateTime.MaxValue, bad.GetDateTime());
		Assert.Empty(bad.GetImagesToLoad());
	}

	[Fact]
	public void BonusDefParseReadsItsFieldsAndAnUndefinedTypeIsInvalid()
	{
		BonusDef bonus = BonusDef.Parse(Json("{'name':'n','frequency':'daily','type':'EBD_wheel','caption':'c','amount':500,'multiplier':3,"
			+ "'timestorun':2,'adreward':true,'amountlist':[10,'x',20],'bgurl':'b.jpg','loadtexture':true,'startdate':'2024-01-02'}"));

		Assert.Equal(("n", "daily"), (bonus.GetName(), bonus.frequency));
		Assert.Equal(MessageDef.EType.ET_bonus, bonus.GetType());
		Assert.Equal(BonusDef.EBDType.EBD_wheel, bonus.GetSubType());
		Assert.Equal(("c", 500L, 3L, 2, true, true), (bonus.caption, bonus.amount, bonus.multiplier, bonus.timestorun, bonus.adreward, bonus.loadtexture));
		// The non-numeric 'x' in amountlist is dropped, leaving 10 and 20.
		Assert.Equal(new long[] { 10, 20 }, bonus.amountList);
		Assert.Equal(new DateTime(2024, 1, 2), bonus.GetDateTime());
		Assert.Equal(new[] { "b.jpg" }, bonus.GetImagesToLoad());

		// A numeric string naming no subtype and a name from the ad family both come out invalid.
		Assert.Equal(BonusDef.EBDType.EBD_invalid, BonusDef.Parse(Json("{'type':'9'}")).GetSubType());
		Assert.Equal(BonusDef.EBDType.EBD_invalid, BonusDef.Parse(Json("{'type':'EBD_popup'}")).GetSubType());
	}

	[Fact]
	public void SettingsDefParseKeepsTheSettingsAsParsed()
	{
		SettingsDef settings = SettingsDef.Parse(Json("{'name':'g','type':'ESD_global','startdate':'2024-03-04','settings':{'maxbet':30,'games':['slot']}}"));

		Assert.Equal("g", settings.GetName());
		Assert.Equal(MessageDef.EType.ET_settings, settings.GetType());
		Assert.Equal(SettingsDef.ESDType.ESD_global, settings.GetSubType());
		Assert.Equal(new DateTime(2024, 3, 4), settings.GetDateTime());
		// JSON numbers come back as double and arrays as ArrayList, so settings keep the parser's
		// raw values.
		Assert.Equal(30.0, settings.settings["maxbet"]);
		Assert.Equal(new ArrayList { "slot" }, settings.settings["games"]);
		Assert.Equal(SettingsDef.ESDType.ESD_invalid, SettingsDef.Parse(Json("{'type':'7'}")).GetSubType());
	}

	[Fact]
	public void MessageDefParseTypeReadsAKnownTypeAndAnUnknownIsInvalid()
	{
		MessageDef def = new AdDef();
		Assert.Equal(MessageDef.EType.ET_bonus, def.ParseType("ET_bonus"));
		Assert.Equal(MessageDef.EType.ET_invalid, def.ParseType("ET_wheel"));
	}

	/// <summary>
	/// Because MessageTests lists IDisposable again, this new Dispose is the one the interface call
	/// reaches; it stops the server before the base resets the host and deletes the data folder.
	/// </summary>
	public new void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}
}
