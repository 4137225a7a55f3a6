/*
 * Picks a phone or tablet layout at startup and instantiates the matching GUI prefab from
 * Resources under root. It estimates the screen diagonal in inches from pixel size and DPI. On the
 * start screen, it copies the new prefab's UILinker references into StartScreen and then removes
 * itself. In other scenes, it hands the clouds object to the linker and stays as the instance.
 */
using UnityEngine;

public class IosUiSupport : MonoBehaviour
{
	public static IosUiSupport Instance { get; private set; }
	public bool IsDeviceTablet { get; private set; }

	public GameObject root;
	public bool isStartScreen;

	[Header("GUI paths")]
	public string ios_phone_gui;
	public string ios_tablet_gui;
	public string android_phone_gui;
	public string android_tablet_gui;

	[Header("Screen specific references")]
	public MapController map;
	public GameController gameCtrlr;
	public GameObject clouds;

	public StartScreen startScreen;
	public GameObject background_ipad;
	public GameObject background_regular;

	[Header("Debugging")]
	public bool forceIpad;

	/// <summary>
	/// Diagonal in inches at or above which the device counts as a tablet.
	/// </summary>
	public float maxPhoneSizeInches = 7f;

	private bool CheckIfTablet()
	{
		bool isT = false;

		// Pixel size divided by DPI gives inches; a DPI of 0 makes the float division infinite, so
		// the device counts as a tablet.
		float screenWidth = Screen.width / Screen.dpi;
		float screenHeight = Screen.height / Screen.dpi;

		// Diagonal by Pythagoras, e.g. 1536x2048 pixels at 264 dpi gives about 5.8 by 7.8 inches
		// and a diagonal near 9.7, which counts as a tablet.
		float inches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));
		Debug.Log("Getting device inches: " + inches);
		isT = inches >= maxPhoneSizeInches;

		Debug.Log("Detected device is a tablet: " + isT);
		return isT;
	}

	#region Unity Methods
	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			// Only this component is destroyed, so its GameObject and the existing instance stay.
			Destroy(this);
			return;
		}

		IsDeviceTablet = CheckIfTablet();

		GameObject gui;
		if (IsDeviceTablet)
		{
			// Landscape supported
			if (Screen.orientation != ScreenOrientation.Portrait)
				Screen.orientation = Screen.orientation;
			else
					Screen.orientation = ScreenOrientation.LandscapeLeft;

			// Tablets keep any non-portrait orientation already in use and turn portrait into
			// LandscapeLeft before loading the tablet layout.
			var guiPrefab = Resources.Load<GameObject>(android_tablet_gui);
			gui = Instantiate(guiPrefab, root.transform);
		}
		else
		{
			// Landscape not supported
			Screen.orientation = ScreenOrientation.Portrait;

			var guiPrefab = Resources.Load<GameObject>(android_phone_gui);
			gui = Instantiate(guiPrefab, root.transform);
		}

		if (isStartScreen)
		{
			var linker = gui.GetComponent<UILinker>();

			startScreen._versionText = linker.versionTxt;
			startScreen._buttonsPanel = linker.buttonPanel;

			startScreen._continueButton = linker.continueButton;
			startScreen._newGameButton = linker.newCaseButton;
			startScreen._unlockFullGameButton = linker.unlockFullGameButton;

			// Adding consoles
			startScreen._customConsoleInputField = linker.consoleInput;

			// Adding background
			startScreen._startScreenBackground = IsDeviceTablet ? background_ipad : background_regular;

			// Adding languages
			startScreen._languageButton = linker.languageButton;

			// Disable the background ui references.
			background_ipad.SetActive(false);
			// The chosen background is handed to StartScreen and both start hidden here.
			background_regular.SetActive(false);
		}
		else
		{
            UILinker linker = gui.GetComponent<UILinker>();
			linker.clouds = clouds;
		}

		root.gameObject.SetActive(true);

		if (isStartScreen)
		{
			// Clearing Instance before destroying lets a later scene's IosUiSupport register
			// itself in its own Awake.
			Instance = null;
			Destroy(this);
		}
	}
	#endregion
}
