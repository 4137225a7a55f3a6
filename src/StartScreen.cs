/*
 * A start menu kept alive across scene loads as a single instance: it picks the game language,
 * plays the main theme and routes the menu buttons. Until MainScene is loaded, a button press
 * stores its name, shows the loading screen and starts an additive async load. CheckSceneLoading
 * polls that load and, once it is done, calls the stored handler again, which now takes its loaded
 * branch. Button labels depend on saved data and the premium unlock, and the chapter read from the
 * Configuration resource can hide the language button. Settings presses turn on the crash report
 * list and, after five presses, a Lua console.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using DG.Tweening;
using Facebook.Unity;
using InfinityEngine.Localization;

public class StartScreen : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; a second instance destroys its own object and throws.
	/// </summary>
	private static StartScreen _s_instance = null;

	public static StartScreen Instance
	{
		get { return _s_instance; }
	}
	
#region class definition
	public Text                  _versionText;
	public GameObject            _buttonsPanel;
	public Button                _continueButton;
	public Button                _newGameButton;
	public Button                _unlockFullGameButton;
	public Button                _languageButton;
	public InputField            _customConsoleInputField;
	/// <summary>
	/// Text of the first "thisChapter" element in Configuration, set in Start before RefreshButtons
	/// reads it.
	/// </summary>
	private string               _thisBuildCase;

	[SerializeField]
	private Camera              _startScreenCamera;
	[SerializeField]
	private GameObject          _loadingScreen;
	[SerializeField]
	private Language[]          _supportedLanguages = new Language[0];
	[SerializeField]
	private string[]            _languageCodes = new string[0];
	public GameObject _startScreenBackground;
	[SerializeField]
	private AudioSource         _mainThemeSound;
	[SerializeField]
	private string[]            _customConsoleSuggestions = new string[0];
	/// <summary>
	/// Awake seeds this with an empty string, so the list is never empty when the history button
	/// cycles through it.
	/// </summary>
	private List<string>        _customConsoleInputHistory = new List<string>();
	
	public float                TimeToFadeMainThemeAudio;


	/// <summary>
	/// Reset in OnEnable, so the console needs five presses within one enabled period.
	/// </summary>
	private int settingsButtonPressCounter;

	/// <summary>
	/// CheckSceneLoading's switch matches these exact strings.
	/// </summary>
	private string _pressedButtonName;

    private bool _showCrashReports;
	
	private AsyncOperation _sceneLoadingStatus;
	
	private bool _isMainSceneLoaded;
	
	private BuildInfo _buildInfo;
	private int _customConsoleInputHistoryPos;
	private int _customConsoleSuggestionPos;
	/// <summary>
	/// Static so that HideLoadingScreen's off/on toggle can tell OnDisable not to fade the theme.
	/// </summary>
	private static bool _dontStopMusic;
	public string CurrentLanguageCode { get; private set; }
	public string[] LanguageCodes { get { return _languageCodes; } }
	
	/// <summary>
	/// To display the environment language properly.
	/// </summary>
	public void SetupGameLanguage()
	{
		// Enum name such as "French", compared below with Language names through ToString.
		string systemLanguage = Application.systemLanguage.ToString();
		Debug.Log("[StartScreen] System language: " + systemLanguage);
		
		// Custom language setting overrides system language
		if (PlayerPrefs.HasKey("customLanguage"))
		{
			string currentCustomLanguageCode = PlayerPrefs.GetString("customLanguage");
			int i = 0;
			// On a match, the saved code's language name replaces the system one. If no code
			// matches, i ends equal to the length, an error is logged and the system language
			// stays.
			for (; i < _languageCodes.Length; ++i)
			{
				if (_languageCodes[i].ToString() == currentCustomLanguageCode)
				{
					systemLanguage = _supportedLanguages[i].ToString();
					Debug.Log("[StartScreen] Custom language set to: " + systemLanguage + " from code: " + currentCustomLanguageCode);
					break;
				}
			}
			
			if (i == _languageCodes.Length)
			{
				Debug.LogError("[StartScreen] Invalid custom language set to code: " + currentCustomLanguageCode);
			}
		}
		
		// The loop below does not break, so a later duplicate match would win. Example: a saved
		// code equal to _languageCodes[2] makes systemLanguage the name of _supportedLanguages[2],
		// and CurrentLanguageCode becomes _languageCodes[2].
		Language defaultLanguage = _supportedLanguages[0];
		CurrentLanguageCode = _languageCodes[0];
		
		for (int i = 0; i < _supportedLanguages.Length; i++)
		{
			if (_supportedLanguages[i].ToString() == systemLanguage)
			{
				defaultLanguage = _supportedLanguages[i];
				CurrentLanguageCode = _languageCodes[i];
			}
		}
		
        // The Dialogue System takes I2's current language, not defaultLanguage.
        PixelCrushers.DialogueSystem.Localization.Language = LocalizationManager.CurrentLanguage;
		
		Debug.Log("ISI Localization language: " + defaultLanguage + " and is loaded: " + ISILocalization.IsInitialized);
		Debug.Log("I2 and DS language; " + PixelCrushers.DialogueSystem.Localization.Language);
		
		ISILocalization.ChangeLanguage(defaultLanguage);
	}
	
	
	
	public void OnContinuePressed()
	{
		// Before the load, the press is stored, the theme fades and loading starts. Afterwards the
		// game continues and the menu hides 0.5 s later.
		if(_isMainSceneLoaded == false)
		{
			_pressedButtonName = "Continue";
			FadeOutMainTheme(TimeToFadeMainThemeAudio);
			LoadMainScene();
		}
		else
		{
			GameController.Instance.ContinueGame();
			Invoke("hide", 0.5f);
		}
	}
	
	public void OnNewCasePressed(){
		if(_isMainSceneLoaded == false)
		{
			_pressedButtonName = "New Case";
			LoadMainScene();
		}
		else 
		{
			// A new object named after the chapter, e.g. "CaseButton_1", is passed to the case
			// selection.
			GameObject caseButton = new GameObject("CaseButton_" + _thisBuildCase);
			GUIController.Instance.ShowCaseBypassSelection(caseButton);
			
			if(_loadingScreen != null && _loadingScreen.activeInHierarchy)
			{
				// LoadMainScene turned the loading screen on, so it is hidden here after the
				// replayed press.
				Invoke("HideLoadingScreen", 0.2f);
			}
			
			CaseSelection.Analytics_screenBeforeCaseSelection = "StartScreen";
		}
	}
	
	public void OnSettingsPressed()
	{
        _showCrashReports = true;

		settingsButtonPressCounter++;
		if(GameController.Instance != null && settingsButtonPressCounter >= 5)
		{
			_customConsoleInputField.transform.parent.gameObject.SetActive(true);
		}
	}
	
	public void OnCreditsPressed()
	{
		if(_isMainSceneLoaded == false)
		{
			_pressedButtonName = "Credits";
			LoadMainScene();
		}
		else {
			GUIController.Instance.ShowCreditsScreen();
			
			if(_loadingScreen != null && _loadingScreen.activeInHierarchy)
			{
				Invoke("HideLoadingScreen", 0.2f);
			}
		}
	}
	
	public void OnLanguageSettingsPressed()
	{
		if(_isMainSceneLoaded == false)
		{
			_pressedButtonName = "Language Settings";
			LoadMainScene();
		}
		else {
			GUIController.Instance.ShowLanguageSettingsScreen();
			
			if(_loadingScreen != null && _loadingScreen.activeInHierarchy)
			{
				Invoke("HideLoadingScreen", 0.2f);
			}
		}
	}
	
	public void OnCustomConsoleDoneButtonPressed()
	{
		string command = _customConsoleInputField.text;
		
		_customConsoleInputField.text = string.Empty;
		
		// The position is set past the end so that the next history press shows the newest
		// command. Example: with ["", "a"] the position is 2, and presses give "a", then "", then
		// wrap back to "a".
		_customConsoleInputHistory.Add(command);
		_customConsoleInputHistoryPos = _customConsoleInputHistory.Count;
		
		Debug.Log("[StartScreen] LUA command: " + command);
		PixelCrushers.DialogueSystem.Lua.Run(command);
	}
	
	public void OnConsoleHistoryButtonPressed()
	{
		if(--_customConsoleInputHistoryPos < 0)
			_customConsoleInputHistoryPos = _customConsoleInputHistory.Count - 1;
		
		_customConsoleInputField.text = _customConsoleInputHistory[_customConsoleInputHistoryPos];
	}
	
	public void OnConsoleSuggestionButtonPressed()
	{
		// The position starts at 0, so the first press wraps to the last suggestion.
		if(_customConsoleSuggestions.Length < 1)
			return;
		
		if(--_customConsoleSuggestionPos < 0)
			_customConsoleSuggestionPos = _customConsoleSuggestions.Length - 1;
		
		_customConsoleInputField.text = _customConsoleSuggestions[_customConsoleSuggestionPos];
	}
#endregion
	
	void Awake()
	{
		if(_s_instance != null && _s_instance != this)
		{
			Destroy(this.gameObject);
			throw new System.Exception("[StartScreen] More than one instance being created!!");
		}
		
		_s_instance = this;
		
		DontDestroyOnLoad(this.gameObject);
		
		// If the SDK is not yet initialized, activation runs in the Init callback.
		if (FB.IsInitialized)
		{
			FB.ActivateApp();
		}
		else
		{
			//Handle FB.Init
			FB.Init( () => {
				FB.ActivateApp();
			});
		}
		
		_customConsoleInputHistory.Add(string.Empty);

		// Gives a valid code before Start runs SetupGameLanguage.
		Instance.CurrentLanguageCode = _languageCodes[0];
	}
	
	void OnEnable()
	{
        // Restores what OnDisable turned off. It also restarts the theme at full volume if a fade
        // stopped it.
        _showCrashReports = false;
		_startScreenCamera.gameObject.SetActive(true);
		_startScreenBackground.SetActive(true);
		if(_mainThemeSound != null && !_mainThemeSound.isPlaying)
		{
			_mainThemeSound.volume = 1f;
			_mainThemeSound.Play();
		}

		settingsButtonPressCounter = 0;

		RefreshButtons();
	}

	public void OpenFullGamePurchasePopup()
	{
		// The confirm button shows the localized price of the full game product. The object name
		// is passed with the content.
		NativeDialog.Instance.Show
		(
				new NativeDialog.Content
				{
					title = I2.Loc.ScriptLocalization.unlockFullStory, 
					message = I2.Loc.ScriptLocalization.fullGame_contentGate,
					buttonTitle = IAPController.Instance.GetProductLocalizedPrice(IAPController.Instance.FullGameProductID), 
					cancelButtonTitle = I2.Loc.ScriptLocalization.popupClose
				},
				gameObject.name
				);
	}

	public void OnDialogReturn(string buttonTitle)
	{
		// Any reply other than the localized close label starts the full game purchase.
		if (buttonTitle == I2.Loc.ScriptLocalization.popupClose)
		{
			// do nothing
		}
		else
		{
			IAPController.Instance.PurchaseProduct(IAPController.Instance.FullGameProductID);
		}
	}

	public void OnPremiumUnlocked()
	{
		RefreshButtons();
	}

	public void RefreshButtons()
	{
		// Four label cases. Example: saved data without premium shows "continue_sample" and
		// "restartcase_sample", and the unlock button stays visible.
		bool hasSavedData = GameController.HasSavedData();
		bool fullGameUnlocked = IAPController.Instance.IsPremiumUnlocked;

		// Continue button
		_continueButton.gameObject.SetActive(hasSavedData);
		_continueButton.GetComponentInChildren<Localize>(true).SetTerm(fullGameUnlocked ? "Continue" : "continue_sample");

		// New Game Button
		string newGameTerm = string.Empty;
		if (hasSavedData)
		{
			if (fullGameUnlocked)
			{
				newGameTerm = "restartcase";
			}
			else
			{
				newGameTerm = "restartcase_sample";
			}
		}
		else
		{
			if (fullGameUnlocked)
			{
				newGameTerm = "NewCase";
			}
			else
			{
				newGameTerm = "newcase_sample";
			}
		}
		_newGameButton.GetComponentInChildren<Localize>(true).SetTerm(newGameTerm);

		// Unlock Full Game button
		_unlockFullGameButton.gameObject.SetActive(!fullGameUnlocked);
		
		// Nothing here shows the language button again once it is hidden.
		if(_thisBuildCase == "1")
			_languageButton.gameObject.SetActive(false);
	}

	void OnDisable()
	{
		if(_loadingScreen != null && _loadingScreen.activeInHierarchy)
		{
			Invoke("HideLoadingScreen", 0.2f);
		}

		if(_startScreenBackground != null && _startScreenBackground.activeInHierarchy)
		{
			_startScreenBackground.SetActive(false);
		}

		#region Music For Case Intro
		// The theme keeps playing while HideLoadingScreen toggles the object or when the GUI is on
		// the CaseReport screen.
		if(!_dontStopMusic && _mainThemeSound != null && GUIController.Instance != null && GUIController.Instance.CurrentScreenID != ScreenID.CaseReport)
		{
			FadeOutMainTheme(TimeToFadeMainThemeAudio);
		}
		#endregion

		if(_startScreenCamera != null && _startScreenCamera.isActiveAndEnabled)
		{
			_startScreenCamera.gameObject.SetActive(false);
		}
	}

	private void FadeOutMainTheme(float duration)
	{
		// Volume fades to 0 and the clip then stops. OnEnable sets the volume back to 1.
		_mainThemeSound.DOFade(0f, duration).OnComplete(() => _mainThemeSound.Stop());
	}

	private void HideLoadingScreen()
	{
		_loadingScreen.SetActive(false);

		// Turning the object off and on runs OnDisable then OnEnable, which resets the camera,
		// background and counter and refreshes the buttons. The loading screen is already off, so
		// OnDisable schedules no further call.
		if(this.gameObject.activeInHierarchy)
		{
			_dontStopMusic = true;
			this.gameObject.SetActive(false);
			this.gameObject.SetActive(true);
			_dontStopMusic = false;
		}
	}

	void Start () {

		SetupGameLanguage();
		_mainThemeSound.volume = 1f;
		_mainThemeSound.Play();
		_buildInfo = GetComponent<BuildInfo>();

		if(_buildInfo != null)
		{
			_versionText.text = "build #" + _buildInfo.strBundleID;
		}

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// If the main scene already exists, the buttons take their loaded branches directly.
		if(GameController.Instance != null)
		{
			_isMainSceneLoaded = true;
		}
		
		// Must run before RefreshButtons, which reads _thisBuildCase.
		LoadCaseConfiguration();
		
		RefreshButtons();
		
	}
	
	private void LoadCaseConfiguration()
	{
		TextAsset configFile = Resources.Load<TextAsset>("Configuration");
		var reader = new StringReader(configFile.text);
		XmlDocument _configDoc = new XmlDocument();
		// With no resolver, the parser does not fetch any external resource the XML refers to.
		_configDoc.XmlResolver = null;
		_configDoc.Load(reader);
		XmlNodeList configActual = _configDoc.GetElementsByTagName("thisChapter");
		_thisBuildCase = configActual[0].InnerText;
		reader.Dispose();
	}

	private void hide()
	{
		this.gameObject.SetActive(false);
	}

	private void LoadMainScene()
	{
		// Once set, later presses while the load is running are ignored.
		if(_sceneLoadingStatus != null) // Prevent multiple loading attempts
			return;
		
		_buttonsPanel.SetActive(false);
		_loadingScreen.SetActive(true);
		// Additive mode keeps the start scene loaded alongside MainScene.
		_sceneLoadingStatus = SceneManager.LoadSceneAsync("MainScene", LoadSceneMode.Additive);
		CheckSceneLoading();
	}

	private void CheckSceneLoading()
	{
		if(!_sceneLoadingStatus.isDone)
		{
			Debug.Log("Progress: " + _sceneLoadingStatus.progress);
			// Polls every half second through Invoke and logs the progress.
			Invoke("CheckSceneLoading", 0.5f);
		}
		else
		{
			_isMainSceneLoaded = true;
			_buttonsPanel.SetActive(true);

			// _isMainSceneLoaded is now true, so the replayed handler takes its loaded branch.
			switch(_pressedButtonName)
			{
				case "New Case":
					OnNewCasePressed();
					break;
				case "Continue":
					OnContinuePressed();
					break;
				case "Credits":
					OnCreditsPressed();
					break;
				case "Language Settings":
					OnLanguageSettingsPressed();
					break;
				default:
					break;
			}
		}
	}
	
	void OnGUI()
	{
		// Shown only after settings is pressed, until OnEnable clears the flag.
		if(!_showCrashReports)
			return;
		
		GUITools.SetFontSizes();
		var reports = CrashReport.reports;
		GUILayout.Label("Crash reports:");
		foreach (var report in reports) {
			GUILayout.BeginHorizontal();
			GUILayout.Label("Crash: " + report.time); // Display the time of the crash
			if (GUILayout.Button("Log")) {
				// Each line of the report goes to the log as a separate entry.
				string[] logLines = report.text.Split('\n');
				foreach(string log in logLines)
				{
					Debug.Log(log);
				}
			}
			if (GUILayout.Button("Remove")) {
				report.Remove();
			}
			GUILayout.EndHorizontal();
		}
	}
}
