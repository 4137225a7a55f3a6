using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DG.Tweening;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GUIController : MonoBehaviour {
    #region Variables

    public float FadeDuration;
    private ScreenID _screenID = ScreenID.StartScreen;

    public class InGameNotification {
        public string Text;
        public Action TapAction;
    }

    [SerializeField] private StepCounterPanel _stepCounterPanel;
    [SerializeField] private Button _notesButton;
    [SerializeField] private Button _profileButton;
    [SerializeField] private GameObject _playerNameScreen;
    [SerializeField] private Button _nextButtonOnNameScreen;
    [SerializeField] private GameObject _profileScreen;
    [SerializeField] private Notebook _notebook;
    [SerializeField] private EvidenceScreen _evidenceScreen;
    [SerializeField] private GameObject _caseReportScreen;
    [SerializeField] private GameObject _caseSelectionScreen;
    [SerializeField] private GameObject _creditsScreen;
    [SerializeField] private GameObject _languageSettingsScreen;
    [SerializeField] private Text _messageScreenText;
    [SerializeField] private GameObject _waitingForChoosing;
    [SerializeField] private GameObject _inGameNotifPanel;
    [SerializeField] private Text _inGameNotifText;
    [SerializeField] private GameObject _inGameNotifCheckedMark;
    [SerializeField] private float _inGameNotifDuration;
    [SerializeField] private AudioClip _newToDoItemNotifSound;
    [SerializeField] private AudioClip _doneToDoItemNotifSound;
    [SerializeField] private GameObject _pleaseWaitScreenBlocker;
    [SerializeField] private Image _screenFade;
    public GameObject skipIntroButton;
    [SerializeField] private UILinker _uiLinker; 
    public float _smallNotifWidthRelative = 1f;
    
    private Action NotificationTapAction;
    private bool _isWaitingInGameNotifClose = false;
    private bool _isOnUseEvidenceMode;
    private bool _isOnChooseProfileMode;
    private static GUIController _s_instance = null;
    private LinkedList<InGameNotification> _inGamePendingNotifList = new LinkedList<InGameNotification>();
    private int _secretButtonForCaseReportStatus = -5;


    #endregion


    #region Properties


    public static GUIController Instance {
        get { return _s_instance; }
    }

    public StepCounterPanel SCounterPanel => this._stepCounterPanel;

    /** To keep track of where we are going back (Profile screen and Notebook go back to wherever they were opened from usually) */
    public ScreenID PrevScreenID { get; private set; }

    public ScreenID CurrentScreenID {
        get { return this._screenID; }
        set {
            // do not save the state when a pop up screen is made visible
            if (this._screenID != ScreenID.Profile && this._screenID != ScreenID.Notebook &&
                this._screenID != ScreenID.Evidence) {
                this.PrevScreenID = this._screenID;

                // going from start screen to something else
                if (this._screenID == ScreenID.StartScreen && value != ScreenID.StartScreen) {
                    this.ChangeNotifWidth(expand: true);
                }
                else if (this._screenID != ScreenID.StartScreen && value == ScreenID.StartScreen) {
                    this.ChangeNotifWidth(expand: false);
                }
            }

            this._screenID = value;
        }
    }

    public SceneModeEnum SceneMode { get; private set; }

    #endregion


    #region Screen Management


    /**
     * Disables all main content screens.
     */
    public void HideAll( bool keepSceneSound = false )
    {
        TutorialController.Instance.ClearActiveTutorials();

        // Hide ingame top menu buttons
        this._notesButton.gameObject.SetActive(false);
        this._profileButton.gameObject.SetActive(false);

        // Hide content screens
        this._playerNameScreen.gameObject.SetActive(false);
        this._profileScreen.gameObject.SetActive(false);
        this._caseReportScreen.gameObject.SetActive(false);
        this._caseSelectionScreen.gameObject.SetActive(false);
        this._notebook.gameObject.SetActive(false);
        this._evidenceScreen.gameObject.SetActive(false);
        this._messageScreenText.transform.parent.gameObject.SetActive(false);
        this._stepCounterPanel.gameObject.SetActive(false);

        // Hide and share content
        if( keepSceneSound )
            SceneController.Instance.HideButKeepSoundPlaying();
        else
            SceneController.Instance.HideAndFadeOutSound();
        MapController.Instance.gameObject.SetActive(false);

        // Hide buttons
        Instance.skipIntroButton.SetActive(false);

        // hide waiting screen
        _waitingForChoosing.SetActive(false);
    }
		
        /**
        * To go to the last screen state that the user asked - when the previous state was one of the profile ones
        */

    public void GoToScreen(ScreenID screenID)
    {
        Debug.Log("[GUIController] GoToScreen: " + screenID);

        //invokes the method related to the screenID that was passed.
        switch( screenID ) {
            case ScreenID.StartScreen:
                this.ShowStartScreen();
                break;
            case ScreenID.Map:
                this.ShowMap();
                break;
            case ScreenID.PlayerName:
                this.ShowPlayerNameScreen();
                break;
            case ScreenID.Profile:
                this.ShowProfile();
                break;
            case ScreenID.CaseReport:
                this.ShowCaseReport();
                break;
            case ScreenID.CaseSelection:
                this.ShowCaseSelection();
                break;
            case ScreenID.Notebook:
                this.ShowNotebook();
                break;
            case ScreenID.DialogueScene:
                this.ShowDialogueScene();
                break;
            default:
                Debug.LogError("[GUIController] Go To Invalid Screen: " + screenID.ToString());
                break;
        }

        this.ProcessInGameNotifications();
    }

    public void LeaveCaseReportScreen() {
        this.ShowStartScreen();
    }

    public void ShowStartScreen() {
        Debug.Log("[GUIController] ShowStartScreen");

        SceneController.Instance.PauseSound();

        this.HideAll(false);

        // in case the player was walking, we need to reset it here, otherwise it will keep walking in case the GPS is enabled again
        MapController.Instance.SetDestinationLocation( null );

        // The notification panel is hidden here, but the queue is kept.
        this._inGameNotifPanel.gameObject.SetActive(false);

        this.CurrentScreenID = ScreenID.StartScreen;
        StartScreen.Instance.gameObject.SetActive(true);
    }
    public void ShowDialogueScene() {
        Debug.Log("[GUIController] ShowDialogueScene");

        // If the game starts from the dialogue scene
        if( this._screenID == ScreenID.StartScreen )
            return;

        this.HideAll();
        this.skipIntroButton.SetActive(GameController.Instance.IsOnIntro);
        SceneController.Instance.gameObject.SetActive(true);
        SceneController.Instance.Show();
        this.SetNotesAndProfileButtonsEnabled(true);

        // if the player is coming from the map, just make sure the correct sound is being played, which is not upbeat
        if (!SceneController.Instance.IsSceneSoundPlaying)
            SceneController.Instance.StartSceneSound(string.Empty);

        this.CurrentScreenID = ScreenID.DialogueScene;
        // Delayed so the dialogue's response buttons exist before deciding whether to show the
        // waiting overlay.
        base.Invoke("VerifyWaitingText", 0.5f);
    }

    private IEnumerator showDialogue()
    {
        // Fades to black, swaps screens while the screen is covered, then fades back in.
        yield return StartCoroutine(FadeScreen(0f, FadeDuration, true));

        this.HideAll();
        SceneController.Instance.gameObject.SetActive(true);
        SceneController.Instance.Show();
        this.SetNotesAndProfileButtonsEnabled(true);

        // if the player is coming from the map, just make sure the correct sound is being played, which is not upbeat
        if (!SceneController.Instance.IsSceneSoundPlaying)
            SceneController.Instance.StartSceneSound(string.Empty);

        this.CurrentScreenID = ScreenID.DialogueScene;

        yield return StartCoroutine(FadeScreen(1f, FadeDuration, false));
        base.Invoke("VerifyWaitingText", 0.5f);
    }

    private void SetCloudVisibility(bool visible) {
        _uiLinker.clouds.SetActive(visible);
    }

    public void ShowEvidenceScreen(int nextId, string prefabName) {
        Debug.Log("[GUIController] ShowEvidenceScreen: " + nextId + " " + prefabName);

        this.OpenEvidenceScreen(nextId, prefabName);
    }

    /// <summary>
    /// The middle callback runs while the screen is fully faded, with the clouds hidden until then.
    /// </summary>
    public void DoFullFade(Action middleCallback, Action endCallback) {
        Debug.Log("[GUI Controller] Doing full fade.");

        SetCloudVisibility(false);
        StartCoroutine(FadeScreen(0f, FadeDuration, true, () => {
            Debug.Log("[GUI Controller] Mid fade.");

            if (middleCallback != null)
                middleCallback();

            SetCloudVisibility(true);
            StartCoroutine(FadeScreen(1f, FadeDuration, false, () => {
                if (endCallback != null)
                    endCallback();
            }));
        }));
    }

    /// <summary>
    /// The fade image is switched on before a fade-out and off after a fade-in, so it blocks input
    /// only while covering the screen.
    /// </summary>
    private IEnumerator FadeScreen(float delay, float time, bool fadeOut, Action callback = null) {
        yield return new WaitForSeconds(delay);
        
        float _timer = time;
        int startAlpha = fadeOut ? 0 : 1;
        int endAlpha = 1 - startAlpha;
        if (fadeOut) {
            _screenFade.color = new Color(_screenFade.color.r, _screenFade.color.g, _screenFade.color.b, startAlpha);
            _screenFade.gameObject.SetActive(true);
        }
        while (_timer > 0.0f) {
            // Alpha goes linearly from start to end as the timer runs down; the final value is set
            // after the loop since the last frame may stop short of it.
            _screenFade.color = new Color(_screenFade.color.r, _screenFade.color.g, _screenFade.color.b, Mathf.Lerp(startAlpha, endAlpha, 1 - (_timer / time)));
            _timer -= Time.deltaTime;
            yield return null;
        }

        _screenFade.color = new Color(_screenFade.color.r, _screenFade.color.g, _screenFade.color.b, endAlpha);
        if (!fadeOut)
            _screenFade.gameObject.SetActive(false);

        if (callback != null)
            callback();
    }

	private void OpenEvidenceScreen( int nextId, string prefabName ) {
        // Scene sound keeps playing under the evidence screen.
        this.HideAll(true);

        this.CurrentScreenID = ScreenID.Evidence;
        this._evidenceScreen.LoadAndShowEvidenceScreen( nextId, prefabName, this.SceneMode == SceneModeEnum.Only2D, false );
    }

    public void RestartScene() {
        _evidenceScreen.RestartTheScene();
    }

    public void ShowEvidenceList( bool show ) {
        _evidenceScreen.showSearchList( show );
    }

    public void ShowMap() {
        Debug.Log("[GUIController] ShowMap");

        SceneController.Instance.PauseSound();
        this.HideAll(false);
        this.CurrentScreenID = ScreenID.Map;
        TutorialController.Instance.TriggerTutorial("MapOpened");

        MapController.Instance.gameObject.SetActive(true);

        // hide buttons if walking
        if( !MapController.Instance.IsPlayerWalking )
            this.SetNotesAndProfileButtonsEnabled( true );
    }

    public void ShowPlayerNameScreen() {
        Debug.Log("[GUIController] ShowProfile");

        this.HideAll(false);
        this.CurrentScreenID = ScreenID.PlayerName;
        _playerNameScreen.SetActive(true);

        InputField inputField = _playerNameScreen.GetComponentInChildren<InputField>();
        inputField.ActivateInputField();
        OnPlayerNameInputFieldChanged(inputField.text);
    }

    public void ShowProfile() {
        Debug.Log("[GUIController] ShowProfile");

        this.HideAll(false);
        this.CurrentScreenID = ScreenID.Profile;
        // Opening the profile resets the counter, so five more presses of the secret button are
        // needed before the case report opens.
        this._secretButtonForCaseReportStatus = -5;
        _profileScreen.SetActive(true);
        TutorialController.Instance.TriggerTutorial("ProfileScreenOpened");
    }

    public void ShowCaseReport() {
        Debug.Log("[GUIController] ShowCaseReport");

        TutorialController.Instance.ClearActiveTutorials();
        // Showing the start screen first hides everything and records the start screen, so back
        // from the case report goes to the start screen.
        this.ShowStartScreen();
        this.CurrentScreenID = ScreenID.CaseReport;

        _caseReportScreen.SetActive(true);

        // Ask for app review
        var rrextras = FindObjectOfType<ReviewRequestExtras>();
        if( rrextras != null )
            rrextras.ShowReviewRequest( true );
        else
            Debug.LogError( "[GUIController] No rating object found." );
    }
        
    public CaseSelection GetCaseSelection () {
        return _caseSelectionScreen.GetComponent<CaseSelection>();
    }

    public void ShowCaseBypassSelection (GameObject button) {
        // From the start screen nothing is hidden, so these screens open over it.
        if (CurrentScreenID != ScreenID.StartScreen)
            this.HideAll(false);

        _caseSelectionScreen.SetActive(true);
        _caseSelectionScreen.GetComponent<CaseSelection>().OnCaseButtonPressed(button);
    }
    public void ShowCaseSelection() {
        Debug.Log("[GUIController] ShowCaseSelection");

        if (CurrentScreenID != ScreenID.StartScreen)
            this.HideAll(false);

        this.CurrentScreenID = ScreenID.CaseSelection;
        _caseSelectionScreen.SetActive(true);
    }

    public void ShowCreditsScreen() {
        Debug.Log("[GUIController] ShowCreditsScreen");

        if( CurrentScreenID != ScreenID.StartScreen )
            this.HideAll(false);

        _creditsScreen.SetActive(true);
    }

    public void ShowLanguageSettingsScreen() {
        Debug.Log("[GUIController] ShowLanguageSettingsScreen");

        if( CurrentScreenID != ScreenID.StartScreen )
            this.HideAll(false);

        _languageSettingsScreen.SetActive(true);
    }

    public void ShowNotebook( string noteScreen = "" ) {
        Debug.Log("[GUIController] ShowNotebook " + noteScreen );

        // The notebook does not open while the evidence screen is active.
        if( this._evidenceScreen.IsOnEvidenceScreen )
            return;

        this.HideAll(false);
        this.CurrentScreenID = ScreenID.Notebook;

        this._notebook.gameObject.SetActive(true);

        // An empty or null screen name opens the notebook without scrolling.
        if( noteScreen != null && noteScreen.Length > 0 )
            this._notebook.ScrollToScreen( noteScreen );

        if( noteScreen == "ToDoList")
            TutorialController.Instance.TriggerTutorial("TaskNotepadOpened");
    }
        
    public void ShowMessage (string message) {
        Debug.Log("[GUIController] ShowMessage: " + message);

        this._messageScreenText.text = message;
        this._messageScreenText.transform.parent.gameObject.SetActive(true);
    }

    public void ChangeNotifWidth (bool expand) {
        RectTransform inGameNotifRect = _inGameNotifPanel.GetComponent<RectTransform>();
        float parentWidth = inGameNotifRect.parent.GetComponent<RectTransform>().rect.width;
        Vector2 wantedWidth = inGameNotifRect.sizeDelta;
        // A sizeDelta.x of 0 fills the parent; a negative value narrows it. With a parent width of
        // 1000 and a relative width of 0.8 this gives -(1000 - 800) = -200.
        wantedWidth.x = expand ? 0f : -(parentWidth - (parentWidth * _smallNotifWidthRelative));
        inGameNotifRect.DOSizeDelta(wantedWidth, 0.1f);
    }

    /**
     * Adds notification to the queue of notifications and starts their queue processing if it is not already started
     */
    public void ShowInGameNotification (string notifText) {
        this._inGamePendingNotifList.AddLast(new InGameNotification { Text = notifText });
        this.ProcessInGameNotifications();
    }

    /**
     * Adds notification to the queue of notifications and starts their queue processing if it is not already started.
     * You can also provide the action that should happen when player taps the notification.
     */
    public void ShowInGameNotification (string notifText, Action notificationTapAction) {
        this._inGamePendingNotifList.AddLast(new InGameNotification { Text = notifText, TapAction = notificationTapAction });
        this.ProcessInGameNotifications();
    }

    // Mode management
    //-------------------------------------
    public void OnUseEvidenceMode() {
        this._isOnUseEvidenceMode = true;
        this.ShowNotebook("EvidenceList");
    }

    public void OnChooseProfileMode() {
        this._isOnChooseProfileMode = true;
        this.ShowNotebook("ProfileList");
    }

    public bool IsInterrogationModeOn() {
        return this._isOnUseEvidenceMode || this._isOnChooseProfileMode;
    }

    //-------------------------------------
    // ToDo management

    /** When a Lua function is called to active a ToDo item */
    public void OnNewToDoItem( double id ) {
        // Lua passes numbers as double; the fraction is dropped.
        int intId = (int)id;

        // verify if the task is already active; if so, avoid re-printing its notification
        QuestState qState = QuestLog.GetQuestEntryState(GameController.Instance.CasePrefix + "todo", intId );
        if( "active" == qState.ToString().ToLower() ) {
            Debug.LogWarning("[GUIController] Duplicated activation of To Do item: " + intId);
            return;
        }

        QuestLog.SetQuestEntryState( GameController.Instance.CasePrefix + "todo", intId, "active" );

        string text = QuestLog.GetQuestEntry( GameController.Instance.CasePrefix + "todo", intId );
        ShowInGameNotification(text, delegate () {
            Instance.ShowNotebook("ToDoList");
        });

        TutorialController.Instance.TriggerTutorial("FirstTaskActivated");
    }

    /** When a Lua function is called to sets a ToDo item as done */
    public void OnToDoItemDone(double id) {
        int intId = (int)id;

        // verify if the task is already complete; if so, avoid re-printing its notification
        QuestState qState = QuestLog.GetQuestEntryState(GameController.Instance.CasePrefix + "todo", intId );
        if( "success" == qState.ToString().ToLower() ) {
            Debug.LogWarning("[GUIController] Duplicated completion of To Do item: " + intId);
            return;
        }

        // Task analytics events are assumed to be consecutive enum values, so item 1 maps to
        // TaskCompleted1 and item 3 to TaskCompleted1 + 2.
        AnalyticsController.Instance.CustomEvent( AnalyticsEvent.TaskCompleted1 + intId - 1, new Dictionary<string, object>() );

        QuestLog.SetQuestEntryState( GameController.Instance.CasePrefix + "todo", intId, "success" );

        string text = QuestLog.GetQuestEntry( GameController.Instance.CasePrefix + "todo", intId );
        // The leading underscore makes the notification show the completed check mark.
        ShowInGameNotification("_"+ text, delegate () {
            Instance.ShowNotebook("ToDoList");
        });

        TutorialController.Instance.TriggerTutorial("TaskCompleted");
    }

    public void OnSideQuestComplete(double id) {
        int intId = (int)id;

        // verify if the task is already complete; if so, avoid re-printing its notification
        QuestState qState = QuestLog.GetQuestEntryState(GameController.Instance.CasePrefix + "todo_opt", intId);
        if( "success" == qState.ToString().ToLower() ) {
            Debug.LogError("[GUIController] Duplicated completion of side quest: " + intId);
            return;
        }

        QuestLog.SetQuestEntryState( GameController.Instance.CasePrefix + "todo_opt", intId, "success" );

        string text = QuestLog.GetQuestEntry( GameController.Instance.CasePrefix + "todo_opt", intId );
        // The stored text keeps everything after the first underscore; if there is none, IndexOf
        // gives -1 and the whole text is kept.
        text = text.Substring(text.IndexOf('_')+1);
        ShowInGameNotification("_" + text, Instance.ShowProfile);
    }

    /***
    * To signal through analytics when the player finished the intro scene
    */
    public void OnIntroSectionComplete(double id) {
        // Intro parts map the same way, item 1 to IntroPart1.
        AnalyticsController.Instance.CustomEvent( AnalyticsEvent.IntroPart1 + (int)id - 1, new Dictionary<string, object>() );
    }

    public void OnNotesButtonPressed() {
        // Outside an interrogation mode, a matching UseEvidence or ChooseProfile response is
        // picked instead of opening the notebook plainly.
        if( !this._isOnUseEvidenceMode && !this._isOnChooseProfileMode && this.CheckForAndExecuteNotebookRelatedResponse() )
            return;

        this.ShowNotebook();
    }

    // Used when the Notebook is being opened to change evidence/profiles, but by pressing the button at the top right corner instead of by pressing a response button
    private bool CheckForAndExecuteNotebookRelatedResponse() {
        // Only runs its link search while the current screen is the dialogue scene; on any other
        // screen it returns false.
        if (this.CurrentScreenID != ScreenID.DialogueScene)
            return false;

        // get conv
        Conversation curConv = GameController.Instance.CurConversation;

        // check for the link that is valid and goes to the current conv
        List<Link> links = GameController.Instance.CurDialogueEntry.outgoingLinks;
        for( int i = 0; i < links.Count; ++i ) {
            // verify if it is the correct conv
            Link curLink = links[i];
            // Only links within the current conversation are considered; links into other
            // conversations are skipped.
            if( curLink.destinationConversationID != curConv.id )
                continue;

            // get destination node
            DialogueEntry destNode = curConv.GetDialogueEntry(curLink.destinationDialogueID);
            if( destNode == null )
                continue;

            // verify for the UseEvidence/ChooseProfile scripts
            if( destNode.userScript.Contains("UseEvidence(") || destNode.userScript.Contains("ChooseProfile(") ) {
                Debug.Log( "[GUIController] Automatically selecting USE EVIDENCE / CHOOSE PROFILE response." );
                SceneController.Instance.AutoSelectRegularDialogueResponse( destNode.ResponseButtonText );
                return true;
            }
        }

        return false;
    }


    /** Called when the user selects an evidence/profile while in evidence/choose mode */
    private void OnNotebookUseItem(int id, bool isAProfile ) {
        Debug.Log("[GUIController] OnNotebookUseItem: " + id);

        // An item is accepted only when its kind matches the active mode; any other pick shows a
        // message and leaves the mode on.
        if( this._isOnUseEvidenceMode && !isAProfile ) {
            // The same Lua variable carries both evidence and profile ids.
            DialogueLua.SetVariable("chooseEvidence", id);
            // The dialogue sequencer waits for this message to continue the interrogation.
            DialogueManager.Instance.SendMessage("OnSequencerMessage", "GotEvidence");

            this._isOnUseEvidenceMode = false;
            this._isOnChooseProfileMode = false;

            this.ShowDialogueScene();
            SceneController.Instance.ResetPrevDialogueText();

            AnalyticsController.Instance.CustomEvent(AnalyticsEvent.EvidenceSelected, 
                                                     new Dictionary<string, object> {{"evidenceId", id}});
        }
        else if( this._isOnChooseProfileMode && isAProfile ) {
            DialogueLua.SetVariable("chooseEvidence", id);
            DialogueManager.Instance.SendMessage("OnSequencerMessage", "GotProfile", SendMessageOptions.DontRequireReceiver);

            this._isOnUseEvidenceMode = false;
            this._isOnChooseProfileMode = false;

            this.ShowDialogueScene();
            SceneController.Instance.ResetPrevDialogueText();

            AnalyticsController.Instance.CustomEvent(AnalyticsEvent.ProfileSelected, 
                                                     new Dictionary<string, object> {{"profileId", id}});
        } else {
            this.ShowMessage( ScriptLocalization.YouCantUseItemMsg );
        }
    }
        
    //-------------------------------------
    // Player name management

    /** Extracts the string filled by the player */
    public string ExtractFilledPlayerName() {
        InputField inF = _playerNameScreen.GetComponentInChildren<InputField>();
        string playerName = inF.text;
        // The field is cleared after reading, so a second call returns an empty string.
        inF.text = string.Empty;
        return playerName;
    }

    /** To enable the next button if the input field has a text */
    public void OnPlayerNameInputFieldChanged( string playerName ) {
        // The next button is enabled only for a non-empty name.
        this._nextButtonOnNameScreen.interactable = playerName.Length > 0;
    }

    //-------------------------------------
    // In-Game GUI Notifications methods

    /**
    * When a notification is triggered, this method will check if no other notification is being shown,
    * in this case, it will do nothing. After the notification is closed, this method is invoked again 
    * in case other notifications are pending.
    */
    public void ProcessInGameNotifications()
    {
        // still busy with the current notification
        if (this._isWaitingInGameNotifClose) {
            // inform the user of new notification even thought the Notification texts are already in the game
            if (!this._inGameNotifText.gameObject.activeInHierarchy) {
                this._inGameNotifPanel.gameObject.SetActive(true);
            }
            return;
        }

        // end of queue of notifications
        if( this._inGamePendingNotifList.Count == 0 ) {
            return;
        }

        this._inGameNotifPanel.gameObject.SetActive(true);

        string localizedPendingNotif = this._inGamePendingNotifList.First.Value.Text;
        
        this.NotificationTapAction = this._inGamePendingNotifList.First.Value.TapAction;
        this._inGamePendingNotifList.RemoveFirst();

        // verify if it has a check mark
        if( localizedPendingNotif.Length > 1 && localizedPendingNotif[0] == '_' ) {
            localizedPendingNotif = localizedPendingNotif.Substring(1);
            _inGameNotifCheckedMark.SetActive(true);
        }
        else
            _inGameNotifCheckedMark.SetActive(false);

        // shows the notification text, registers the next time when it should be closed
        // and starts the task to close the notification automatically if the player does
        // not interact with the notification
        this._inGameNotifText.text = localizedPendingNotif;
        this._isWaitingInGameNotifClose = true;
        StartCoroutine( CallbackAfterDelay( this._inGameNotifDuration, () => { OnInGameNotificationCloseTime(); } ));

        // The slide-in takes ten 0.05 second steps, about half a second, so it only runs when the
        // notification stays up for at least 2 seconds.
        if( _inGameNotifDuration >= 2f )
            StartCoroutine( InGameNotificationShowAnim() );
    }

    private IEnumerator CallbackAfterDelay( float delay, Action callback ) {
        yield return new WaitForSeconds( delay );
        callback();
    }

    /** Triggered when the notification should be closed */
    public void OnInGameNotificationCloseTime()
    {
        // The flag is cleared before the visibility check, so a panel hidden early still lets the
        // next call to ProcessInGameNotifications advance the queue.
        this._isWaitingInGameNotifClose = false;

        // When the panel is already hidden nothing re-runs the queue here; the next GoToScreen or
        // new notification does.
        if (!this._inGameNotifPanel.gameObject.activeInHierarchy)
            return;

        // hides the notification and asks if there is another one
        this._inGameNotifPanel.gameObject.SetActive(false);
        Invoke("ProcessInGameNotifications", 0.5f); // gives a little breath so the player might notice
    }

    public void OnNotificationTapped()
    {
        // Taps are ignored while the step counter's initial booster animation runs.
        if( this.NotificationTapAction != null && !SCounterPanel.initialBoosterAnimRunning)
            this.NotificationTapAction();
    }

    private IEnumerator InGameNotificationShowAnim() {
        var rectTrans = this._inGameNotifPanel.GetComponent<RectTransform>();

        Vector2 pos = rectTrans.position;
        // The panel starts one panel height above its resting place and slides down in ten equal
        // steps to where it began.
        rectTrans.position = new Vector2( pos.x, pos.y + rectTrans.sizeDelta.y );

        float stepOnY = rectTrans.sizeDelta.y / 10.0f;

        pos = rectTrans.position;
        for( int i = 0; i < 10; ++i ) {
            // Each step moves the panel down by one tenth of its height from the raised start.
            rectTrans.position = new Vector2(pos.x, pos.y - (i*stepOnY));
            
            yield return new WaitForSeconds(0.05f);

            // User tapped notification during animation
            if( !this._inGameNotifPanel.gameObject.activeInHierarchy )
                break;
        }

        // Snaps to the final resting place, also when the loop broke early because the panel was
        // hidden.
        rectTrans.position = new Vector2( pos.x, pos.y - rectTrans.sizeDelta.y );

        // Play Sound
        if( this._inGameNotifPanel.gameObject.activeInHierarchy ) {
            if( this._inGameNotifCheckedMark.gameObject.activeInHierarchy )
                GameController.Instance.GetComponent<AudioSource>().PlayOneShot( this._doneToDoItemNotifSound );
            else
                GameController.Instance.GetComponent<AudioSource>().PlayOneShot( this._newToDoItemNotifSound );
        }
    }

    //-------------------------------------
    // Screen Blockers

    /** Deactivates all the interactions on the screen */
    public void ActivePleaseWaitScreenBlocker() {
        this._pleaseWaitScreenBlocker.gameObject.SetActive(true);
    }

    public void DeactivePleaseWaitScreenBlocker() {
        this._pleaseWaitScreenBlocker.gameObject.SetActive(false);
    }

    //-------------------------------------
    // Buttons management

    public void SetNotesAndProfileButtonsEnabled(bool isEnabled) {
        this._notesButton.gameObject.SetActive(isEnabled);
        this._profileButton.gameObject.SetActive(isEnabled);
    }

    //-------------------------------------
    // Other

    /** Everytime a new case is loaded, the reference to the case screen are lost so we need to load them again */
    public void OnCaseLoaded() {
        this._notebook.LoadContent();

        this._isOnChooseProfileMode = false;
        this._isOnUseEvidenceMode = false;

        // A new case drops queued notifications and clears the busy flag so the next one shows at
        // once.
        this._isWaitingInGameNotifClose = false;
        this._inGamePendingNotifList.Clear();
    }

    public void OnTopBackPressed() {
        Debug.Log("[GUIController] OnTopBackPressed");

        this.GoToScreen(this.PrevScreenID);
    }


    /** When the user press the close button in the notepad */
    public void OnCloseNotebookButtonPressed() {
        Debug.Log("[GUIController] OnCloseNotebookButtonPressed");

        // For Interrogation mode, it is necessary to force choose an item when closing the notebook, for simplicity
        if (this._isOnChooseProfileMode) {
            // -10 is sent as the chosen id so the dialogue can carry on when the player closes the
            // notebook without picking.
            DialogueLua.SetVariable("chooseEvidence", -10);
            DialogueManager.Instance.SendMessage("OnSequencerMessage", "GotProfile", SendMessageOptions.DontRequireReceiver);

            this._isOnUseEvidenceMode = false;
            this._isOnChooseProfileMode = false;

            this.ShowDialogueScene();
            SceneController.Instance.ResetPrevDialogueText();
        }
        else if (this._isOnUseEvidenceMode) {
            DialogueLua.SetVariable("chooseEvidence", -10);
            DialogueManager.Instance.SendMessage("OnSequencerMessage", "GotEvidence");

            this._isOnUseEvidenceMode = false;
            this._isOnChooseProfileMode = false;

            this.ShowDialogueScene();
            SceneController.Instance.ResetPrevDialogueText();
        }
        else {
            this._isOnChooseProfileMode = false;
            this._isOnUseEvidenceMode = false;

            // Outside interrogation the notebook returns to the screen it was opened from.
            this.GoToScreen(this.PrevScreenID);
        }
    }


    public void OnSecrectButtonForCaseReportPressed() {
        // The counter starts at -5 and each press adds one; the fifth press reaches 0 and opens
        // the case report.
        if( ( this._secretButtonForCaseReportStatus = this._secretButtonForCaseReportStatus + 1) >= 0 ) {
            this._caseReportScreen.SetActive(true);
        }
    }

    private void VerifyWaitingText() {
        // If responses are already on screen the interrogation mode is dropped; otherwise the
        // waiting overlay stays until an item is chosen.
        if( this._isOnUseEvidenceMode || this._isOnChooseProfileMode ) {
            // verify if there is any response available
            if( SceneController.Instance.CheckForResponseButtonsOnRegularDialogue() ) {
                this._isOnUseEvidenceMode = this._isOnChooseProfileMode = false;
            }
            else {
                this._waitingForChoosing.SetActive(true);
            }
        }

        Debug.Log("[GUI Controller] Done verifying text");
    }

    #endregion
    #region Initialization


    void Awake () {
        // verify Singleton
        if( _s_instance != null && _s_instance != this ) {
            Destroy(gameObject);
            throw new System.Exception("[GUIController] More than one instance being created!!");
        }

        _s_instance = this;
        // Kept across scene loads, which is why case content is reloaded in OnCaseLoaded.
        DontDestroyOnLoad(gameObject);
    }
	

    void Start() {
        this._notebook.OnUseClicked += this.OnNotebookUseItem;

        this._stepCounterPanel.gameObject.SetActive(false);
        this.HideAll();

        this._inGameNotifPanel.gameObject.SetActive(false);

        //Lua registration
        Lua.RegisterFunction("SetToDoItemAsActive", this, typeof(GUIController).GetMethod("OnNewToDoItem"));
        Lua.RegisterFunction("SetToDoItemAsDone", this, typeof(GUIController).GetMethod("OnToDoItemDone"));
        Lua.RegisterFunction("SetSideQuestAsDone", this, typeof(GUIController).GetMethod("OnSideQuestComplete"));
        Lua.RegisterFunction("UseEvidence", this, typeof(GUIController).GetMethod("OnUseEvidenceMode"));
        Lua.RegisterFunction("ChooseProfile", this, typeof(GUIController).GetMethod("OnChooseProfileMode"));
        Lua.RegisterFunction("IntroSequenceComplete", this, typeof(GUIController).GetMethod("OnIntroSectionComplete"));

        this.LoadConfiguration();

        // A Both setting is resolved once to 3D where AR is supported and to 2D otherwise.
        if (this.SceneMode == SceneModeEnum.Both)
            this.SceneMode = GameController.Instance.IsARSupported ? SceneModeEnum.Only3D : SceneModeEnum.Only2D;
    }

    void LoadConfiguration() {
        TextAsset asset = Resources.Load<TextAsset>("Configuration");
        StringReader reader = new StringReader(asset.text);

        XmlDocument doc = new XmlDocument();
        // No external entities are resolved while reading the bundled configuration.
        doc.XmlResolver = null;
        doc.Load(reader);

        //Getting scene sequence from config.xml
        XmlNodeList configProperties = doc.GetElementsByTagName("sceneArMode");
        // The first sceneArMode element's integer is cast directly to the scene mode enum; a
        // missing element or non-number throws here.
        this.SceneMode = (SceneModeEnum) int.Parse( configProperties[0].InnerText );

        reader.Dispose();
    }

    #endregion
}
