/*
 * Builds buttons and device and editor helpers for the "pieces" scene and exercises them. Buttons
 * registers the scene's listener on three buttons, then presses, releases, toggles and disables
 * them, steps the denomination button and sends touches through IosTouches. Device changes the
 * host's orientation, device model and editor flag, loads fresh AmazonOrientation and ScreenShot
 * objects to see how they set themselves up, counts gizmo and GUI draw calls and triggers the
 * material dump. Device restores the editor flag and device model at its end so that later parts
 * run as before.
 */
using System.Linq;
using UnityEngine;

// Scene "pieces", buttons and device and editor helpers: a push button, a toggle button, a
// denomination button, touches routed by IosTouches; AmazonOrientation, ScreenShot, the gizmos and GUI of
// Camera2DWindow and SampleInfo, testCode's material dump.
public sealed partial class PiecesScene
{
	public ButtonScript spinButton, autoButton;
	public DenomButton denomButton;
	public IosTouches touches;
	public AmazonOrientation amazon;
	public ScreenShot screenShot;
	public Camera2DWindow cameraWindow;
	public SampleInfo sampleInfo;
	public testCode materialDump;

	void BuildButtons(GameObject cameraGo)
	{
		touches = new GameObject("IosTouches").AddComponent<IosTouches>();
		spinButton = Button("SpinButton", new Vector3(300, -300, 0));
		autoButton = Button("AutoPlayButton", new Vector3(450, -300, 0));
		autoButton.toggleButtonType = true;

		var denomGo = new GameObject("DenomButton");
		denomGo.transform.position = new Vector3(-300, -300, 0);
		// The collider gives the denomination button an 80 x 40 area to click and tap.
		denomGo.AddComponent<BoxCollider>().size = new Vector3(80, 40, 1);
		denomButton = denomGo.AddComponent<DenomButton>();
		denomButton.denomInPennies = new[] { 1, 5, 25, 100 };
		// One sprite is made per denomination in the same order as denomInPennies, so sprite k
		// stands for denomInPennies[k].
		denomButton.denomSprites = denomButton.denomInPennies.Select(d => SpriteGameObject.CreateSpriteGameObject("DENOM" + d)).ToArray();
		foreach (SpriteGameObject sprite in denomButton.denomSprites)
		{
			sprite.transform.parent = denomGo.transform;
			sprite.transform.localPosition = Vector3.zero;
		}

		amazon = new GameObject("AmazonOrientation").AddComponent<AmazonOrientation>();
		screenShot = new GameObject("ScreenShot").AddComponent<ScreenShot>();
		cameraWindow = cameraGo.AddComponent<Camera2DWindow>();
		cameraWindow.desiredResolution = new Vector2(1024, 768);
		sampleInfo = new GameObject("SampleInfo").AddComponent<SampleInfo>();
		materialDump = new GameObject("testCode").AddComponent<testCode>();
	}

	static ButtonScript Button(string name, Vector3 pos)
	{
		SpriteGameObject sgo = SpriteGameObject.CreateSpriteGameObject("SPINBUTTON", pos);
		sgo.name = name;
		// Origin flags are centred, so pos is the middle of the button sprite.
		sgo.Flags = SpriteGameObject.ESpriteImageOriginFlags.ESIOF_Center;
		ButtonScript button = sgo.gameObject.AddComponent<ButtonScript>();
		button.pressAudioClip = Host.AudioClip("click", 0.2f);
		return button;
	}

	static int Frame(ButtonScript button)
	{
		// The sprite's current frame is how the scene reads whether a button is drawn pressed,
		// released or disabled.
		return button.GetComponent<SpriteGameObject>().curFrame;
	}

	public void Buttons()
	{
		Show("-- buttons");
		spinButton.AddListener(listener.gameObject);
		autoButton.AddListener(listener.gameObject);
		denomButton.AddListener(listener.gameObject);
		// Press and release are sent separately with two frames after each, so the pressed frame
		// and click sound can be read in between.
		Host.MouseDown(spinButton.gameObject);
		Host.Step(2);
		Show("spin button pressed: frame " + Frame(spinButton) + ", click sound " + spinButton.GetComponent<AudioSource>().isPlaying);
		Host.MouseUp(spinButton.gameObject);
		Host.Step(2);
		Show("spin button released: frame " + Frame(spinButton));
		Host.Click(autoButton.gameObject);
		Show("toggle button clicked: state " + autoButton.ButtonState + ", frame " + Frame(autoButton));
		Host.Click(autoButton.gameObject);
		Show("toggle button clicked again: state " + autoButton.ButtonState + ", frame " + Frame(autoButton));
		spinButton.Enable(false);
		// The count of messages heard is taken before the click, so the difference shows what a
		// click on a disabled button sends.
		int heard = listener.heard.Count;
		Host.Click(spinButton.gameObject);
		Show("spin button disabled: frame " + Frame(spinButton) + ", a click sent " + (listener.heard.Count - heard) + " messages");
		spinButton.Enable(true);
		Host.Step(2);

		denomButton.Init(25);
		Show("DenomButton.Init(25): shows " + denomButton.denomSprites.First(s => s.Visible).name + ", denomination " + denomButton.GetDenom());
		Host.Click(denomButton.gameObject);
		Host.Click(denomButton.gameObject);
		Show("DenomButton clicked twice: shows " + denomButton.denomSprites.First(s => s.Visible).name + ", denomination " + denomButton.GetDenom());

		Show("touch on the spin button, routed by IosTouches:");
		Host.Tap(spinButton.gameObject);
		Show("a touch that begins on the spin button and ends off it, at (0,150):");
		// This touch ends at (0, 150), away from the button, so the release lands off it.
		Host.Tap(spinButton.gameObject, new Vector2(0, 150));
		Show("spin button frame " + spinButton.GetComponent<SpriteGameObject>().curFrame + " (released); the next touch on it:");
		Host.Tap(spinButton.gameObject);
		Show("touch on the denomination button:");
		Host.Tap(denomButton.gameObject);
	}

	public void Device()
	{
		Show("-- device and editor helpers");
		Show("device " + SystemInfo.deviceModel + ": AmazonOrientation active " + amazon.gameObject.activeSelf);
		// Each held orientation gets a frame before Screen.orientation is read.
		foreach (DeviceOrientation held in new[] { DeviceOrientation.LandscapeLeft, DeviceOrientation.LandscapeRight })
		{
			Host.DeviceOrientation = held;
			Host.Step();
			Show("device held " + held + ": screen orientation " + Screen.orientation);
		}
		// A new AmazonOrientation is loaded after the model change so that its setup runs under
		// that model.
		Host.DeviceModel = "Pixel 7";
		AmazonOrientation other = null;
		Host.LoadScene(() => other = new GameObject("AmazonOrientation").AddComponent<AmazonOrientation>());
		Host.Step();
		Show("device " + SystemInfo.deviceModel + ": AmazonOrientation active " + other.gameObject.activeSelf + ", enabled " + other.enabled);

		Show("not the editor: ScreenShot active " + screenShot.gameObject.activeSelf + ", enabled " + screenShot.enabled);
		// ScreenShot is loaded again with IsEditor set, because the one built earlier was set up
		// outside the editor.
		Host.IsEditor = true;
		ScreenShot inEditor = null;
		Host.LoadScene(() => inEditor = new GameObject("ScreenShot").AddComponent<ScreenShot>());
		Host.Step();
		// The s key is held for exactly one frame, then released.
		Host.SetKey("s", true);
		Host.Step();
		Host.SetKey("s", false);
		Show("in the editor: ScreenShot active " + inEditor.gameObject.activeSelf + " (key s took a shot)");

		// Draw calls are read before and after, so the difference counts only the shapes from
		// these two gizmo calls.
		int calls = Host.DrawCalls;
		cameraWindow.OnDrawGizmos();
		coin.OnDrawGizmos();
		Show("editor gizmos: Camera2DWindow.OnDrawGizmos and SpriteGameObject.OnDrawGizmos drew " + (Host.DrawCalls - calls) + " shapes");
		calls = Host.DrawCalls;
		Host.Step();
		Show("SampleInfo.OnGUI: " + (Host.DrawCalls - calls) + " GUI calls a frame");
		// For one frame, GUI buttons whose label starts with "http" report a click; then all
		// buttons go back to unclicked.
		Host.GuiButton = label => label.StartsWith("http");
		Host.Step();
		Host.GuiButton = _ => false;

		materialDump.doit = true;
		Host.Step();
		Show("testCode dumped the materials once: doit " + materialDump.doit);
		Host.IsEditor = false;
		Host.DeviceModel = "Desktop";
	}
}
