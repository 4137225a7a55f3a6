/*
 * Drives the map's step-counter panel: it shows a radial gauge of the steps or minutes still
 * needed, an optional countdown gauge for a time limit, and a booster button that can spend ride
 * or timed boosters to skip the counter. Map code configures the panel through
 * SetCounterInitialValue, SetMessageAndButton and ShowPanel, then pushes progress with
 * SetCounterValue and UpdateRemainingTime. Booster state lives in one static struct that is stored
 * as JSON in EpicPrefs; it is reloaded in Awake and on every OnEnable and saved after each change.
 * Static purchase callbacks reach the live panel through _s_instance, and a timed booster is
 * ticked down by a self-rescheduling Invoke every ten seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class StepCounterPanel : MonoBehaviour
{
	public delegate void MainButtonDelegate ();
	/// <summary>
	/// Holds only the delegate from the latest SetMessageAndButton call; that call replaces it
	/// rather than adding to it, and OnStartStopButtonPressed invokes it.
	/// </summary>
	private event MainButtonDelegate _onMainButtonPressed;

	public delegate void OnBoosterRideUsageStop ();
	/// <summary>
	/// Raised when a booster animation started with encounterStep below zero finishes and the
	/// counter has run down to zero.
	/// </summary>
	public OnBoosterRideUsageStop onBoosterRideUsageDone;
	/// <summary>
	/// Raised when a booster animation stops early at the requested encounter step.
	/// </summary>
	public OnBoosterRideUsageStop onBoosterRideUsageEncounter;

	[SerializeField] private GameObject _panel;
	[SerializeField] private GameObject _fourBtnPanel;
	[SerializeField] private Button _waitXMinutesButton;
	[SerializeField] private Text _waitXMinutesButtonText;
	[SerializeField] private Text _walkXStepsButtonText;
	[SerializeField] private GameObject _actionPanel;
	[SerializeField] private GameObject _radialPanel;
	[SerializeField] private Button _cancelButton;
	[SerializeField] private Button _enterButton;
	[SerializeField] private Button _goButton;
	[SerializeField] private Text _messageText;
	[SerializeField] private Text _subMessageText;
	[SerializeField] private Text _stepsMessageText;
	[SerializeField] private Text _textOnCounterTop;
	[SerializeField] private Text _textOnCounterBottom;
	[SerializeField] private Text _stepCounterText;
	[SerializeField] private Text _startStopButtonText;
	[SerializeField] private Button _startStopButton;
	[SerializeField] private Button _hiddenStepButton;
	[SerializeField] private Button _closeButton;
	[SerializeField] private UICircle _radialGauge;
	[SerializeField] private UICircle _timeGauge;
	[SerializeField] private Color _moreThan50TimeColor;
	[SerializeField] private Color _lessThan50TimeColor;
	[SerializeField] private Color _lessThan25TimeColor;
	[SerializeField] private GameObject _boosterShop;
	[SerializeField] private GameObject _freeRidesScreen;
	[SerializeField] private Button _buyBoosterButton;
	[SerializeField] private UICircle _useBoosterButtonGauge;
	[SerializeField] private Image _useBoosterActiveAmber;
	[SerializeField] private Text _boosterAmountText;
	/// <summary>
	/// Fetched from _boosterAmountText in Start, so booster labels can only be written after Start
	/// has run.
	/// </summary>
	private OffsetCharacter _boosterAmountOffsetText;
	[SerializeField] private Color _amberColor;

	[SerializeField] private GameObject _findWifeMinigame;

	/// <summary>
	/// Work queued by UseRideBooster and run by ExecuteDelayedCall, which is reached through Invoke
	/// by name.
	/// </summary>
	private System.Action _customDelayedCall;

	/// <summary>
	/// When this is zero or less, SetCounterValue pins the stored value and the radial gauge to
	/// zero.
	/// </summary>
	private int _stepCounterInitialValue = 1;

	public int CurPanelCode {
		get {
			return _curPanelCode;
		}
		set {
			// Setting the same code again does nothing, so the counter text is only rebuilt on a
			// real change.
			if (value == _curPanelCode) {
				return;
			}
			
			Debug.Log ("[StepCounterPanel] CurPanelCode was updated to " + value);
			_curPanelCode = value;
		
			// update counter text top
			if (value == MapController.BY_WALK || value == MapController.BY_TIMEOUT) {
				// Forced, because the value has not changed but its display switches between a
				// step count and a minute count.
				SetCounterValue (_stepCounterValue, true);
				if (value == MapController.BY_WALK) {
					_textOnCounterTop.text = I2.Loc.ScriptLocalization.StepsWord;
				} else {
					_textOnCounterTop.text = I2.Loc.ScriptLocalization.MinutesWord;
				}
			}
		}
	}
	/// <summary>
	/// Starts at -1, so the first valid code is always treated as a change.
	/// </summary>
	private int _curPanelCode = -1;

	public bool CanBeClosed {
		get {
			return _canBeClosed;
		}
	}
	private bool _canBeClosed = true;

	public bool IsBlocked {
		get {
			// The panel counts as blocked exactly while _panel is hidden, which is what BlockMap
			// does.
			return !_panel.activeInHierarchy;
		}
	}

	public bool HasAnyBooster {
		get {
			// Default booster data keeps both totals at -1, and OnBoosterExpired puts them back to
			// -1, so any positive total means a booster is owned.
			return _s_boosterInfo.boosterTotalRides > 0 || _s_boosterInfo.boosterTotalSecs > 0;
		}
	}

	public bool initialBoosterAnimRunning {
		get;
		private set;
	}

	private int _stepCounterValue;
	/// <summary>
	/// These two start at -1; zero or below means no time limit is running.
	/// </summary>
	private float _timeLimit = -1f;
	private float _remainingTime = -1f;
	/// <summary>
	/// DateTime(0) is the marker for a timer that has not started yet; SetTimerAsStarted and
	/// UpdateRemainingTime both test for it.
	/// </summary>
	private System.DateTime _pathStartDTime = new System.DateTime (0);

	private bool _blinkStepsMessage;

	private Button[] _boosterPurchaseButtons;
	private Vector3 _boosterButtonOriginalScale;
	private Vector3 _boosterButtonOriginalPosition;


	/// <summary>
	/// Saved and loaded with JsonUtility, so only its public fields persist. A ride pack keeps the
	/// ride counts positive and the seconds at -1, and a timed pack does the reverse.
	/// boosterAvailableRides stays at -1 for a timed pack.
	/// </summary>
	[System.Serializable]
	private struct BoosterInfo
	{
		public int boosterAvailableRides;
		public int boosterTotalRides; // either rides or hours are defined
		public int boosterTotalSecs;
		public int boosterRemainingSecs;
		public long boosterLastProcessingTick; // -1 if booster is not running

		/// <summary>
		/// The flag is not read; this constructor exists to set the -1 markers, whereas new
		/// BoosterInfo() leaves every field at zero.
		/// </summary>
		public BoosterInfo (bool loadDefault)
		{
			boosterAvailableRides = 0;
			boosterTotalRides = -1;
			boosterTotalSecs = -1;
			boosterRemainingSecs = -1;
			boosterLastProcessingTick = -1;
		}
	}
	/// <summary>
	/// Static, so the static purchase callbacks can change it without an instance; every change is
	/// followed by SaveBoosterStatus.
	/// </summary>
	private static BoosterInfo _s_boosterInfo;
	public const string BOOSTER_SAVE_DATA_NAME = "SStreetsBooster2";

	/// <summary>
	/// Set in Awake to the most recently awoken panel; the static callbacks use it to refresh the
	/// booster button.
	/// </summary>
	private static StepCounterPanel _s_instance = null;


	public void BlockMap ()
	{
		_panel.SetActive (false);
		_cancelButton.gameObject.SetActive (false);
	}

	public void UnblockMap ()
	{
		_panel.SetActive (true);
		_cancelButton.gameObject.SetActive (true);
	}

	public void SetCounterInitialValue (int value, float timeLimit = -1f)
	{
		_stepCounterInitialValue = value;
		// Set to -1 first so the equality early return in SetCounterValue cannot skip the refresh
		// when the new value equals the old one.
		_stepCounterValue = -1;
		SetCounterValue (value);
		_walkXStepsButtonText.text = string.Format (I2.Loc.ScriptLocalization.WalkButtonMsg, value.ToString ());
		// Converts steps into whole minutes, rounding up. For example, 300 steps at 2 steps per
		// second gives 300 / 120 = 2.5, which is shown as 3.
		_waitXMinutesButtonText.text = string.Format (I2.Loc.ScriptLocalization.WaitButtonMsg, Mathf.CeilToInt (value / (GameController.Instance.stepsPerSecond * 60f)).ToString ());

		_timeLimit = timeLimit;
		_remainingTime = timeLimit;
		_pathStartDTime = new System.DateTime (0);
		// Any pending countdown is reset here. Setting the DateTime(0) marker means the clock only
		// runs after SetTimerAsStarted.
		Analytics_RemainingTime = (int)timeLimit;

		// booster button
		_useBoosterButtonGauge.GetComponent<Button> ().interactable = true; // in case map is still not loaded
		// With a ride pack, the panel starts each path with the booster shown as not armed.
		if (_s_boosterInfo.boosterTotalRides > 0) {
			_useBoosterActiveAmber.gameObject.SetActive (false);
			_useBoosterButtonGauge.color = Color.white;
		}

		// The wait option can only be used when the path has no time limit; otherwise the button
		// is disabled and its text dimmed to half alpha.
		_waitXMinutesButton.interactable = (timeLimit <= 0);
		_waitXMinutesButtonText.color = new Color (_waitXMinutesButtonText.color.r, _waitXMinutesButtonText.color.g, _waitXMinutesButtonText.color.b, (timeLimit <= 0) ? 1.0f : 0.5f);
		if (timeLimit <= 0) {
			_timeGauge.gameObject.SetActive (false);
		} else {
			_subMessageText.text = string.Empty;
			_timeGauge.gameObject.SetActive (true);
			_timeGauge.fillPercent = 100;
			_timeGauge.color = _moreThan50TimeColor;
			_timeGauge.SetVerticesDirty ();
		}
	}

	/// <summary>
	/// Applies a time limit after the counter has already been set up; the wait button is always
	/// disabled here. A limit of zero or below clears the countdown and hides its gauge.
	/// </summary>
	public void SetLateTimeLimit (float timeLimit)
	{
		_waitXMinutesButton.interactable = false;
		_waitXMinutesButtonText.color = new Color (_waitXMinutesButtonText.color.r, _waitXMinutesButtonText.color.g, _waitXMinutesButtonText.color.b, 0.5f);

		if (timeLimit <= 0) {
			_remainingTime = timeLimit = -1;
			_pathStartDTime = new System.DateTime (0);
			_subMessageText.text = string.Empty;
			_timeGauge.gameObject.SetActive (false);
			return;
		}
		
		_timeLimit = timeLimit;
		_remainingTime = timeLimit;
		_pathStartDTime = new System.DateTime (0);
		Analytics_RemainingTime = (int)timeLimit;

		_subMessageText.text = string.Format (I2.Loc.ScriptLocalization.TimeLeftPanelMsg, ((int)(_remainingTime / 60f)).ToString ());
		_timeGauge.gameObject.SetActive (true);
		_timeGauge.fillPercent = 100;
		_timeGauge.color = _moreThan50TimeColor;
		_timeGauge.SetVerticesDirty ();
	}

	public void SetCounterValue (int value, bool forceSet = false)
	{
		// Repeating the same value is ignored unless forceSet is given.
		if (value == _stepCounterValue && !forceSet) {
			return;
		}
		if (value < 0) {
			value = 0;
		}
		// The gauge fills in proportion to what remains. For example, with an initial value of
		// 200, setting 50 shows 25 percent.
		_stepCounterValue = (_stepCounterInitialValue <= 0) ? 0 : value;
		// In timeout mode, or when time-based unlock is on, the text shows minutes rounded up
		// using the same formula as the wait button, rather than raw steps.
		_stepCounterText.text = (CurPanelCode == MapController.BY_TIMEOUT || MapController.Instance.IsTimedBasedUnlockOn) ? Mathf.CeilToInt (
			value / (GameController.Instance.stepsPerSecond * 60f)).ToString () : value.ToString ();
		_radialGauge.fillPercent = (_stepCounterInitialValue <= 0) ? 0 : (int)((_stepCounterValue * 100f) / _stepCounterInitialValue);
		_radialGauge.SetVerticesDirty ();
	}

	public void SetTimerAsStarted ()
	{
		// Records the start only once, and only when a time limit is still running.
		if (_pathStartDTime != new System.DateTime (0) || _remainingTime <= 0) {
			return;
		}
		_pathStartDTime = System.DateTime.Now;
	}

	public float UpdateRemainingTime ()
	{
		// Before the timer starts or after it runs out, the last stored value is returned
		// unchanged.
		if (_pathStartDTime == new System.DateTime (0) || _remainingTime <= 0) {
			return _remainingTime; //timer not set or timer expired, return
		}
		// Example: with a 600 s limit and 150 s elapsed, the result is 449.9 s, which is 74
		// percent. The minute label shows (int)(449.9 / 60) + 1 = 8. The result is clamped at
		// zero, so once it reaches zero later calls return early.
		_remainingTime = (float)(_timeLimit - (System.DateTime.Now - _pathStartDTime).TotalSeconds - 0.1f);
		if (_remainingTime < 0) {
			_remainingTime = 0;
		}
		int fPercent = (int)((_remainingTime * 100) / _timeLimit);
		// The label, gauge and colour are rebuilt only when the whole-number percentage changes.
		if (fPercent != _timeGauge.fillPercent) {
			int nMinLeft = (int)(_remainingTime / 60f) + 1;
			_subMessageText.text = string.Format (I2.Loc.ScriptLocalization.TimeLeftPanelMsg, nMinLeft);
			_timeGauge.fillPercent = fPercent;
			// At 50 percent or more the first colour is used, from 25 to 49 percent the second,
			// and below 25 percent the third.
			if (_timeGauge.fillPercent >= 50) {
				_timeGauge.color = _moreThan50TimeColor;
			} else if (_timeGauge.fillPercent >= 25) {
				_timeGauge.color = _lessThan50TimeColor;
			} else {
				_timeGauge.color = _lessThan25TimeColor;
			}
			_timeGauge.SetVerticesDirty ();
		}
		Analytics_RemainingTime = (int)_remainingTime;
		return _remainingTime;
	}

	/// <summary>
	/// Sets the message, the main button's text and its action, and whether the panel may be
	/// closed. It also starts or stops the blinking of the steps message, then calls
	/// VerifyAutoPressButtons, which may press the button at once.
	/// </summary>
	public void SetMessageAndButton (
		string message, string buttonText, MainButtonDelegate mainButtonDelegate, bool canBeClosed,
		string stepsMessageText = null, bool blink = false, string subMessage = null)
	{
		Debug.Log ("[StepCounterPanel] Set Button: " + buttonText + " Can Be Closed: " + canBeClosed + " Message: " + message);
		_messageText.text = message;
		_startStopButtonText.text = buttonText;
		_onMainButtonPressed = mainButtonDelegate;
		_canBeClosed = canBeClosed;

		_stepsMessageText.text = (stepsMessageText != null) ? stepsMessageText : string.Empty;
		// While a countdown is running, the sub-message is left alone because it shows the time
		// left.
		if (_remainingTime <= 0) {
			_subMessageText.text = (subMessage != null) ? subMessage : string.Empty;
		}
		if (blink && !_blinkStepsMessage) {
			_blinkStepsMessage = true;
			StartCoroutine (BlinkStepsMessage ());
		} else if (_blinkStepsMessage && !blink) {
			_stepsMessageText.gameObject.SetActive (true);
			// Stops every coroutine running on this behaviour and makes sure the steps message is
			// visible again.
			StopAllCoroutines ();
		}
		_blinkStepsMessage = blink;

		VerifyAutoPressButtons ();
	}

	public void CloseBoosterShop ()
	{
		_freeRidesScreen.SetActive (false);
		if (!_boosterShop.activeInHierarchy) {
			return;
		}
		_boosterShop.SetActive (false);
		GUIController.Instance.SetNotesAndProfileButtonsEnabled (!MapController.Instance.IsPlayerWalking);
		// After leaving the shop at an encounter, the player is prompted to tap the booster if
		// they own one.
		if (CurPanelCode == MapController.BY_ENCOUNTER && HasAnyBooster) {
			_stepsMessageText.text = I2.Loc.ScriptLocalization.tapBoosterToStartMsg;
		}
	}

	/// <summary>
	/// Returns false when nothing was started. Otherwise it schedules the counter drain animation
	/// 0.1 s later and returns true. encounterStep -1 drains the counter to zero; a value of zero
	/// or more stops once that many steps are covered. continueStartedUsage skips spending a ride.
	/// </summary>
	public bool UseRideBooster (int encounterStep, bool continueStartedUsage, bool quickUsageEnd = false)
	{
		// encounterStep -1 means we have to reset the step counter at the end of the usage
		if (!continueStartedUsage) {
			// Requires the booster to be armed, meaning the amber overlay is shown. Zero available
			// rides means a spent ride pack or no booster, while -1 marks a timed pack.
			if (_s_boosterInfo.boosterAvailableRides == 0 || !_useBoosterActiveAmber.gameObject.activeInHierarchy) {
				return false;
			}

			if (_s_boosterInfo.boosterAvailableRides > 0) {
				TutorialController.Instance.TriggerTutorial ("OnRideBoosterActivated");
			} else if (_s_boosterInfo.boosterAvailableRides < 0) {
				TutorialController.Instance.TriggerTutorial ("InfiniteBoosterActivated");
			}

			// For a timed pack this moves the count further below zero; only ride packs, which
			// stay at zero or above, refresh the button.
			_s_boosterInfo.boosterAvailableRides--;
			SaveBoosterStatus ();

			if (_s_boosterInfo.boosterAvailableRides >= 0) {
				UpdateBooster ();
			}
		} else if (quickUsageEnd) {	// booster was utillized during shop open to restart a usage
			if (_s_boosterInfo.boosterTotalRides > 0 && _s_boosterInfo.boosterAvailableRides == 0) {
				OnBoosterExpired ();	
			}
			return false;
		}

		// StartCoroutine and Invoke need an active GameObject, so the panel is activated before
		// the call is queued.
		gameObject.SetActive (true);	// because custom delayed call
		_customDelayedCall = delegate() {
			StartCoroutine (UseRideBoosterAnim (encounterStep));
		};
		Invoke ("ExecuteDelayedCall", 0.1f);

		return true;
	}

	private void ExecuteDelayedCall ()
	{
		if (_customDelayedCall != null) {
			_customDelayedCall ();
		}
	}

	/// <summary>
	/// Drains the counter 5 steps per tick while the other controls are locked. Example: with an
	/// initial value of 100 and encounterStep 30, the counter goes 95, 90 and so on down to 70,
	/// then snaps to 100 - 30 and stops. Without an encounter step it runs on down to 0.
	/// </summary>
	private IEnumerator UseRideBoosterAnim (int encounterStep)
	{
		initialBoosterAnimRunning = true;

		_useBoosterButtonGauge.GetComponent<Button> ().interactable = false;
		GUIController.Instance.SetNotesAndProfileButtonsEnabled (false);
		// Hides the main button, which OnUseBoosterButtonPressed reads as the animation still
		// running.
		_startStopButtonText.transform.parent.gameObject.SetActive (false);
		_cancelButton.interactable = false;
		_canBeClosed = false;

		_stepsMessageText.text = _radialGauge.gameObject.activeInHierarchy ? I2.Loc.ScriptLocalization.BoosterIsActiveMsg : I2.Loc.ScriptLocalization.youAreApproachingMsg;
		_blinkStepsMessage = true;

		AudioSource boosterSound = GetComponent<AudioSource> ();
		if (boosterSound != null) {
			boosterSound.Play ();
		}

		int startCounterValue = _stepCounterValue;
		while (_stepCounterValue > 0) {
			SetCounterValue (_stepCounterValue - 5);
			if (encounterStep >= 0 && _stepCounterInitialValue - _stepCounterValue >= encounterStep) {
				SetCounterValue (_stepCounterInitialValue - encounterStep);
				break;
			}
			yield return new WaitForSeconds (0.001f);
		}

		_blinkStepsMessage = false;
		_canBeClosed = true;
		_startStopButtonText.transform.parent.gameObject.SetActive (true);
		GUIController.Instance.SetNotesAndProfileButtonsEnabled (true);
		if (boosterSound != null) {
			boosterSound.Stop ();
		}
		
		// Only a full run disarms the booster and ends a spent ride pack; an encounter stop leaves
		// the state for the encounter handler.
		if (encounterStep < 0) { // -1 when the booster should end because the windows duration was finished
			_useBoosterButtonGauge.GetComponent<Button> ().interactable = true;
			_useBoosterActiveAmber.gameObject.SetActive (false);
			_useBoosterButtonGauge.color = Color.white;

			if (_s_boosterInfo.boosterTotalRides > 0 && _s_boosterInfo.boosterAvailableRides == 0) {
				OnBoosterExpired ();
			}

			_cancelButton.interactable = true;
			onBoosterRideUsageDone ();
		} else {
			onBoosterRideUsageEncounter ();
		}

		initialBoosterAnimRunning = false;
	}

	public void ResetBooster ()
	{
		// Deletes the saved entry, then writes fresh default markers back in its place.
		EpicPrefs.DeleteString (BOOSTER_SAVE_DATA_NAME, true);
		_s_boosterInfo = new BoosterInfo (true);
		SaveBoosterStatus ();
	}

	public void GiveFreeRidesToPlayer (int nOfRides)
	{
		// A negative total means no ride pack, so the free rides start a new one; otherwise they
		// are added to the existing pack. In both cases the seconds are set to -1 so the pack
		// counts as rides.
		if (_s_boosterInfo.boosterTotalRides < 0) {
			_s_boosterInfo.boosterTotalRides = nOfRides;
			_s_boosterInfo.boosterTotalSecs = -1;
			_s_boosterInfo.boosterAvailableRides = nOfRides;
		} else {
			_s_boosterInfo.boosterTotalRides += nOfRides;
			_s_boosterInfo.boosterTotalSecs = -1;
			_s_boosterInfo.boosterAvailableRides += nOfRides;
		}
		SaveBoosterStatus ();

		if (_s_instance == null) {
			return;
		}
		_s_instance.CloseBoosterShop ();
		// The gauge is hidden so that the next UpdateBoosterAux run rebuilds the booster button
		// from the new data.
		_s_instance._useBoosterButtonGauge.gameObject.SetActive (false);
		_s_instance.PeriodicBoosterUpdate ();
	}

	public void OnBoosterChosen (Button purchaseButton)
	{
		// The product id is the name up to the first underscore, and its setting is read from the
		// dialogue Lua variable "<id>Config"; a zero value is rejected.
		string[] parsedName = purchaseButton.name.Split (new char[]{ '_' }); // should comply with, for instance, boosterd_50rides or boosterh_1hr or boosterh24_24hr
		if (parsedName.Length < 1 || parsedName [0].Length < 1) {
			Debug.LogError ("[StepCounterPanel] Purchase button name doesn't comply with OnBoosterPurchased requirements!");
			return;
		}

		string productId = parsedName [0];
		int boosterConfig = PixelCrushers.DialogueSystem.DialogueLua.GetVariable (productId + "Config").AsInt;
		if (boosterConfig == 0) {
			Debug.LogError ("[StepCounterPanel] Booster product " + productId + "is not configured!");
			return;
		}
		// The choice is credited at once, as a successful purchase, with no separate confirmation
		// step here.
		OnBoosterPurchaseEnd (productId, true);

		Analytics_BoosterPurchaseStartTime = System.DateTime.Now;
		AnalyticsController.Instance.CustomEvent (AnalyticsEvent.BoosterBought, new Dictionary<string,object> {
			{ "boosterId", Analytics_BoosterId },
			{ "pathProgress", MapController.Analytics_PathProgress }
		});

	}

	/// <summary>
	/// A failed purchase changes nothing. A Config value of zero falls back to 30 rides. A negative
	/// value gives minutes: for example, -1440 becomes 86400 seconds, with the tick clock starting
	/// now.
	/// </summary>
	public static void OnBoosterPurchaseEnd (string productId, bool purchaseSuccess)
	{
		if (!purchaseSuccess) {
			return;
		}

		int boosterConfig = PixelCrushers.DialogueSystem.DialogueLua.GetVariable (productId + "Config").AsInt;
		if (boosterConfig == 0) {
			Debug.LogError ("[StepCounterPanel] Purchase button name doesn't comply with OnBoosterPurchased requirements!");
			boosterConfig = 30;
		}

		// positive value means number of rides; negative value means number of minutes
		if (boosterConfig > 0) {
			_s_boosterInfo.boosterTotalRides = boosterConfig;
			_s_boosterInfo.boosterTotalSecs = -1;
			_s_boosterInfo.boosterAvailableRides = _s_boosterInfo.boosterTotalRides;
		} else {
			_s_boosterInfo.boosterTotalSecs = -boosterConfig * 60;
			_s_boosterInfo.boosterTotalRides = -1;
			_s_boosterInfo.boosterAvailableRides = -1;
			_s_boosterInfo.boosterRemainingSecs = _s_boosterInfo.boosterTotalSecs;
			_s_boosterInfo.boosterLastProcessingTick = System.DateTime.Now.Ticks;
		}

		AnalyticsController.Instance.CustomEvent (AnalyticsEvent.BoosterBoughtSucc, new Dictionary<string,object> {
			{ "boosterId", Analytics_BoosterId },
			{ "pathProgress", MapController.Analytics_PathProgress },
			{ "purchaseDuration", (_s_instance == null || Analytics_BoosterPurchaseStartTime.Ticks == 0) ? -1 
				: (int)(System.DateTime.Now - Analytics_BoosterPurchaseStartTime).TotalSeconds }
		});
		
		SaveBoosterStatus ();

		if (_s_instance == null) {
			return;
		}
		_s_instance.CloseBoosterShop ();
		// UpdateBoosterAux only rebuilds the button while this gauge is inactive.
		_s_instance._useBoosterButtonGauge.gameObject.SetActive (false); 	// before PeriodicBoosterUpdate call
		_s_instance.PeriodicBoosterUpdate ();
	}

	public void OnUseBoosterButtonPressed ()
	{
		// Pedometer debug mode 4 expires the booster straight away.
		if (MapController.Instance.GetPedometerDebugMode () == 4) {
			OnBoosterExpired ();
			return;
		} else if (_useBoosterActiveAmber.gameObject.activeInHierarchy && !_startStopButtonText.transform.parent.gameObject.activeInHierarchy) {
			return; // already activated but not given
		}

		if (!HasAnyBooster) {
			return;
		}

		Analytics_NOfPathsStarted = 0;
		Analytics_LastPathStartedName = null;

		bool activation = false;
		// Each press toggles the armed state. Only arming, not disarming, sends analytics,
		// triggers the tutorial and tells the map.
		if (_useBoosterActiveAmber.gameObject.activeInHierarchy) {
			_useBoosterActiveAmber.gameObject.SetActive (false);
			_useBoosterButtonGauge.color = Color.white;
		} else {
			activation = true;
			_useBoosterActiveAmber.gameObject.SetActive (true);
			_useBoosterButtonGauge.color = _amberColor;
		}


		if (activation) {
			AnalyticsController.Instance.CustomEvent (AnalyticsEvent.BoosterWalkingActivated, new Dictionary<string,object> {
				{ "boosterId", Analytics_BoosterId },
				{ "pathProgress", MapController.Analytics_PathProgress },
				{ "remainingSecs", Analytics_RemainingTime }
			});
			
			TutorialController.Instance.TriggerTutorial ("WalkingBoosterActivated");

			// Reschedules the timed tick only for ride packs and does not save.
			UpdateBoosterAux (_s_boosterInfo.boosterTotalRides > 0, false);
			if (MapController.Instance.IsPlayerWalking) {
				MapController.Instance.OnRideBoosterActivated ();
			} else {
				GameController.Instance.Save ();
			}
		}
	}

	public void UpdateBooster ()
	{
		UpdateBoosterAux (false, false);
	}

	/// <summary>
	/// Writes the whole static struct, so any field change must be followed by this call to
	/// persist.
	/// </summary>
	public static void SaveBoosterStatus ()
	{
		string jsonStr = JsonUtility.ToJson (_s_boosterInfo);
		EpicPrefs.SetString (BOOSTER_SAVE_DATA_NAME, jsonStr, true);
	}

	public int GetActivePanel ()
	{
		// Reports BY_WALK whenever the action panel is shown, otherwise BY_TAP.
		return _actionPanel.gameObject.activeInHierarchy ? MapController.BY_WALK : MapController.BY_TAP;
	}

	/// <summary>
	/// A negative code re-derives the view from the current button text: when the text is the enter
	/// word it shows Enter or Go depending on whether the player is at the destination, and
	/// otherwise shows the four-button panel when the player is idle. BY_TAP shows the four
	/// buttons. Any other code opens the action panel in that mode.
	/// </summary>
	public void ShowPanel (int subPanelCode)
	{
		Debug.Log ("[StepCounterPanel] ShowPanel: " + subPanelCode);
		
		if (subPanelCode < 0) {
			if (_startStopButtonText.text == I2.Loc.ScriptLocalization.EnterWord) {
				_actionPanel.SetActive (false);
				_fourBtnPanel.SetActive (false);
				if (MapController.Instance.DestinationLocation == MapController.Instance.CurrentLocation) {
					_enterButton.gameObject.SetActive (true);
				} else {
					_goButton.gameObject.SetActive (true);
				}
				CurPanelCode = MapController.BY_ENCOUNTER_GO;
				_cancelButton.gameObject.SetActive (false);
				return;
			} else if (!MapController.Instance.IsPlayerWalking) {
				_actionPanel.SetActive (false);
				_fourBtnPanel.SetActive (true);
				CurPanelCode = MapController.BY_TAP;
			}
			VerifyAutoPressButtons ();
			return;
		}

		if (subPanelCode == MapController.BY_TAP) {
			CurPanelCode = MapController.BY_TAP;
			_fourBtnPanel.SetActive (true);
			_actionPanel.SetActive (false);
			gameObject.SetActive (true); // to ensure

			return;
		}


		CurPanelCode = subPanelCode;

		_textOnCounterBottom.text = I2.Loc.ScriptLocalization.LeftWord;

		_actionPanel.SetActive (true);
		_fourBtnPanel.SetActive (false);

		if (subPanelCode == MapController.BY_ENCOUNTER) {
			if (_s_instance.HasAnyBooster) {
				// At an encounter the radial counter is replaced by an enlarged booster button;
				// the enlargement is 1.8 on phones and 1.0 on tablets. Without a booster, the
				// minigame opens instead.
				float radialPanelSwellFactor = IosUiSupport.Instance.IsDeviceTablet ? 1.0f : 1.8f;
				_radialPanel.SetActive (false);
				_useBoosterButtonGauge.transform.position = _radialGauge.transform.position;
				_useBoosterButtonGauge.transform.localScale = new Vector3 (radialPanelSwellFactor, radialPanelSwellFactor, 1);
				_buyBoosterButton.transform.position = _radialGauge.transform.position;
				_buyBoosterButton.transform.localScale = new Vector3 (radialPanelSwellFactor, radialPanelSwellFactor, 1);
			} else {
				_actionPanel.SetActive (false);
				_fourBtnPanel.SetActive (true);
				_findWifeMinigame.SetActive (true);
			}
		} else {
			_radialPanel.SetActive (true);
			// Other modes put the buttons back at the position and scale captured in Start.
			_useBoosterButtonGauge.transform.position = _boosterButtonOriginalPosition;
			_useBoosterButtonGauge.transform.localScale = _boosterButtonOriginalScale;
			_buyBoosterButton.transform.position = _boosterButtonOriginalPosition;
			_buyBoosterButton.transform.localScale = _boosterButtonOriginalScale;
		}

		if (subPanelCode == MapController.BY_WALK) {
			TutorialController.Instance.TriggerTutorial ("WalkingSelected");
		}

		VerifyAutoPressButtons ();
	}

	public void VerifyAutoPressButtons ()
	{
		if (_fourBtnPanel.activeInHierarchy) {
			// A Continue or Go prompt switches the view from the four buttons to the action panel,
			// so the check below can press it.
			if (_startStopButtonText.text == I2.Loc.ScriptLocalization.ContinueWord || _startStopButtonText.text == I2.Loc.ScriptLocalization.GoWord) {
				_actionPanel.SetActive (true);
				_fourBtnPanel.SetActive (false);
			}
		}
		
		if (!_actionPanel.activeInHierarchy || !gameObject.activeInHierarchy) { // activeInHierarchy to consider not active/disabled objects
			return; 
		}
		
		// These prompts need no player input and are clicked automatically, but only when the
		// panel and its action view are actually visible. The match is against the current
		// localized strings.
		if (_startStopButtonText.text == I2.Loc.ScriptLocalization.StartWord || _startStopButtonText.text == I2.Loc.ScriptLocalization.ContinueWord 
			|| _startStopButtonText.text == I2.Loc.ScriptLocalization.GoWord) {
			_startStopButton.onClick.Invoke ();
		}
	}

	public IEnumerator BlinkStepsMessage ()
	{
		// Toggles visibility every half second until the flag clears, then leaves the message
		// shown.
		while (_blinkStepsMessage) {
			yield return new WaitForSeconds (0.5f);
			_stepsMessageText.gameObject.SetActive (!_stepsMessageText.gameObject.activeInHierarchy);
		}
		_stepsMessageText.gameObject.SetActive (true);
	}

	public void OnCancelPressed ()
	{
		// When the main button reads Cancel, the cancel key presses it; otherwise it acts as a
		// back button.
		if (_actionPanel.activeInHierarchy && _startStopButtonText.text == I2.Loc.ScriptLocalization.CancelWord) {
			_startStopButton.onClick.Invoke ();
		} else {
			OnClosePanelPressed (); // acting as "back" button
		}
	}

	public void OnClosePanelPressed ()
	{
		// Closing is refused while the booster animation or the caller has disabled it, and while
		// the map is blocked.
		if (!_canBeClosed || !_panel.activeInHierarchy) {
			return;
		} else {
			MapController.Instance.OnMapTouched ();
		}
	}


	public void OnStartStopButtonPressed ()
	{
		Debug.Log ("[StepCounterPanel] Button Pressed: " + _startStopButtonText.text);
		if (_onMainButtonPressed != null) {
			_onMainButtonPressed ();
		}
	}

	public void OnBuyBoosterPressed ()
	{
		_boosterShop.SetActive (true);
		GUIController.Instance.SetNotesAndProfileButtonsEnabled (false);
	}

	public void OnHiddenStepButtonPressed ()
	{
		MapController.Instance.ActivateTestSteps ();
	}

	private void PeriodicBoosterUpdate ()
	{
		UpdateBoosterAux (true, true);
	}

	/// <summary>
	/// Advances a timed booster by the whole seconds elapsed, rebuilds the booster button when its
	/// gauge is hidden, refreshes the ride count, and expires the booster when needed. reschedule
	/// keeps the ten-second loop alive, and maySave persists any timed change.
	/// </summary>
	private void UpdateBoosterAux (bool reschedule, bool maySave)
	{
		if (!HasAnyBooster) {
			return;
		}

		bool purchasedBoosterChanged = false;

		// timed booster
		bool timedExpired = false;
		if (_s_boosterInfo.boosterLastProcessingTick >= 0) {
			purchasedBoosterChanged = true;
			// DateTime ticks are 100 ns, so 10,000,000 make one second. Only whole seconds are
			// consumed: for 25.7 s elapsed, 25 s are removed and the stored tick moves forward 25
			// s, carrying 0.7 s to the next run.
			long deltaTicks = System.DateTime.Now.Ticks - _s_boosterInfo.boosterLastProcessingTick;
			long deltaSecs = (int)(deltaTicks / 10000000);
			_s_boosterInfo.boosterRemainingSecs -= (int)deltaSecs;
			if (_s_boosterInfo.boosterRemainingSecs < 0) {
				_s_boosterInfo.boosterRemainingSecs = 0;
			}
			_s_boosterInfo.boosterLastProcessingTick += (deltaSecs * 10000000);
			
			// A negative elapsed time, caused by the clock moving backwards, also ends the timed
			// booster.
			if (deltaTicks < 0 || _s_boosterInfo.boosterRemainingSecs <= 0) {
				timedExpired = true;
				Debug.Log ("[StepCounterPanel] Timed booster has expired: " + _s_boosterInfo.boosterRemainingSecs + " elapsedTicks: " + deltaTicks);
			} else {
				Debug.Log ("[StepCounterPanel] Booster remaining time: " + _s_boosterInfo.boosterRemainingSecs + " elapsedTicks: " + deltaTicks);
				// Example: 1800 of 3600 seconds left shows 50 percent.
				_useBoosterButtonGauge.fillPercent = _s_boosterInfo.boosterRemainingSecs * 100 / _s_boosterInfo.boosterTotalSecs;
				_useBoosterButtonGauge.SetVerticesDirty ();

				if (reschedule) {
					Invoke ("PeriodicBoosterUpdate", 10f);
				}
			}

			// -1 marks a ride pack. For a timed pack the value is the percentage used, raised to 1
			// when it rounds to 0.
			Analytics_BoosterStatus = (_s_boosterInfo.boosterAvailableRides >= 0) ? -1 : 
				(_s_boosterInfo.boosterLastProcessingTick < 0) ? 0
				: (int)((1f - ((float)_s_boosterInfo.boosterRemainingSecs / (float)_s_boosterInfo.boosterTotalSecs)) * 100);
			if (Analytics_BoosterStatus == 0 && _s_boosterInfo.boosterLastProcessingTick > 0) {
				Analytics_BoosterStatus = 1;
			}
		}




		if (_s_boosterInfo.boosterTotalRides > 0 || _s_boosterInfo.boosterTotalSecs > 0) {
			if (gameObject.activeInHierarchy && !_useBoosterButtonGauge.gameObject.activeInHierarchy) {
				// Rebuilds the Config value: rides as a positive number, or minutes as a negative
				// one, so it can be matched to a shop button.
				int boosterConfig = (_s_boosterInfo.boosterTotalRides > 0) ? _s_boosterInfo.boosterTotalRides : -(_s_boosterInfo.boosterTotalSecs / 60);
				Button buyButton = FindBoosterButton (boosterConfig);
				if (buyButton == null) {
					buyButton = FindBoosterButton (PixelCrushers.DialogueSystem.DialogueLua.GetVariable ("booster1Config").AsInt);
				}

				// If no shop button matches, not even booster1's, the booster is treated as
				// expired.
				if (buyButton == null) {
					purchasedBoosterChanged = true;
					timedExpired = true;
					Debug.LogError ("[StepCounterPanel] Error booster properties set, but purchase button not found for config: " + boosterConfig);
				} else {
					_buyBoosterButton.gameObject.SetActive (false);
					_useBoosterButtonGauge.gameObject.SetActive (true);

					if (_s_boosterInfo.boosterAvailableRides > 0) {
						_boosterAmountOffsetText.SetText (_s_boosterInfo.boosterAvailableRides.ToString ());
						_useBoosterButtonGauge.fillPercent = _s_boosterInfo.boosterAvailableRides * 100 / _s_boosterInfo.boosterTotalRides;
					}
					_useBoosterButtonGauge.color = Color.white;
					_useBoosterActiveAmber.gameObject.SetActive (false);

					_useBoosterButtonGauge.SetVerticesDirty ();
					// A timed pack shows its total in days when it lasts 24 hours or more,
					// otherwise in hours. For example, 172800 s shows 2, and 7200 s also shows 2.
					_boosterAmountOffsetText.SetText ((_s_boosterInfo.boosterTotalRides > 0) ? _s_boosterInfo.boosterAvailableRides.ToString ()
													  : (_s_boosterInfo.boosterTotalSecs >= 24 * 60 * 60) ? (_s_boosterInfo.boosterTotalSecs / (24 * 60 * 60)).ToString () 
													  : (_s_boosterInfo.boosterTotalSecs / (60 * 60)).ToString ());

					Debug.Log ("[StepCounterPanel] Purchased booster was loaded " + _s_boosterInfo.boosterTotalRides + " rides and "
							   + _s_boosterInfo.boosterTotalSecs / 60 + "mins " + _s_boosterInfo.boosterAvailableRides + " rides remanining" + _s_boosterInfo.boosterRemainingSecs + "secs remaining");
				}
			}
		}

		if (timedExpired) {
			OnBoosterExpired ();
		} else if (gameObject.activeInHierarchy && _s_boosterInfo.boosterTotalRides > 0 && _s_boosterInfo.boosterAvailableRides >= 0
			&& _s_boosterInfo.boosterAvailableRides != _s_boosterInfo.boosterTotalRides) {
			_boosterAmountOffsetText.SetText (_s_boosterInfo.boosterAvailableRides.ToString ());
			_useBoosterButtonGauge.fillPercent = _s_boosterInfo.boosterAvailableRides * 100 / _s_boosterInfo.boosterTotalRides;
			_useBoosterButtonGauge.SetVerticesDirty ();
		}

		if (maySave && purchasedBoosterChanged) {
			SaveBoosterStatus ();
		}
	}

	private void OnBoosterExpired ()
	{
		// Does nothing when no booster is owned, so repeated calls send no duplicate analytics.
		if (_s_boosterInfo.boosterTotalRides < 0 && _s_boosterInfo.boosterTotalSecs < 0) {
			return;
		}

		AnalyticsController.Instance.CustomEvent (AnalyticsEvent.BoosterExpired, new Dictionary<string,object> {
			{ "boosterId",  Analytics_BoosterId },
			{ "nOfPathStarts", Analytics_NOfPathsStarted }
		});
		
		_s_boosterInfo.boosterAvailableRides = 0;
		_s_boosterInfo.boosterTotalSecs = -1;
		_s_boosterInfo.boosterTotalRides = -1; 
		_s_boosterInfo.boosterLastProcessingTick = -1;

		_useBoosterButtonGauge.gameObject.SetActive (false);
		_buyBoosterButton.gameObject.SetActive (true);
		SaveBoosterStatus ();
	}

	void Awake ()
	{
		// Loads saved booster data, or writes defaults when none are saved.
		_s_boosterInfo = new BoosterInfo ();
		string boosterJson = EpicPrefs.GetString (BOOSTER_SAVE_DATA_NAME, true);
		if (boosterJson != null && boosterJson.Length > 0) {
			_s_boosterInfo = JsonUtility.FromJson<BoosterInfo> (boosterJson);
		} else {
			_s_boosterInfo = new BoosterInfo (true);
			SaveBoosterStatus ();
		}
		_s_instance = this;

		Analytics_BoosterPurchaseStartTime = new System.DateTime (0);
	}

	void Start ()
	{
		_boosterPurchaseButtons = _boosterShop.transform.Find ("PurchaseButtons").GetComponentsInChildren<Button> (true);

		// For a ride pack with rides left, the status is -1 minus the rides available; for
		// example, 5 rides gives -6.
		if (_s_boosterInfo.boosterTotalSecs > 0 || _s_boosterInfo.boosterTotalRides > 0) {
			Analytics_BoosterStatus = _s_boosterInfo.boosterTotalRides > 0 && _s_boosterInfo.boosterAvailableRides != 0 ? (-1 - _s_boosterInfo.boosterAvailableRides) 
				: 0;
		} else {
			Analytics_BoosterStatus = -1;
		}
		
		// Captured before ShowPanel can move or enlarge the button at an encounter.
		_boosterButtonOriginalPosition = _useBoosterButtonGauge.transform.position;
		_boosterButtonOriginalScale = _useBoosterButtonGauge.transform.localScale;
		_buyBoosterButton.gameObject.SetActive (true);
		_useBoosterButtonGauge.gameObject.SetActive (false);
		_useBoosterActiveAmber.gameObject.SetActive (false);

		_boosterAmountOffsetText = _boosterAmountText.GetComponent<OffsetCharacter> ();

		// Unity already called OnEnable before Start and it returned early; calling it again here
		// finishes the setup now that the purchase buttons exist.
		PeriodicBoosterUpdate ();
		OnEnable ();
	}

	void OnEnable ()
	{
		Debug.Log ("[StepCounterPanel] OnEnable");

		// make sure we don't screw saves by not seeing the changes on GiveFreeRidesToPlayer, which can happen if game is running in another process
		_s_boosterInfo = new BoosterInfo ();
		string boosterJson = EpicPrefs.GetString (BOOSTER_SAVE_DATA_NAME, true);
		if (boosterJson != null && boosterJson.Length > 0) {
			_s_boosterInfo = JsonUtility.FromJson<BoosterInfo> (boosterJson);
		} else {
			_s_boosterInfo = new BoosterInfo (true);
			SaveBoosterStatus ();
		}

		_cancelButton.gameObject.SetActive (true);
		_cancelButton.interactable = true;
		_enterButton.gameObject.SetActive (false);
		_goButton.gameObject.SetActive (false);

		if (!_actionPanel.activeInHierarchy && !_fourBtnPanel.activeInHierarchy) {
			_fourBtnPanel.SetActive (true);
		}

		if (_timeLimit <= 0) {
			_waitXMinutesButton.interactable = true;
			_waitXMinutesButtonText.color = new Color (_waitXMinutesButtonText.color.r, _waitXMinutesButtonText.color.g, _waitXMinutesButtonText.color.b, 1.0f);
		}

		// Unity runs OnEnable before Start on the first activation, and this array is only filled
		// in Start.
		if (_boosterPurchaseButtons == null) { // awake/start haven't been called yet
			return;
		}
		UpdateBoosterAux (false, true);
		ShowPanel (-1);
	}

	/// <summary>
	/// Returns the first shop button whose "&lt;prefix&gt;Config" variable equals config, or null
	/// if none matches.
	/// </summary>
	private Button FindBoosterButton (int config)
	{
		foreach (Button button in _boosterPurchaseButtons) {
			string[] parsedName = button.name.Split (new char[]{ '_' });
			if (PixelCrushers.DialogueSystem.DialogueLua.GetVariable (parsedName [0] + "Config").AsInt == config) {
				return button;
			}
		}
		return null;
	}

        /// <summary>
        /// Groups ride packs into bins: under 10 rides is -1, under 25 is -2, and anything larger
        /// is -3. Timed packs are binned the same way using the 80000 and 160000 second limits.
        /// </summary>
        public static int Analytics_BoosterId
        {
                get
                {
                        if (_s_boosterInfo.boosterTotalRides > 0)
                        {
                                // positive nOfRides means rides pack
                                return _s_boosterInfo.boosterTotalRides < 10 ? -1 
                                                                             : _s_boosterInfo.boosterTotalRides < 25 ? -2
                                                                             : -3;
                        }
                        else
                        {
                                return _s_boosterInfo.boosterTotalSecs < 80000 ? -1
                                                                                : _s_boosterInfo.boosterTotalSecs < 160000 ? -2
                                                                                : -3;
                        }
                }
        }

        public static int Analytics_BoosterStatus
        {
                get;
                private set;
        }

        public static int Analytics_RemainingTime
        {
                get;
                private set;
        }

        public static int Analytics_NOfPathsStarted
        {
                get;
                set;
        }

        public static string Analytics_LastPathStartedName
        {
                get;
                set;
        }

        public static System.DateTime Analytics_BoosterPurchaseStartTime
        {
                get;
                set;
        }
}
