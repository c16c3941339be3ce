/*
 * Builds a runtime UI canvas that shows a downloaded JPEG as a menu background, with pooled
 * invisible buttons and text labels laid over it. Start creates the canvas, its camera, a
 * background Image and pools of 16 buttons and 16 texts, then hides everything. DoMenu stores the
 * definitions and starts DoMenuRoutine, which loads the image through a local file cache, places
 * the first N pooled items and shows the dialog. A click goes from the Button to
 * ServerButton.ButtonClicked, then to buttonClicked, which calls the handler registered for the
 * button's type with its action string.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class ProceduralCanvas : MonoBehaviour
{
	/// <summary>
	/// Upper bound on cached .jpg files kept in persistentDataPath; StoreToFileCache deletes older
	/// ones beyond it.
	/// </summary>
	const int cMaxJpgFiles = 7;

	/// <summary>
	/// One pooled, invisible hit area; bType selects the registered handler and bAction is the
	/// argument passed to it.
	/// </summary>
	public class ServerButton
	{
		public const int cMaxButtons = 16;
		
		public delegate void buttonDelegate( string buttType, string action );


		public GameObject buttonGo;
		public Button button;
		public RectTransform buttonRXFM;
		
		Rect extent;

		public string bType;
		public string bAction;
		/// <summary>
		/// Set to buttonClicked by SetButtons and nulled by ClearButtons, so a hidden button
		/// dispatches nothing.
		/// </summary>
		public buttonDelegate buttonActionDelegate;

		public ServerButton( Rect r, string bType_, string action_ )
		{
			extent = r;
			bType = bType_;

			bAction = action_;
		}
		/// <summary>
		/// Replaces every onClick listener, including the one CreateServerButtons adds to call
		/// ButtonClicked, so afterwards clicks run only buttAction.
		/// </summary>
		public void SetCallback( UnityEngine.Events.UnityAction buttAction )
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() => buttAction() );
		}
		public void ButtonClicked()
		{

			if( buttonActionDelegate != null )
			{

				buttonActionDelegate( bType, bAction );
			}
		}
	}

	public class ServerText
	{
		public const int cMaxText = 16;
		
		
		public GameObject textGo;
		public Text text;
		public RectTransform textRXFM;
		
		Rect extent;
		
		public string fieldName;		//field that text came from
		public string fieldText;		//text
		
		public ServerText( Rect r, string fieldName_,  string text_ )
		{
			extent = r;

			fieldName= fieldName_;
			fieldText = text_;

		}
	}
	
	List<ServerButton> serverButtons = new List<ServerButton>();
	List<ServerText> serverTexts= new List<ServerText>();
	
	public delegate void buttonPressDelegate( string action );

	public Dictionary<string, buttonPressDelegate> buttonActionToDelegateDict = new Dictionary<string, buttonPressDelegate>();

	public bool DialogActive { get { return dialogActive; } }
	/// <summary>
	/// Each key may be registered once: a second registration keeps the first handler, logs an
	/// error and pauses the editor via Debug.Break.
	/// </summary>
	public void SetButtonActionToDelegate( string key, buttonPressDelegate bd )
	{

		if( !buttonActionToDelegateDict.ContainsKey( key ) )
		{
			buttonActionToDelegateDict.Add( key, bd );
		}
		else
		{
			Debug.LogError( "Button action already defined! " + key );
			Debug.Break();
		}

	}
	Camera cam;
	
	Canvas canvas;
	Image bgImage;
	
	Image buttImg;
	Sprite transSpr;
	
	GameObject procGo;

	bool dialogActive = false;
	
	public static ProceduralCanvas FindMgr()
	{
		ProceduralCanvas mgr = FindObjectOfType(typeof(ProceduralCanvas)) as ProceduralCanvas;
		
		return mgr;
	}

	MenuScreen menuScreen;

	void Awake()
	{
		menuScreen = MenuScreen.FindMgr();
	}

	/// <summary>
	/// Builds a 1x1 fully transparent sprite so the pooled buttons catch clicks without drawing
	/// over the background image.
	/// </summary>
	Sprite CreateTransparentSprite()
	{
		//Going to create a transparent texture to assign to button
		Texture2D transText = new Texture2D(1,1);
		
		Color32[] pix = new Color32[1]; 
		pix[0] = new Color32(0, 0, 0, 0);
		transText.filterMode = FilterMode.Point;
		transText.wrapMode = TextureWrapMode.Clamp;
		transText.SetPixels32(pix);
		transText.Apply();
		
		Sprite transSpr = Sprite.Create( transText, new Rect(0,0, transText.width, transText.height), Vector2.zero );
		return transSpr;
	}

	void CreateServerButtons( GameObject baseGO, Sprite buttonSprite )
	{
		// Buttons are created once; SetButtons only repositions and reactivates them, so a menu
		// can use at most cMaxButtons.
		for( int i=0; i<ServerButton.cMaxButtons; i++ )
		{
			ServerButton butt = new ServerButton( new Rect(), string.Empty, string.Empty );
		
			butt.buttonGo = new GameObject("xbutton");
			butt.buttonGo.transform.parent = baseGO.transform;
			butt.button = butt.buttonGo.AddComponent<Button>();
			butt.button.transition = Selectable.Transition.None;
			butt.button.interactable = true;
			// The lambda captures this iteration's butt, so each Button routes its click to its
			// own ServerButton.
			butt.button.onClick.AddListener(() => butt.ButtonClicked() );
			
			butt.buttonRXFM = butt.buttonGo.AddComponent<RectTransform>();
			butt.buttonRXFM.sizeDelta = new Vector2( 64, 64 );
			butt.buttonRXFM.anchoredPosition = new Vector2( 227, 228 );
			
			Image buttImg = butt.buttonGo.AddComponent<Image>();
			buttImg.raycastTarget = true;
			buttImg.sprite = buttonSprite;
			
			serverButtons.Add( butt );
		}
	}

	void CreateServerTexts( GameObject baseGO )
	{

		for( int i=0; i<ServerText.cMaxText; i++ )
		{
			ServerText text = new ServerText(new Rect(), string.Empty, string.Empty);

			text.textGo = new GameObject("xtext");
			text.textGo.transform.parent = baseGO.transform;
			text.textGo.transform.localPosition = Vector2.zero;


			text.text = text.textGo.AddComponent<Text>();
			text.text.text = "$9.99";
			text.text.verticalOverflow = VerticalWrapMode.Overflow;

			text.text.font = Font.CreateDynamicFontFromOSFont( "Arial", 54);
			text.text.fontSize = 48;
			text.text.fontStyle = FontStyle.Bold;
			text.text.horizontalOverflow = HorizontalWrapMode.Overflow;
			text.text.verticalOverflow = VerticalWrapMode.Overflow;
			text.text.alignment = TextAnchor.MiddleCenter;
			

			text.textRXFM = text.textGo.GetComponent<RectTransform>();
			text.textRXFM.sizeDelta = new Vector2( 500, 100 );
			text.textRXFM.anchoredPosition = new Vector2( 227, 228 );

			serverTexts.Add( text );
		}
	}

	// Use this for initialization
	void Start ()
	{
		transSpr = CreateTransparentSprite();
		
		procGo = new GameObject("procedurealCanvas");	
		
		Canvas canvas = procGo.AddComponent<Canvas>();
		GraphicRaycaster graphicRaycaster = procGo.AddComponent<GraphicRaycaster>();
		
		GameObject canvasCameraGo = new GameObject("procedurealCanvasCamera");
		cam = canvasCameraGo.AddComponent<Camera>();
		
		canvas.worldCamera =cam ;
		
		cam.orthographic = true;
		// An orthographic size of 384 spans 768 world units vertically; depth 105 makes this
		// camera render after cameras with a lower depth.
		cam.orthographicSize = 384;
		cam.farClipPlane = 200;
		cam.nearClipPlane = -10;
		cam.depth = 105;
		cam.clearFlags = CameraClearFlags.Skybox;
		
		
		canvasCameraGo.transform.parent = transform;
		canvasCameraGo.transform.localPosition = Vector3.zero;
		
		procGo.transform.parent = transform;
		procGo.transform.localPosition = Vector3.zero;
		
		GameObject bg = new GameObject("bgCanvas");
		bg.transform.parent = procGo.transform;
		bg.transform.localPosition = Vector3.zero;
		CanvasRenderer canvasRenderer = bg.AddComponent<CanvasRenderer>();
		bgImage = bg.AddComponent<Image>();
		
		CreateServerButtons( bg, transSpr );
		CreateServerTexts( bg );

		ShowDialog(false);
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void CloseDialog()
{
		ShowDialog( false );	
				
	}
	/// <summary>
	/// Only hiding clears dialogActive; DoMenu sets it before the image loads, so DialogActive
	/// reads true during the load too.
	/// </summary>
	void ShowDialog( bool show )
	{
		cam.enabled = show;
		procGo.SetActive(show );

		if( !show )
			dialogActive = show;
	}
	/// <summary>
	/// Dispatches on the button's type, not its action: with a handler registered for "shop", a
	/// button of type "shop" and action "buy" calls it with "buy".
	/// </summary>
	void buttonClicked( string buttType, string action )
	{

		if( buttonActionToDelegateDict.ContainsKey( buttType ) )
		{	//execute the assigned button delegate
			buttonActionToDelegateDict[buttType]( action );
		}
		else
		{
			Debug.LogError( "buttonAction contains no key for " + buttType );
		}
		
	}
	
	/// <summary>
	/// Writes the file, then keeps only the newest cMaxJpgFiles .jpg files by write time; with 9
	/// files, indices 7 and 8 of the descending list are deleted.
	/// </summary>
	void StoreToFileCache(string fname, byte[] bytes)
	{
		File.WriteAllBytes( fname, bytes);
		
		if( Directory.Exists(Application.persistentDataPath) )
		{	//remove files if more than X number
			DirectoryInfo info = new DirectoryInfo(Application.persistentDataPath);
			
			FileInfo[] files = info.GetFiles("*.jpg").OrderByDescending(f => f.LastWriteTime).ToList().ToArray();
			
			for( int fi = cMaxJpgFiles; fi< files.Length; fi++)
			{
				File.Delete( files[fi].FullName);
			}
		}
		
	}
	
	/// <summary>
	/// Downloads into the cache unless a file of that name exists, at most 10 attempts with a 1
	/// second pause after each failure.
	/// </summary>
	public IEnumerator LoadJpgToCacheRoutine( string url)
	{
		int maxRetry = 10;
		bool loaded = false;
		
		// Callers pass the address without a scheme; the cache file name is the URL's last path
		// segment.
		url = "http://" + url;
	
		while (!loaded && maxRetry > 0)
		{
			
			
			string filename = Path.GetFileName (url);
			string localFilePath = Application.persistentDataPath + "/" + filename;
			
			if ( File.Exists( localFilePath ) )
				
			{
				loaded = true;
				yield return true;
			}
		
			else
			{
				WWW w =new WWW( url );
				
				yield return w;

				if ( w.error == null)
				{
					StoreToFileCache( localFilePath, w.bytes );
					loaded = true;
				}
				else
				{
					yield return new WaitForSeconds( 1.0f );
				}
			}
			
			maxRetry--;
		}
	
	}

	/// <summary>
	/// Fills workingTexture from the cached file if present, else from the network while caching
	/// the bytes; up to 10 attempts, 5 seconds apart, leaving the texture untouched if all fail.
	/// </summary>
	public IEnumerator LoadJpgRoutine( string url, Texture2D workingTexture )
	{
		int maxRetry = 10;
		bool loaded = false;

		url = "http://" + url;
		
		while( !loaded && maxRetry > 0 )
		{
			
			string filename = Path.GetFileName (url);
			string localFilePath =  Application.persistentDataPath + "/" + filename;
			bool local = File.Exists( localFilePath );
			
			if( local )
			{
				// Reading the cached copy through a file URL lets one WWW path serve both cases,
				// and the copy is not written again.
				url = "file:///" + localFilePath;
			}

				WWW w =new WWW( url );
				
				yield return w;
				
				if ( w.error == null)
				{
				
					// LoadImageIntoTexture replaces the texture's size and pixels, which is why
					// the caller can pass a 1x1 texture.
					w.LoadImageIntoTexture( workingTexture );
					
					if( !local )
					{
						StoreToFileCache( localFilePath, w.bytes );
					}
					loaded = true;
				}
				else
				{
					yield return new WaitForSeconds( 5.0f );
				}
			maxRetry--;
		}
	}
	/// <summary>
	/// Loads the background, swaps it into bgImage, lays out buttons and texts in image pixels,
	/// shows the dialog, and closes it after 5 seconds if there are no buttons.
	/// </summary>
	IEnumerator DoMenuRoutine( string url  )
	{
		
		Texture2D tex = new Texture2D( 1,1, TextureFormat.ARGB32, false );
		
		
		yield return StartCoroutine( LoadJpgRoutine ( url, tex  ) );
		if( !File.Exists( Application.persistentDataPath + "/" + Path.GetFileName( url ) ) )
		{	//the background never loaded (LoadJpgRoutine caches what it loads): no menu to show
			Debug.LogError( "Menu background not loaded: " + url );
			ShowDialog( false );
			yield break;
		}
		
		Sprite bgSprite = 	Sprite.Create( tex, new Rect(0,0, tex.width, tex.height), Vector2.zero );
		if( bgImage.sprite != null )
		{	//the previous menu's background
			Destroy( bgImage.sprite.texture );
			Destroy( bgImage.sprite );
		}
		bgImage.sprite = bgSprite ;
		bgImage.CalculateLayoutInputHorizontal() ;
		bgImage.CalculateLayoutInputVertical();
		
		// The background is sized to the image's pixel dimensions, so definition positions are in
		// image pixels.
		bgImage.rectTransform.sizeDelta = new Vector2( tex.width , tex.height );

		ClearButtons();
		SetButtons( curButtonDefs, new Vector2( tex.width, tex.height ) );
		SetTexts( curTextDefs, new Vector2( tex.width, tex.height ) );
		
		ShowDialog( true );
		if( curButtonDefs.Count == 0 )
		{
			yield return new WaitForSeconds( 5.0f );
			ShowDialog( false );
			
		}
		
	}
	
	void ClearButtons()
	{
		foreach(ProceduralCanvas.ServerButton butt in serverButtons )
		{
			butt.button.interactable = false;
			butt.buttonGo.SetActive( false );
			butt.buttonActionDelegate = null;			//torn down delegate
		}
		
		foreach( ProceduralCanvas.ServerText text in serverTexts )
		{
			text.textGo.SetActive( false );
		
		}
		
	}
	List<ButtonDef> curButtonDefs;
	List<TextDef> curTextDefs;
	/// <summary>
	/// Applies the i-th TextDef to the i-th pooled text; more than cMaxText definitions would index
	/// past the pool.
	/// </summary>
	void SetTexts( List<TextDef> textList, Vector2 bgDimensions )
	{
		Vector2 offs = bgDimensions * -0.5f;

		Vector2 flipy = new Vector2(1, -1);

	
		int i=0;
		for( ; i<textList.Count; i++ )
		{
			
			serverTexts[i].textGo.SetActive( true );

			// Moves the origin from the top-left with y down to the image centre with y up: for an
			// 800x600 image, (100, 50) becomes (-300, -250), then (-300, 250).
			Vector2 pos = textList[i].position + offs;
			pos = Vector2.Scale(pos, flipy );

			serverTexts[i].textRXFM.anchoredPosition = pos ;
			serverTexts[i].textRXFM.sizeDelta = textList[i].dimension;
			serverTexts[i].fieldText = textList[i].text;
			serverTexts[i].fieldName = textList[i].textName;

			serverTexts[i].text.text = textList[i].text;
			serverTexts[i].text.alignment = textList[i].alignment;
			serverTexts[i].text.fontSize = textList[i].fontSize;
		}
	}
	/// <summary>
	/// Same mapping as SetTexts for the first butts.Count buttons, which also get their type,
	/// action and dispatch delegate back.
	/// </summary>
	void SetButtons( List<ButtonDef> butts, Vector2 bgDimensions )
	{
		Vector2 offs = bgDimensions * -0.5f;
		
		Vector2 flipy = new Vector2(1, -1);
		
		
		int i=0;
		for( ; i<butts.Count; i++ )
		{
			
			serverButtons[i].buttonGo.SetActive( true );
			serverButtons[i].button.interactable = true;
			
			Vector2 pos = butts[i].position + offs;
			pos = Vector2.Scale(pos, flipy );
			
			
			serverButtons[i].buttonRXFM.anchoredPosition =pos ;
			serverButtons[i].buttonRXFM.sizeDelta =butts[i].dimension;
			
			serverButtons[i].bType = butts[i].buttonName;
			serverButtons[i].bAction = butts[i].actionName;
		
			serverButtons[i].buttonActionDelegate = new ProceduralCanvas.ServerButton.buttonDelegate( buttonClicked );
		}
	}
	
	/// <summary>
	/// The lists are kept by reference and read only after the background loads, so the latest
	/// call's lists are the ones laid out.
	/// </summary>
	public void DoMenu( string url, List<ButtonDef> buttons, List<TextDef> texts  )
	{
		dialogActive = true;

		curButtonDefs = buttons;

		curTextDefs = texts;
		
		StartCoroutine(DoMenuRoutine( url ));
		
	}
	
	
}
