/*
 * Keeps named credit banks, drives the credit, win and total-bet meters, and runs Google Play
 * billing for buying credits. InitBank restores a bank from the key-value store and registers it,
 * and SetBank selects it as currentBank. The bet and win methods then change that bank, update the
 * meters and save every bank through SaveCredits. Billing events are hooked in OnEnable and
 * unhooked in OnDisable. A bought product is consumed, and the consume-success callback parses its
 * credit amount, credits the bank and reports the order to the message pump. Fantasy-mode flags
 * and counts are static and shared by all banks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class Banking : MonoBehaviour {

	public enum EBankElement {
		eMaxSpinButton = 0,
		eSpinButton,
		eBuyButton,
		eMenuButton,
		eLeftBetArrow,
		eRightBetArrow,
		eCredits,
		eBet,
		eWin
	}


	#region Member Variables

	private const string			cPurchaseCreditsPre = "Bought ";
	private const string			cPurchaseCreditsPost = " credits";
	private	const string			cFantasyModeKey = "FantasyMode";
	private const string			cFantasyModePlaysKey = "FantasyModePlays";
	private const string			cFantasyModeNEvalsKey = "FantasyModeNEvals";
	public GameObject				mainCanvasGO;			// The Root GameObject for the Canvas the Bank Elements are on.

	// Meters
	public Bangup					creditMeter;
	public Bangup					winMeter;
	public Bangup					totalBetMeter;

	private Dictionary<string, CBank> bankDict = new Dictionary<string, CBank>();
	private CBank					currentBank;
	/// <summary>
	/// Static so that CBank.Restore and UpdateFantasyVars can set it without an instance, and every
	/// bank's Restore overwrites it from the same unprefixed key.
	/// </summary>
	private static bool				fantasyMode;
	private static long				fantasyModePlays;
	
	public	CALRERAGameCenter			gameCenter;
	public	RandomMgr				rng;
	public MenuScreen				menuScreen;
	public CALRERAPump					calreraMessagePump;
	public SoundMgr					soundMgr;

	public	ReelControlFSM			baseReels;	// bad need a ref to the reels to know when we're done coining up
	public	Button					maxSpinButton;
	public	Button					spinButton;
	public	Button					buyButton;
	public	Button					menuButton;
	public	Button					leftBetButton;
	public	Button					rightBetButton;
	public	Button					creditsButton;
	public	Button					betButton;
	public	Button					winButton;
	public	GameObject				freeSpinGadget;
	public	Text					freeSpinText;
	
	private List<Prime31.GoogleSkuInfo>	validPlayItemList = new List<Prime31.GoogleSkuInfo>();			// SKUs that are for sale - Google

	private	Stack<Prime31.GooglePurchase>	alreadyPurchasedStack = new Stack<Prime31.GooglePurchase>();		// Already paid for - Google

	private	bool					inAppPurchaseReady = false;
	public	Camera					guiCamera;

	private	bool					googlePlayBillingSupported = false;

	/// <summary>
	/// Filled once in InitButtons. EnableElement ignores a missing key, but GetElement throws on
	/// one.
	/// </summary>
	private Dictionary<EBankElement, Button>	elementToButtonDict = new Dictionary<EBankElement, Button>();

	private	float					purchaseCost = 0.0f;
	/// <summary>
	/// Found in InitInappPurchaseSystems. When it is null, a purchase still adds credits but shows
	/// no award text.
	/// </summary>
	private	ServerCredits			serverCreditAwards;
	/// <summary>
	/// PurchaseInAppProduct sets this to true. The failure, awaiting-verification, consume-success
	/// and consume-failure callbacks clear it, but PurchaseSucceededCB does not.
	/// </summary>
	public bool						purchaseProductInProgress = false;

	//! Bank Data Structure
	public class CBank {
		public	string	name = string.Empty;
		public	long	credits;
		public	long	win;
		public	long	gamesPlayed;
		public	long	coinIn;
		public	long	coinOut;
		/// <summary>
		/// When false, Restore and Save do nothing, and Banking skips copying this bank into the
		/// pump's game data, so the bank lives only in memory.
		/// </summary>
		public	bool	persist = true;

		public CBank (string name_, long credits_, long win_, long gamesPlayed_, long coinIn_, long coinOut_, bool persist_) {
			name = name_;
			credits = credits_;
			win = win_;
			gamesPlayed = gamesPlayed_;
			coinIn = coinIn_;
			coinOut = coinOut_;
			persist = persist_;
		}

		//! Just hold onto who I am. In case a player wasn't logged in when we retrieved or tried to make a wager.
		public CBank (string name_, bool persist_) {
			name = name_;
			persist = persist_;
		}

		/// <summary>
		/// Loads this bank from keys prefixed with its name. It also reloads the shared static
		/// fantasy values, so the last bank restored sets them for all.
		/// </summary>
		public void Restore() {
			if (persist) {
				if (CALRERAGameCenter.HasKey64("Credits"))	// CALRERA legacy key to keep everyone's Banks the same
				{
					credits = CALRERAGameCenter.GetInt64 ("Credits", 0);
					CALRERAGameCenter.DeleteKey64 ("Credits");
					CALRERAGameCenter.SetInt64 (name + "credits", credits);
					PlayerPrefs.Save();	// Force save because deletion of a key does not save the file on quit
					Debug.LogError("&&&&&& Key exists.. " + credits);
				}
				// Each read defaults to 0, so a name that was never saved starts empty. The
				// fantasy keys below are not prefixed and are shared by every bank.
				credits = CALRERAGameCenter.GetInt64 (name + "credits", 0);
				coinIn = CALRERAGameCenter.GetInt64 (name + "coinIn", 0);
				coinOut = CALRERAGameCenter.GetInt64 (name + "coinOut", 0);
				gamesPlayed = CALRERAGameCenter.GetInt32 (name + "gamesPlayed", 0);
				fantasyMode = CALRERAGameCenter.GetBool(cFantasyModeKey, false);
				fantasyModePlays = CALRERAGameCenter.GetInt64(cFantasyModePlaysKey, 0);
				fantasyModeNumEvals = CALRERAGameCenter.GetInt64(cFantasyModeNEvalsKey, 1);
				if (credits < 0) { // So it can't stay below zero.
					credits = 0;
				}
			}
		}

		/// <summary>
		/// Writes only the four prefixed counters. Fantasy values are written by the FantasyMode
		/// and FantasyModeIAP setters instead.
		/// </summary>
		public void Save() {
			if (persist) {
				CALRERAGameCenter.SetInt64 (name + "credits", credits);
				CALRERAGameCenter.SetInt64 (name + "coinIn", coinIn);
				CALRERAGameCenter.SetInt64 (name + "coinOut", coinOut);
				CALRERAGameCenter.SetInt64 (name + "gamesPlayed", gamesPlayed);
			}
		}
	}

	#endregion // Member Variables

	/// <summary>
	/// Searches the scene on every call and returns null when no Banking exists.
	/// </summary>
	public static Banking FindMgr() {
		return (UnityEngine.Object.FindObjectOfType(typeof(Banking))) as Banking;
	}

	//-----------------------------------------------------------------
	private void OnEnable() {
		// Paired with OnDisable, so the static billing events never hold a handler for a disabled
		// instance.
		SetInAppCallbacks();
	}

	
	//-----------------------------------------------------------------
	private void OnDisable() {
		ResetInAppCallbacks();
	}

	//! In-App charlatan
	//-----------------------------------------------------------------
	public bool InAppSystemReady() {
		return (inAppPurchaseReady);
	}

	//-----------------------------------------------------------------
	private void InitGoogleIAB() {
		Prime31.GoogleIAB.init("YOUR_GOOGLE_PLAY_LICENSE_KEY");
	}


	//! Called whenever an item is purchased from Billing
	//-----------------------------------------------------------------
	private void PurchaseSucceededCB( Prime31.GooglePurchase pur ) {
		// No credits are added here. The product is consumed first, and crediting happens in
		// ConsumePurchaseSuccessCB.
		Prime31.GoogleIAB.consumeProduct(pur.productId);
	}


	//-----------------------------------------------------------------
	private void PurchaseFailedCB( string reason, int code ) {
		Debug.LogError( "GOOGLE PURCHASE FAILED : " + reason + " code "+code );
		purchaseProductInProgress = false;
	}


	//-----------------------------------------------------------------
	private void ItemQueryFailedCB( string reason ) {
		Debug.LogError( "ITEM QUERY FAILED: " + reason );
	}


	//-----------------------------------------------------------------
	private void GooglePlayBillingSupported() {
		inAppPurchaseReady = true;
		googlePlayBillingSupported = true;
		Prime31.GoogleIAB.setAutoVerifySignatures(false);
		Debug.LogError( "GOOGLE BILLING SUPPORTED!" );
	}


	//-----------------------------------------------------------------
	private void GooglePlayBillingNotSupported( string reason ) {
		googlePlayBillingSupported = false;
		inAppPurchaseReady = false;
		Debug.LogError( "GOOGLE BILLING NOT SUPPORTED!" );
	}
	
	//-----------------------------------------------------------------
	IEnumerator BillingConnectRoutine() {
		// Calls init again every 15 seconds until GooglePlayBillingSupported sets the flag. A
		// not-supported reply leaves the flag false, so the retries go on.
		while (googlePlayBillingSupported == false) {
			InitGoogleIAB();
			yield return new WaitForSeconds(15.0f);
		}
	}

	//! In-App Callbacks
	//-----------------------------------------------------------------
	private void PurchaseCompleteAwaitingVerificationCB(string s1, string s2) {
		purchaseProductInProgress = false;
	}

	//-----------------------------------------------------------------
	private void ConsumePurchaseFailedCB(string reason) {
		purchaseProductInProgress = false;
		// The remaining queued purchases are still consumed after one consume fails.
		ConsumePurchaseStack();
	}

	//! Called when an item is successfully consumed by Billing
	//-----------------------------------------------------------------
	void ConsumePurchaseSuccessCB(Prime31.GooglePurchase receipt ) {
		purchaseProductInProgress = false;

		//! Verify the transaction with the server.
		int charIndex = receipt.productId.LastIndexOf('.');
		if (charIndex != -1) {
			calreraMessagePump.PurchaseProduct(receipt.purchaseTime,
										   receipt.orderId,
										   receipt.productId,
										   receipt.purchaseToken);
			
			string creditsString = receipt.productId.Substring(charIndex + 1);
			int creditsToAdd = 0;
			if (int.TryParse (creditsString, out creditsToAdd)) {
				// This is a get followed by a set. With 4 plays stored and 5000 credits bought,
				// the getter returns 4 and stores 3, then the setter stores 4 + 2500 = 2504.
				FantasyModeIAP += (creditsToAdd / 2);	// Get 50% of the credits in plays looking.
				AddCredits (creditsToAdd);
				SaveCredits (true);
				UpdateCredits();
				// Copies the cost cached under PURCHASECACHE into PURCHASE and flushes it to disk.
				purchaseCost = PlayerPrefs.GetFloat ("PURCHASECACHE", 0.0f);
				PlayerPrefs.SetFloat ("PURCHASE", purchaseCost);
				PlayerPrefs.Save ();
				soundMgr.PlaySound ("bling");
				string awardText = cPurchaseCreditsPre + creditsToAdd + cPurchaseCreditsPost;
				if (serverCreditAwards != null) {
					serverCreditAwards.DoServerCreditAward (awardText, 2, true);
				}
			}
		}
		// Runs whether or not credits were added, so the queued owned purchases keep draining.
		ConsumePurchaseStack();
	}

	//-----------------------------------------------------------------
	void ConsumePurchaseStack() {
		// The coroutine is started only when purchases are pending.
		if (alreadyPurchasedStack.Count > 0) {
			StartCoroutine (ConsumeRoutine());
		}
	}

	//-----------------------------------------------------------------
	IEnumerator ConsumeRoutine() {
		// Pops in last-in, first-out order, one consume request every half second. Each request's
		// result arrives through the consume callbacks.
		while (alreadyPurchasedStack.Count > 0) {
			Prime31.GooglePurchase pur = alreadyPurchasedStack.Pop();
			Prime31.GoogleIAB.consumeProduct(pur.productId);
			yield return new WaitForSeconds (0.5f);
		}
	}


	//! Called when inventory arrives from Billing for validation
	//-----------------------------------------------------------------
	void ItemDataReqCB( List<Prime31.GooglePurchase> purchaseList, List<Prime31.GoogleSkuInfo> skuList ) 
	{
		// The list is replaced by the new query result and sorted by ascending price, so "0.99"
		// comes before "4.99".
		validPlayItemList = skuList;
		validPlayItemList.Sort ((Prime31.GoogleSkuInfo a, Prime31.GoogleSkuInfo b) => {
			double first = 0;
			double second = 0;
			// TryParse leaves 0 on failure, so a price that does not parse sorts as 0, that is,
			// first.
			double.TryParse (a.price, out first);
			double.TryParse (b.price, out second);
			int retVal = 0;
			if (first < second) {
				retVal = -1;
			}
			if (second < first) {
				retVal = 1;
			}
			return retVal;
		});
		// Purchases that are already owned are queued so that they get consumed and credited.
		foreach (Prime31.GooglePurchase item in purchaseList)
		{
			alreadyPurchasedStack.Push(item);
		}
		ConsumePurchaseStack();	// Do Consumption
	}

	//-----------------------------------------------------------------
	private void GetValidSKUS(List<string> skuList)
	{
		Prime31.GoogleIAB.queryInventory(skuList.ToArray ());
	}


	//-----------------------------------------------------------------
	private void SetInAppCallbacks() {
		// Each handler added here is removed in ResetInAppCallbacks. Any new handler needs both
		// lines, or a disabled object keeps getting the static events.
		Prime31.GoogleIABManager.billingSupportedEvent += GooglePlayBillingSupported;
		Prime31.GoogleIABManager.billingNotSupportedEvent += GooglePlayBillingNotSupported;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedCB;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSuccessCB;
		Prime31.GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededCB;
		Prime31.GoogleIABManager.purchaseFailedEvent += PurchaseFailedCB;
		Prime31.GoogleIABManager.queryInventoryFailedEvent += ItemQueryFailedCB;
		Prime31.GoogleIABManager.queryInventorySucceededEvent += ItemDataReqCB;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerificationCB;
	}


	//-----------------------------------------------------------------
	private void ResetInAppCallbacks() {
		Prime31.GoogleIABManager.billingSupportedEvent -= GooglePlayBillingSupported;
		Prime31.GoogleIABManager.billingNotSupportedEvent -= GooglePlayBillingNotSupported;
		Prime31.GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchaseFailedCB;
		Prime31.GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchaseSuccessCB;
		Prime31.GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceededCB;
		Prime31.GoogleIABManager.purchaseFailedEvent -= PurchaseFailedCB;
		Prime31.GoogleIABManager.queryInventoryFailedEvent -= ItemQueryFailedCB;
		Prime31.GoogleIABManager.queryInventorySucceededEvent -= ItemDataReqCB;
		Prime31.GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerificationCB;
	}

	//-----------------------------------------------------------------
	private void InitAmazonIAB() {
	}

	//-----------------------------------------------------------------
	private void InitInAppPurchase() {

		InitGoogleIAB();
		StartCoroutine (BillingConnectRoutine());

	}

	//-----------------------------------------------------------------
	private void SetInAppSkuList( List<string> prodList ) {
		GetValidSKUS(prodList);
	}


	//-----------------------------------------------------------------
	private void PurchaseInAppProduct(string productID) {
		// Stays true until one of the billing callbacks clears it.
		purchaseProductInProgress = true;
		Prime31.GoogleIAB.purchaseProduct(productID);
	}

	//-----------------------------------------------------------------
	public void SetProductSkuList(List<string> prodList) {
		SetInAppSkuList (prodList);
	}

	public long CurrentCredits {
		get {
			return currentBank.credits;
		}
	}

	public long GamesPlayed {
		get {
			return currentBank.gamesPlayed;
		}
		set {
			currentBank.gamesPlayed = value;
		}
	}

	public long CoinIn {
		get {
			return currentBank.coinIn;
		}
		set {
			currentBank.coinIn = value;
		}
	}

	//-----------------------------------------------------------------
	public void InitBank(string bankName, bool persist) {
		CBank bank = new CBank (bankName, persist);
		// When the name is already registered, this new instance is dropped below, but
		// InitGameData has still copied its values into the pump.
		bank.Restore ();	// Restore this bank before we try to save over the top of it! One API shouldn't be dangerous.

		InitGameData (bank);
		
		if (!bankDict.ContainsKey(bankName)) {
			bankDict.Add (bankName, bank);
		}
	}

	private void InitGameData(CBank b) {
		if (b.persist) {
			calreraMessagePump.gameData.coinin = b.coinIn;
			calreraMessagePump.gameData.coinout = b.coinOut;
			calreraMessagePump.gameData.curcredits = b.credits;
		}
	}

	//-----------------------------------------------------------------
	public void SetBank(string bankName) {
		// An unknown name leaves currentBank null, and InitMeters then does nothing. Most other
		// members read currentBank directly, so SetBank must first be called with a registered
		// name.
		currentBank = null;
		if (bankDict.ContainsKey(bankName)) {
			currentBank = bankDict[bankName];
		}
		InitMeters();
	}
	
	public void EnableFreeSpinGadget(bool en) {
		freeSpinGadget.SetActive (en);
	}

	public void SetNumFreeSpins(int numSpins) {
		freeSpinText.text = numSpins.ToString ();
	}

	//-----------------------------------------------------------------
	public void DisableAllButtons() {
		foreach (EBankElement id in elementToButtonDict.Keys) {
			EnableElement (id, false);
		}
	}

	//-----------------------------------------------------------------
	public void Show(bool show) {
		mainCanvasGO.SetActive (show);
	}

	//-----------------------------------------------------------------
	public void EnableMenuButtons(bool en) {
		// The buy button is enabled only once billing has reported that it is supported.
		EnableElement (EBankElement.eBuyButton, en && inAppPurchaseReady);
		EnableElement (EBankElement.eMenuButton, en);
		EnableElement (EBankElement.eRightBetArrow, en);
		EnableElement (EBankElement.eLeftBetArrow, en);
	}


	//-----------------------------------------------------------------
	public void EnableElement(EBankElement el, bool en) {
		if (elementToButtonDict.ContainsKey (el)) {
			elementToButtonDict [el].interactable = en;
		}
	}

	//-----------------------------------------------------------------
	public bool CanMakeBet(long betAmt) {
		// Betting everything is allowed: 100 credits can cover a bet of 100.
		return (currentBank.credits >= betAmt);
	}

	public bool CanMakeAnyBet(long betAmt) {
		return (currentBank.credits >= betAmt);
	}


	//- --------------------------------------------------------------
	public void MakeBet(long betAmt) {
		// Unlike BetCredits, this changes neither gamesPlayed nor curbetamt, and it does not
		// update the meters. It saves without forcing a flush.
		if (currentBank.persist) {
			calreraMessagePump.gameData.sessionwagered += betAmt;
		}
		currentBank.credits -= betAmt;
		currentBank.coinIn += betAmt;
		SaveCredits(false);
	}

	//-----------------------------------------------------------------
	public void PurchaseProduct(string productID) {
		PurchaseInAppProduct( productID );
	}

	public void InstallProduct(string installappurl) {
		Application.OpenURL(installappurl);
	}
	
	//-----------------------------------------------------------------
	public void DisplayInAppMenu() {
		calreraMessagePump.ShowInAppMenu();
	}
	
	//-----------------------------------------------------------------
	private void InitButtons() {
		// Dictionary.Add throws on a repeated key, so this must run only once, as Awake does. All
		// nine buttons start non-interactable.
		elementToButtonDict.Add (EBankElement.eMaxSpinButton, maxSpinButton);
		elementToButtonDict.Add (EBankElement.eSpinButton, spinButton);
		elementToButtonDict.Add (EBankElement.eBuyButton, buyButton);
		elementToButtonDict.Add (EBankElement.eMenuButton, menuButton);
		elementToButtonDict.Add (EBankElement.eLeftBetArrow, leftBetButton);
		elementToButtonDict.Add (EBankElement.eRightBetArrow, rightBetButton);
		elementToButtonDict.Add (EBankElement.eCredits, creditsButton);
		elementToButtonDict.Add (EBankElement.eBet, betButton);
		elementToButtonDict.Add (EBankElement.eWin, winButton);

		foreach (EBankElement id in elementToButtonDict.Keys) {
			EnableElement (id, false);
		}
	}


	//-----------------------------------------------------------------
	private Button GetElement(EBankElement el) {
		if (elementToButtonDict.ContainsKey (el)) {
			return elementToButtonDict [el];
		}
		// Register and DeRegister depend on this, so an element that was never added throws
		// instead of failing silently.
		throw new System.SystemException ("Button is null for " + el.ToString ());
	}

	public void RegisterButtonPress(EBankElement el, UnityAction action) {
		Button b = GetElement (el);
		b.onClick.AddListener (action);
	}

	public void DeRegisterButtonPress(EBankElement el, UnityAction action) {
		Button b = GetElement (el);
		b.onClick.RemoveListener (action);
	}

	public void InitInappPurchaseSystems() {
		// Must run before a purchase completes, or the award text is skipped.
		serverCreditAwards = (UnityEngine.Object.FindObjectOfType(typeof(ServerCredits))) as ServerCredits;

		InitInAppPurchase();
	}

	//-----------------------------------------------------------------
	void Awake() {
		// InitButtons runs first so that later EnableElement calls find their buttons. menuScreen
		// must be found before RestoreState reads it. InitMeters does nothing until a bank is
		// selected.
		InitButtons();
		
		if (gameCenter == null) {
			gameCenter = FindObjectOfType (typeof(CALRERAGameCenter)) as CALRERAGameCenter;
		}

		if (rng == null) {
			rng = FindObjectOfType (typeof(RandomMgr)) as RandomMgr;
		}
		
		if (menuScreen == null) {
			menuScreen = FindObjectOfType (typeof(MenuScreen)) as MenuScreen;
		}

		baseReels = ReelControlFSM.FindMgr(true);
		calreraMessagePump = CALRERAPump.FindMgr();
		soundMgr = SoundMgr.FindMgr();

		RestoreState();
		InitMeters();
		
		guiCamera = gameObject.GetComponentInChildren<Camera>();
	}

	public bool FantasyMode {
		get { return fantasyMode; }
		// The static value always changes, but it is written to the store only when a persisting
		// bank is current.
		set {
			fantasyMode = value;
			if (currentBank != null && currentBank.persist) {
				CALRERAGameCenter.SetBool (cFantasyModeKey, fantasyMode);
			}
		}
	}

	// This is called from Meter because there is no chance currentBank is valid yet.
	public static void UpdateFantasyVars() {
		fantasyMode = CALRERAGameCenter.GetBool (cFantasyModeKey, false);
		fantasyModePlays = CALRERAGameCenter.GetInt64(cFantasyModePlaysKey, 0);
		fantasyModeNumEvals = CALRERAGameCenter.GetInt64(cFantasyModeNEvalsKey, 1);
	}

	/// <summary>
	/// Defaults to 1, here and when the key is absent, not 0.
	/// </summary>
	private static long fantasyModeNumEvals = 1;
	public long	FantasyModeNumEvals {
		get { return fantasyModeNumEvals; }
	}

	//! This is plays to see.
	//! Uses currentBank, so does too much.
	public long FantasyModeIAP {
		get {
			long retVal = fantasyModePlays--;
			if (fantasyModePlays < 0) {
				fantasyModePlays = 0;
			}
			if (currentBank != null && currentBank.persist) {
				CALRERAGameCenter.SetInt64(cFantasyModePlaysKey, fantasyModePlays);
			}
			return retVal;
		}
		set {
			if (currentBank != null && currentBank.persist) {
				CALRERAGameCenter.SetInt64(cFantasyModePlaysKey, value);
			}
			fantasyModePlays = value;
		}
	}

	public	void EndBangups() {
		if (currentBank != null) {
			if (creditMeter) {
				creditMeter.EndBangup();
			}
			if (winMeter) {
				winMeter.EndBangup();
			}
		}
	}

	
	//-----------------------------------------------------------------
	public void InitMeters() {
		// The credit meter starts at the bank's credits, and the win and bet meters start at 0.
		// Nothing happens without a bank.
		if (currentBank != null) {
			if (creditMeter) {
				creditMeter.SetCurrentCredits(currentBank.credits);
				creditMeter.SetDollars(false);
				creditMeter.AddListener(gameObject);
			}
			if (winMeter) {
				winMeter.SetCurrentCredits(0);
				winMeter.SetDollars(false);
				winMeter.AddListener(gameObject);
			}
			if (totalBetMeter) {
				totalBetMeter.SetCurrentCredits(0);
				totalBetMeter.SetDollars(false);
			}
		}
	}

	//-----------------------------------------------------------------
	public void RestoreState() {
		// A missing BetIndex key marks a first run. During Awake no bank is current yet, so the
		// fantasy reset changes only the statics and is not stored.
		if (!CALRERAGameCenter.HasKey32("BetIndex")){
			CALRERAGameCenter.SetInt32("BetIndex", 0);
			FantasyMode = false;
			FantasyModeIAP = 0;
		}
		menuScreen.fantasyModeButton.ButtonState = FantasyMode;
	}

	//-----------------------------------------------------------------
	public void AddWin(long winAmt, double creditsPerSec, AchievementController acController = null) {
		if (currentBank.persist) {
			calreraMessagePump.gameData.sessionwon += winAmt;
		}
		if (winMeter) {
			ReportBigWin(winAmt, creditsPerSec, acController);	// Call these before SetDesiredCredits, or we immediately pay out the reward.
			winMeter.creditsPerSeconds = creditsPerSec;
			winMeter.SetDesiredCredits(winAmt);
		}
		// The win is added to the bank at once. Only the meters count up toward it, at the rate
		// set just before each target.
		currentBank.coinOut += winAmt;
		currentBank.credits += winAmt;
		if (creditMeter) {
			creditMeter.creditsPerSeconds = creditsPerSec;
			creditMeter.SetDesiredCredits(currentBank.credits);
		}
		SaveCredits(false);
	}

	//! Called when a bank is created to make sure the game is reporting credit status on start.
	public void PostWinsToGameCenter() {
		gameCenter.PostCreditsInOut (currentBank.coinIn, currentBank.coinOut);
	}

	/// <summary>
	/// The win is measured as seconds of meter counting. For example, 600 credits at 50 per second
	/// gives 12. A record win shows at least 10. Any other win shows only above 5, so 200 at 50,
	/// which is 4, shows nothing.
	/// </summary>
	public void ReportBigWin(long winAmount, double creditsPerSecond, AchievementController achievementController) {
		if (gameCenter) {
			double win = winAmount / creditsPerSecond;
			bool biggestWin = gameCenter.PostBigWin (winAmount);
			if (biggestWin) {
				if (achievementController) {
					soundMgr.PlaySound("Bonus");
					achievementController.ShowBiggestWin(win > 10 ? win : 10, true);
				}
			} else if(win > 5) {
				if (achievementController) {
					soundMgr.PlaySound("Bonus");
					achievementController.ShowBigWin(win > 5 ? win : 5, true);
					achievementController.DropCoins(win);
				}
			}
		}
	}


	//-----------------------------------------------------------------
	public void SaveCredits(bool forceSave = false) {
		// Save all banks. Every game saves every other games values only when any change is made.
		// So if you're playing MoneyFarm, and another device makes the call to save while you're playing, your MoneyFarm bank
		// can be set by another game that was previewed earlier.
		foreach (KeyValuePair<string, CBank> b in bankDict) {
			b.Value.Save();
		}

		// Only a persisting bank is copied into the pump's game data. Every registered bank was
		// saved above, not just the current one.
		if (currentBank.persist) {
			calreraMessagePump.gameData.curcredits = currentBank.credits;
			calreraMessagePump.gameData.coinin = currentBank.coinIn;
			calreraMessagePump.gameData.coinout = currentBank.coinOut;
		}
		
		if (forceSave) {
			PlayerPrefs.Save();
		}
	}

	//-----------------------------------------------------------------
	public void ClearWinMeter() {
		winMeter.SetCurrentCredits(0);
	}
	
	//-----------------------------------------------------------------
	public void AwardRefillCredits() {
		baseReels.RefillCredits(true);	// this is pretty gnarly, but it's just trying to get all the refill from the queen guy
									// added into the bank when the coins stop dropping into the bank
	}

	//-----------------------------------------------------------------
	public void AddCredits(long creditsToAdd) {
		// Does not save. ConsumePurchaseSuccessCB calls SaveCredits itself afterwards.
		currentBank.credits += creditsToAdd;
		UpdateCredits ();
	}

	//-----------------------------------------------------------------
	public void AddCredits(long creditsToAdd, string bankName) {
		// currentBank is swapped temporarily so that UpdateCredits reads the chosen bank, and then
		// restored. An unknown name changes nothing.
		CBank holdBank = currentBank;
		CBank newBank = null;
		if (bankDict.ContainsKey (bankName)) {
			newBank = bankDict [bankName];
			currentBank = newBank;	// Hack to get addcredits and all updates to decrement from the selected bank. 
			newBank.credits += creditsToAdd;
			UpdateCredits ();
		}
		currentBank = holdBank;
	}

	//-----------------------------------------------------------------
	public void BetCredits(int amt) {
		if (currentBank.persist) {
			calreraMessagePump.gameData.curbetamt = amt;
			calreraMessagePump.gameData.sessionwagered += amt;
		}

		currentBank.credits -= amt;
		currentBank.coinIn += amt;
		// Only this bet path counts a game played.
		currentBank.gamesPlayed++;
		// Zero out winmeter for new games otherwise we increment on next wager even if none demanded.
		if (winMeter) {
			winMeter.SetCurrentCredits(0);
		}
		
		SetCredits (currentBank.credits);
	}

	//-----------------------------------------------------------------
	public void SetCredits(long _credits) {
		// The meter is given a target rather than a new current value, and every bank is saved
		// without a flush.
		currentBank.credits = _credits;
		if (creditMeter) {
			creditMeter.SetDesiredCredits(currentBank.credits);
		}
		SaveCredits(false);
	}

	public void UpdateTotalBetMeter(long betAmt) {
		if (totalBetMeter) {
			totalBetMeter.SetCurrentCredits(betAmt);
		}
	}
	
	//-----------------------------------------------------------------
	public void UpdateCredits() {
		if (creditMeter) {
			// Sets the meter's current value directly, unlike SetCredits, which gives it a target.
			creditMeter.SetCurrentCredits(currentBank.credits);
		}
	}
}
