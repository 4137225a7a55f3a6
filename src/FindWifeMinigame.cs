/*
 * Runs a minigame in which the player pans and zooms a background map until a randomly placed wife
 * image lies within a radius of the map's starting centre. OnEnable resets the map, shows
 * instructions or a hint based on a stored value, places the image and logs the start. Start hooks
 * OnInputEnd into the map, so each finished gesture tests the distance. HandleSuccess grants free
 * rides and switches the button to OK; after that, OnCancelPressed closes the game and asks
 * MapController to finish the path. Before a win, the button opens a yes/no dialog whose answer
 * reaches OnDialogReturn.
 */
using PixelCrushers.DialogueSystem;
using System;
using UnityEngine;
using UnityEngine.UI;


public class FindWifeMinigame : MonoBehaviour
{
    [SerializeField]
    private ImagePinchAndDrag _backgroundMap;
    [SerializeField]
    private Image _wifeImage;
    [SerializeField]
    private Text _buttonText;
    [SerializeField]
    private GlowingAnim _instructionsText;
    [SerializeField]
    private GlowingAnim _instructionsText_2;
    [SerializeField]
    private Text _congratsText;
    [SerializeField]
    private Image _hint;

    /// <summary>
    /// OnInputEnd compares this against a squared distance, so 148 becomes a threshold of 21904.
    /// </summary>
    [SerializeField]
    private int _lightSpotRadius = 148;
    /// <summary>
    /// These are anchored positions to choose from, and an empty array leaves the image where it
    /// already is.
    /// </summary>
    [SerializeField]
    private Vector2[] _wifePosCandidates = new Vector2[0];
    
    [SerializeField]
    private float _instructionsDuration = 5;

	[SerializeField]
    private StepCounterPanel _stepCounterPanel;

    public const string MINIGAME_PLAYED_NAME = "WifeMinigamePlayed";

    private Vector2 _centralPos;

    /// <summary>
    /// A win or a confirmed cancel sets this, and it decides whether the button closes the game or
    /// asks first.
    /// </summary>
    private bool _isFinished;

    /// <summary>
    /// OnEnable sets this start time in ticks, and both the success and cancel events compute their
    /// duration from it.
    /// </summary>
    public static long Analytics_PlayStartDateTimeTicks { get; private set; }
    

    #region Event Handlers

    public void OnCancelPressed()
    {
        if (_isFinished)
        {
            gameObject.SetActive(false);
            MapController.Instance.FinishPathAfterMinigameVictory();
        }
        else
        {
             NativeDialog.Content dialog = new NativeDialog.Content();
             dialog.title = I2.Loc.ScriptLocalization.MinigameCancelTitle;
             dialog.message = I2.Loc.ScriptLocalization.MinigameCancelText;
             dialog.buttonTitle = I2.Loc.ScriptLocalization.YesWord;
             dialog.cancelButtonTitle = I2.Loc.ScriptLocalization.NoWord;
             NativeDialog.Instance.Show(dialog, gameObject.name);
        }
    }

    public void OnDialogReturn(string buttonTitle)
    {
        // Any title other than the localized No confirms the cancel.
        if (buttonTitle == I2.Loc.ScriptLocalization.NoWord)
        {
            return;
        }
        _isFinished = true;
        _hint.gameObject.SetActive(false);
        gameObject.SetActive(false);
        AnalyticsController.Instance.CustomEvent(AnalyticsEvent.MINIGAME_CANCELLED,
                                                 new System.Collections.Generic.Dictionary<string, object>() { 
                                                     { "duration",  (System.DateTime.Now - new DateTime(Analytics_PlayStartDateTimeTicks)).TotalSeconds },
        });
    }

    void OnEnable()
    {
        Debug.Log("[FindWifeMinigame] OnEnable");
        _congratsText.gameObject.SetActive(false);
        // A negative stored value shows the instructions, and because the end of OnEnable stores
        // 1, later runs show the hint instead.
        if (EpicPrefs.GetInt(MINIGAME_PLAYED_NAME, true) < 0)
        {
            _instructionsText.enabled = false;
            _instructionsText.gameObject.SetActive(true);
            if (_isFinished)
            {
                _instructionsText.SetAlpha(1,false);
            }
        
            _instructionsText.gameObject.SetActive(true);
        }
        else
        {
            _hint.gameObject.SetActive(true);
        }
        // This is cleared only after the instructions branch has read the value left by the
        // previous run.
        _isFinished = false;

        // FadeOutInstructions only re-enables the GlowingAnim component that is disabled above.
        Invoke("FadeOutInstructions", _instructionsDuration);

        _backgroundMap.enabled = true;
        _backgroundMap.Reset();
        _buttonText.text = I2.Loc.ScriptLocalization.CancelWord;
        if (_wifePosCandidates.Length > 0)
        {
            // randomize spot position
            int posIndex; 
            Vector2 pos;
            // The integer Range excludes its upper bound, so the index always falls inside the
            // array.
            posIndex = UnityEngine.Random.Range(0, _wifePosCandidates.Length);
            pos = _wifePosCandidates[posIndex];
            _wifeImage.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        GetComponent<AudioSource>().Play();

		
        // Analytics
        Analytics_PlayStartDateTimeTicks = System.DateTime.Now.Ticks;
        int counter = DialogueLua.GetVariable("minigamePlayCounter").AsInt + 1;
        DialogueLua.SetVariable("minigamePlayCounter", counter);
        AnalyticsController.Instance.CustomEvent(AnalyticsEvent.MINIGAME_STARTED,
                                                 new System.Collections.Generic.Dictionary<string, object>() { 
                                                     { "playCounter", counter },
        });
        // Analytics
        EpicPrefs.SetInt(MINIGAME_PLAYED_NAME, 1, true);
    }

    void Start()
    {
        // The world point the image must be brought near is captured once at Start, before any
        // drag moves the map.
        _centralPos = _backgroundMap.transform.position;
        _backgroundMap.OnInputEnd = OnInputEnd;
    }
    
    private void FadeOutInstructions () {
        _instructionsText.enabled = true;
        
    }
    private void OnInputEnd()
    {
        float distSq = ((Vector2)_wifeImage.transform.position - _centralPos).sqrMagnitude;
        if (distSq < (_lightSpotRadius * _lightSpotRadius))
        {
            HandleSuccess();
        }
    }

    public void FakeWin()
    {
        HandleSuccess();
    }

    private void HandleSuccess()
    {
        Debug.Log("[FindWifeMinigame] Wife Found!");
		// Tablets get two free rides and other devices get one.
		_stepCounterPanel.GiveFreeRidesToPlayer(IosUiSupport.Instance.IsDeviceTablet ? 2 : 1);  

        // With _isFinished set, the button now closes the game instead of asking for confirmation.
        _buttonText.text = I2.Loc.ScriptLocalization.OkWord;
        _backgroundMap.enabled = false;
        _isFinished = true;
        _instructionsText.gameObject.SetActive(false);
        _instructionsText_2.gameObject.SetActive(false);
        _congratsText.gameObject.SetActive(true);
        _hint.gameObject.SetActive(false);

        GetComponent<AudioSource>().Stop();
        _wifeImage.GetComponent<AudioSource>().Play();

        AnalyticsController.Instance.IncrementMinigameTravels();

        AnalyticsController.Instance.CustomEvent(AnalyticsEvent.MINIGAME_PLAYED,
                                                 new System.Collections.Generic.Dictionary<string, object>() { 
                                                     { "minigames_finished", AnalyticsController.Instance.Analytics_TravelsByMinigame },
                                                     { "duration",  (System.DateTime.Now - new DateTime(Analytics_PlayStartDateTimeTicks)).TotalSeconds },
        });
    }
    #endregion
}
