using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using UnityEngine;

/// <summary>
/// The main scene's singleton: loads a case (Resources/CaseN/CaseDB and the prefab CaseN/CaseMap),
/// starts its conversations, saves and continues the game, and keeps the full-game content gate.
/// Native dialogs opened by the gate answer to this object's name.
///
/// Case Lua read here (N = case id, X = location name):
///   available_X            true while location X can be chosen on the map
///   conversation_for_X     id of the conversation entered at location X (0 or nil: none)
///   caseNintroConversation id of the conversation started after the name screen
///   caseNskipIntroConversation id the skip-intro button jumps to (0 or nil: ends the intro, map)
///   caseNcaseProgress      the case is over when it reaches 100 (case report after the conversation)
///   playerName             set here to the name typed on the name screen
/// Conversation fields read (CurConversationData): "type", "actorKey", "imageName", "soundName",
/// "hogPrefabName" (hidden-object prefab shown when the conversation ends) and "afterHogConvId"
/// (conversation once all its items are found).
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GameController : MonoBehaviour
{
	[Serializable]
	private struct SavedGameData
	{
		public int caseId;
		public int totalCaseSteps;
		public SavedMapData mapData;
		public List<string> revealedLocations;
		public string luaData;
	}

	public const string GAME_SAVE_DATA_NAME = "SStreetsGame2";
	public const string GAME_STEPS_SAVE_DATA_NAME = "SStreetsGameSteps2";

	private static GameController _s_instance = null;

	public float stepsPerSecond = 2f;      // steps a waiting travel unlocks per second
	public float distanceMultiplier = 1f;  // steps per map unit of a path
	[SerializeField]
	private bool _isARSupported = false;

	private List<string> _revealedLocations = new List<string>();
	private bool _isOnIntro;
	private bool _isStoppingConversation;

	public static GameController Instance { get { return _s_instance; } }

	public int CaseId { get; private set; }
	public string CasePrefix { get { return "case" + CaseId; } }
	public string CaseResourcesPath { get { return "Case" + CaseId + "/"; } }
	public DialogueDatabase CaseDB { get; private set; }

	public int TotalCaseSteps { get; set; }
	public int TotalGameSteps { get; set; }

	public bool IsARSupported { get { return _isARSupported; } }
	public bool IsOnIntro { get { return _isOnIntro; } }
	public bool contentGateIsOpen { get; private set; }

	public Conversation CurConversation { get; private set; }
	public DialogueEntry CurDialogueEntry { get; private set; }
	public ConversationData CurConversationData { get; private set; }

	#region Game flow

	public static bool HasSavedData()
	{
		return !string.IsNullOrEmpty(EpicPrefs.GetString(GAME_SAVE_DATA_NAME, true));
	}

	public void NewGame(int caseId)
	{
		Debug.Log("[GameController] NewGame: case " + caseId);

		// The old game is given up: no continue until this one is saved.
		EpicPrefs.DeleteString(GAME_SAVE_DATA_NAME, true);
		_revealedLocations.Clear();
		TotalCaseSteps = 0;

		LoadCase(caseId, null);
		AnalyticsController.Instance.OnCaseStart();

		GUIController.Instance.GoToScreen(ScreenID.PlayerName);
	}

	public void ContinueGame()
	{
		if (!HasSavedData())
		{
			Debug.LogError("[GameController] No saved game to continue!");
			return;
		}

		SavedGameData data = JsonUtility.FromJson<SavedGameData>(EpicPrefs.GetString(GAME_SAVE_DATA_NAME, true));
		Debug.Log("[GameController] ContinueGame: case " + data.caseId);

		// Revealed places are needed before the map's locations start.
		_revealedLocations = data.revealedLocations != null ? data.revealedLocations : new List<string>();
		TotalCaseSteps = data.totalCaseSteps;

		LoadCase(data.caseId, data.luaData);
		MapController.Instance.LoadSavedMapData(data.mapData);

		GUIController.Instance.GoToScreen(ScreenID.Map);
	}

	public void Save()
	{
		// Nothing to save before a case is loaded or while a booster ride runs.
		if (CaseDB == null || !MapController.Instance.CanStateBeSaved)
			return;

		SavedGameData data = new SavedGameData();
		data.caseId = CaseId;
		data.totalCaseSteps = TotalCaseSteps;
		data.mapData = MapController.Instance.GetMapData();
		data.revealedLocations = _revealedLocations;
		data.luaData = PersistentDataManager.GetSaveData();

		EpicPrefs.SetString(GAME_SAVE_DATA_NAME, JsonUtility.ToJson(data), true);
		EpicPrefs.SetInt(GAME_STEPS_SAVE_DATA_NAME, TotalGameSteps, true);
	}

	/// <summary>
	/// Case database into the dialogue system with a fresh Lua state (then the saved one, if any),
	/// and the case map into the MapController.
	/// </summary>
	private void LoadCase(int caseId, string luaData)
	{
		StopConversationQuietly();

		if (CaseDB != null)
			DialogueManager.RemoveDatabase(CaseDB);

		CaseId = caseId;
		CaseDB = Resources.Load<DialogueDatabase>(CaseResourcesPath + "CaseDB");
		DialogueManager.AddDatabase(CaseDB);
		DialogueManager.ResetDatabase(DatabaseResetOptions.KeepAllLoaded);
		PersistentDataManager.ApplySaveData(luaData);
		Pedometer.LoadDebugMode();

		// The map takes in the locations and paths while the map is active, then it is hidden with the
		// MapController's object.
		GameObject caseMap = Instantiate(Resources.Load<GameObject>(CaseResourcesPath + "CaseMap"));
		MapController.Instance.LoadCaseMap(caseMap);
		caseMap.transform.SetParent(MapController.Instance.transform);

		GUIController.Instance.OnCaseLoaded();
	}

	public void OnPlayerFinishedNameInput()
	{
		string playerName = GUIController.Instance.ExtractFilledPlayerName();
		Debug.Log("[GameController] Player name: " + playerName);

		DialogueLua.SetVariable("playerName", playerName);

		_isOnIntro = true;
		GoToConversation(DialogueLua.GetVariable(CasePrefix + "introConversation").AsInt, -1f);
	}

	public void SkipIntro()
	{
		if (!_isOnIntro)
			return;

		Debug.Log("[GameController] Skipping intro");
		_isOnIntro = false;
		GUIController.Instance.skipIntroButton.SetActive(false);

		int skipConvId = DialogueLua.GetVariable(CasePrefix + "skipIntroConversation").AsInt;
		if (skipConvId > 0)
			GoToConversation(skipConvId, -1f);
		else
			DialogueManager.StopConversation();
	}

	public void SetLanguage(string langCode)
	{
		Debug.Log("[GameController] SetLanguage: " + langCode);

		PlayerPrefs.SetString("customLanguage", langCode);
		PlayerPrefs.Save();

		// Terms follow the chosen language; the dialogue system takes the terms' language.
		StartScreen.Instance.SetupGameLanguage();
		PixelCrushers.DialogueSystem.Localization.Language = LocalizationManager.CurrentLanguage;

		LocalizationHandler localizationHandler = FindObjectOfType<LocalizationHandler>();
		if (localizationHandler != null)
			localizationHandler.SyncDialogueSystemWithI2();
	}

	#endregion

	#region Locations

	public bool IsLocationAvailable(string locationName)
	{
		return DialogueLua.GetVariable("available_" + locationName).AsBool;
	}

	public bool IsLocationRevealed(string locationName)
	{
		return _revealedLocations.Contains(locationName);
	}

	public void SetLocationRevealed(string locationName, bool revealed)
	{
		if (!_revealedLocations.Contains(locationName))
			_revealedLocations.Add(locationName);
	}

	public bool CheckLocationConversation(string locationName)
	{
		return DialogueLua.GetVariable("conversation_for_" + locationName).AsInt > 0;
	}

	/// <summary>
	/// Starts the location's conversation; false when it has none.
	/// </summary>
	public bool GoToLocationConversation(string locationName)
	{
		int convId = DialogueLua.GetVariable("conversation_for_" + locationName).AsInt;
		if (convId <= 0)
			return false;

		GoToConversation(convId, -1f);
		return true;
	}

	#endregion

	#region Conversations

	/// <summary>
	/// Starts the case conversation with that id after delay seconds (at once when 0 or less). An
	/// unknown id goes to the map.
	/// </summary>
	public void GoToConversation(int conversationId, float delay)
	{
		if (delay > 0)
		{
			StartCoroutine(GoToConversationAfterDelay(conversationId, delay));
			return;
		}

		Conversation conversation = CaseDB != null ? CaseDB.GetConversation(conversationId) : null;
		if (conversation == null)
		{
			Debug.LogError("[GameController] Conversation not found: " + conversationId);
			GUIController.Instance.GoToScreen(ScreenID.Map);
			return;
		}

		Debug.Log("[GameController] GoToConversation: " + conversationId + " " + conversation.Title);
		StopConversationQuietly();
		// This object takes part, so the dialogue system tells it of every line and of the end.
		DialogueManager.StartConversation(conversation.Title, transform);
	}

	private IEnumerator GoToConversationAfterDelay(int conversationId, float delay)
	{
		yield return new WaitForSeconds(delay);
		GoToConversation(conversationId, -1f);
	}

	private void StopConversationQuietly()
	{
		_isStoppingConversation = true;
		DialogueManager.StopConversation();
		_isStoppingConversation = false;
		CurConversation = null;
		CurDialogueEntry = null;
	}

	/// <summary>
	/// Dialogue system message for each entry reached. The first line of a conversation (also one
	/// reached through a link from another) sets up and shows its scene.
	/// </summary>
	void OnConversationLine(Subtitle subtitle)
	{
		CurDialogueEntry = subtitle.dialogueEntry;

		if (CurConversation != null && CurConversation.id == CurDialogueEntry.conversationID)
			return;

		CurConversation = CaseDB.GetConversation(CurDialogueEntry.conversationID);
		CurConversationData = ReadConversationData(CurConversation);
		Debug.Log("[GameController] Conversation: " + CurConversation.Title + " type: " + CurConversationData.type);

		SceneController.Instance.SetupDialogueScene(CurConversationData.type, CurConversationData.imageName,
			CurConversationData.soundName, CurConversationData.actorKey);
		GUIController.Instance.ShowDialogueScene();
	}

	/// <summary>
	/// Dialogue system message at a conversation's end: its hidden-object scene, else the case report
	/// when the case is over, else the map.
	/// </summary>
	void OnConversationEnd(Transform actor)
	{
		if (_isStoppingConversation)
			return;

		ConversationData data = CurConversationData;
		Debug.Log("[GameController] Conversation ended: " + (CurConversation != null ? CurConversation.Title : "?"));
		CurConversation = null;
		CurDialogueEntry = null;
		_isOnIntro = false;

		if (!string.IsNullOrEmpty(data.hogPrefabName))
		{
			GUIController.Instance.ShowEvidenceScreen(data.afterHogConvId, data.hogPrefabName);
		}
		else if (DialogueLua.GetVariable(CasePrefix + "caseProgress").AsInt >= 100)
		{
			AnalyticsController.Instance.IncrementCaseCompletions();
			GUIController.Instance.ShowCaseReport();
		}
		else
		{
			GUIController.Instance.GoToScreen(ScreenID.Map);
		}

		Save();
	}

	private static ConversationData ReadConversationData(Conversation conversation)
	{
		ConversationData data = new ConversationData(true);
		data.type = ReadField(conversation, "type");
		data.actorKey = ReadField(conversation, "actorKey");
		data.imageName = ReadField(conversation, "imageName");
		data.soundName = ReadField(conversation, "soundName");
		data.hogPrefabName = ReadField(conversation, "hogPrefabName");

		int afterHogConvId;
		if (int.TryParse(ReadField(conversation, "afterHogConvId"), out afterHogConvId))
			data.afterHogConvId = afterHogConvId;

		return data;
	}

	// An empty field reads as null, which SceneController takes as "none".
	private static string ReadField(Conversation conversation, string title)
	{
		Field field = conversation.fields.Find(f => f.title == title);
		return field != null && !string.IsNullOrEmpty(field.value) ? field.value : null;
	}

	#endregion

	#region Content gate

	/// <summary>
	/// While the full game is not bought, offers it and answers true (the place stays closed).
	/// </summary>
	public bool TriggerContentGate()
	{
		if (IAPController.Instance.IsPremiumUnlocked)
			return false;

		Debug.Log("[GameController] Content gate triggered");
		contentGateIsOpen = true;

		NativeDialog.Instance.Show(new NativeDialog.Content
		{
			title = ScriptLocalization.unlockFullStory,
			message = ScriptLocalization.fullGame_contentGate,
			buttonTitle = IAPController.Instance.GetProductLocalizedPrice(IAPController.Instance.FullGameProductID),
			cancelButtonTitle = ScriptLocalization.popupClose
		}, gameObject.name);

		return true;
	}

	/// <summary>
	/// The price button buys the full game (the gate stays open until the store answers); any other
	/// answer closes the gate.
	/// </summary>
	public void OnDialogReturn(string buttonTitle)
	{
		Debug.Log("[GameController] OnDialogReturn: " + buttonTitle);

		string fullGameId = IAPController.Instance.FullGameProductID;
		if (contentGateIsOpen && buttonTitle == IAPController.Instance.GetProductLocalizedPrice(fullGameId)
			&& IAPController.Instance.PurchaseProduct(fullGameId))
			return;

		contentGateIsOpen = false;
	}

	#endregion

	void Awake()
	{
		// verify Singleton
		if (_s_instance != null && _s_instance != this)
		{
			Destroy(gameObject);
			throw new System.Exception("[GameController] More than one instance being created!!");
		}

		_s_instance = this;
		DontDestroyOnLoad(gameObject);

		// Steps of all games are kept apart from the case's save; missing reads below zero.
		TotalGameSteps = Mathf.Max(0, EpicPrefs.GetInt(GAME_STEPS_SAVE_DATA_NAME, true));
	}
}
