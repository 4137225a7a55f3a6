/*
 * Turns a native step counter into the game's step count, game totals and rank notifications. The
 * StepCounter getter does the work on each read: it diffs the native count against
 * _lastStepCounterValue, adds the difference and checks for a rank up. EnableCounting sets the
 * baseline and starts the native side, and DisableCounting stops it and restores the stopped
 * sentinel. SetStepToStop, SetTimer and SetPeriodicExternalUpdates register targets and instants
 * with the native side. That side calls back through static delegates into _s_instance, so Awake
 * must run first, and the callback decides on stopping, notifications and UpdateCallback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using PixelCrushers.DialogueSystem;

/// <summary>
/// Counts the player's steps through the native pedometer.
/// </summary>
public class Pedometer : MonoBehaviour {
	#region PRIVATE_DEBUG_MODE
	/// <summary>
	/// Starts at -3, so three IncrementDebugMode calls pass before the on-screen label appears;
	/// values 0 to 4 are the visible modes.
	/// </summary>
	static int _s_debugMode = -3;
	#endregion

	/// <summary>
	/// True when no native pedometer exists; the step counter then moves only through
	/// RequestTestStep or SetCounterValue.
	/// </summary>
	public bool IsOnTestMode
	{
		get { return _nativePedometer == null; }
	}

	/// <summary>
	/// Counting is running while _lastStepCounterValue is below the PEDOMETER_STOPPED sentinel;
	/// EnableCounting sets it to 0, and DisableCounting or a negative native reading put it back.
	/// </summary>
	public bool IsDetectorStopped
	{
		get { return _lastStepCounterValue >= PEDOMETER_STOPPED; }
	}

	public int GetDebugMode()
	{
		return _s_debugMode;
	}

	/// <summary>
	/// Example: from -3, calls give -2, then -1, then 0, which first writes "Debug Mode: 0" to the
	/// PedometerModeText object if it is found; after 4 the next call wraps to 0.
	/// </summary>
	public void IncrementDebugMode()
	{
		_s_debugMode++;

		if(_s_debugMode >=0){
			if(_s_debugMode > 4){ _s_debugMode = 0; }

			GameObject debugModeObj = GameObject.Find("PedometerModeText");
			if(debugModeObj != null)
			{
				Text t = debugModeObj.GetComponent<Text>();
				t.text = "Debug Mode: " + _s_debugMode;
				t.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			}
		}
	}

	[SerializeField] int maxInactivityInSecs = 15 * 60;
	[SerializeField] int accelSamplingRate = 30;
	[SerializeField] float stepThreshold = 1.22f;
	[SerializeField] float minStepInterval = 0.3f;
    [SerializeField] int _secsToKeepGpsSpeedOnStop = 20;
    /// <summary>
    /// DisableCounting treats a counting session shorter than this many seconds as suspect;
    /// _maxNumOfSuspectCheatingAllowed such sessions in a row, with a native count of at least 3,
    /// count as detected.
    /// </summary>
    [SerializeField] int _maxWalkingSecsToSuspectCheating = 15;
    [SerializeField] int _maxNumOfSuspectCheatingAllowed = 2;

	/// <summary>
	/// Each entry is passed to SetGPSConfigLine in Start.
	/// </summary>
	[SerializeField] string[] _gpsConfigLines = new string[0];
	
	private bool openRankOnFocus = false;

	private int prevRank;
	
	/// <summary>
	/// Parallel arrays set together by SetTimer: entry i is a percentage of _timeLimit plus the
	/// title and text of its notification, and _nextTimeRunNotifIdx is the next one due.
	/// </summary>
	private float[] _timeRunNotifPercentages;
	private string[] _timeRunNotifTitles;
	private string[] _timeRunNotifTexts;
	private int _nextTimeRunNotifIdx = 0;

	string _onStopNotifTitle = "Silent Streets";
	string _onStopNotifText = "The Pedometer has stopped";
	/// <summary>
	/// Target in native counter units, not game steps; -1 when none is pending.
	/// </summary>
	int _stepToStop = -1;
	string _destinationName = string.Empty;

	/// <summary>
	/// Seconds; stays at -1 until SetTimer succeeds, and any value not above zero skips the time
	/// checks in the callback.
	/// </summary>
	private float _timeLimit = -1.0f;

	/// <summary>
	/// Reset by EnableCounting; elapsed time for timer notifications is measured from here.
	/// </summary>
	System.DateTime _lastEnabledTime = System.DateTime.Now;
	bool _isAppOnFocus = true;

	AndroidJavaClass _unityClass = null;
	public delegate void ExternalUpdateCallback();
	public ExternalUpdateCallback UpdateCallback = null;

	public enum SettingsType {
		BACKGROUND_REFRESH,
		APP_SETTINGS,
		MOTION_FITNESS,
	}

	SettingsType _lastDialoguePrompt;

	int _stepCounter = 0;
	bool _testStepRequested = false;

	/// <summary>
	/// Sentinel far above any expected native count; a last value at or above it means the detector
	/// is stopped.
	/// </summary>
	const int PEDOMETER_STOPPED = 1000000;
	int _lastStepCounterValue = PEDOMETER_STOPPED;

	float _lastGPSSpeedOnStop = -1.0f;

    private struct GPSConfigLineInfo {
        public float maxSpeedToApply;
        public float stepCounterMultiplier;
        public float stepsToAddPerWalkedMeter;
        public float configSpeedMinReviewInterval;
        public int accuracyInMeters;
        public int distanceFilter;
    }

	System.DateTime _lastWalkingInterruptionTime = new System.DateTime(0);

    GPSConfigLineInfo _curGPSConfigLineInfo;
    /// <summary>
    /// Consecutive short sessions seen by DisableCounting; cleared by a long session or by reaching
    /// the step target.
    /// </summary>
    int _nOfSuspectWalkingsInARow = 0;

	//Analytics_ used to log cheating detection with more details
	public static bool Analytics_IsUsingBuiltInPedometer {
		// Reads _s_instance, so it is valid only after Awake has run.
		get{
			return _s_instance._nativePedometer != null && _s_instance._nativePedometer.HasHardwareSupport;
		}
	}

	public static float Analytics_LastStepCounterMultiplerSet {get; set;}

	public static System.DateTime Analytics_CheatingDetectedTime {get; set;}

	public static int Analytics_StepCounterOnCheatingDetected {get; set;}

	/// <summary>
	/// Each read folds native progress into _stepCounter and the game totals, so reading this
	/// property has side effects; EnableCounting and the native callback rely on that.
	/// </summary>
	public int StepCounter
	{
		get {
			//Checking if counter should be incremented by player test step
			if(_testStepRequested)
			{
				int numOfStepsToAdd = 1;
				UpdateStepCounter(_stepCounter + numOfStepsToAdd);
				GameController.Instance.TotalCaseSteps += numOfStepsToAdd;
				GameController.Instance.TotalGameSteps += numOfStepsToAdd;

                int currentRankNumber = RankManager.Instance.CurrentRankNumber();
                if(currentRankNumber > prevRank)
                {
					// prevRank is -1 from Start until the first comparison, so the first rank seen
					// is only recorded, without a notification.
					if(prevRank != -1) {
						//New rank achieved
						GUIController.Instance.ShowInGameNotification(
						I2.Loc.ScriptLocalization.NewRankAchievedText 
						+ " " +
						RankManager.Instance.GetCurrentRankName(), GUIController.Instance.ShowProfile);
					}
                    prevRank = currentRankNumber;
                }

				_testStepRequested = false;
				return _stepCounter;
			}
                    
            if(IsDetectorStopped || _nativePedometer == null) {
                return _stepCounter;
            }

			int newStepCounterValue = _nativePedometer.StepCounter;
			
			bool heavyBackgroundCall = false;
			// A negative value is the native side's signal that it has stopped, and its magnitude
			// is still the count. Example: last value 40 and native -57 give 17 new steps, and the
			// detector is marked stopped.
			if(newStepCounterValue < 0)
			{
				newStepCounterValue = -newStepCounterValue;
				heavyBackgroundCall = true;
			}

			//Check if the pedometer has advanced
			if(newStepCounterValue > _lastStepCounterValue)
			{
				int nStepsAdvanced = newStepCounterValue - _lastStepCounterValue;
				int nStepsToAdvance = nStepsAdvanced;
				if(heavyBackgroundCall){
					_lastStepCounterValue = PEDOMETER_STOPPED;
				}else{
					_lastStepCounterValue = newStepCounterValue;
				}

				GameController.Instance.TotalCaseSteps += nStepsToAdvance;
				GameController.Instance.TotalGameSteps += nStepsToAdvance;

                int currentRankNumber = RankManager.Instance.CurrentRankNumber();
                if(currentRankNumber > prevRank)
                {
					if(prevRank != -1) {
	                    //New rank achieved
						GUIController.Instance.ShowInGameNotification(
						I2.Loc.ScriptLocalization.NewRankAchievedText 
						+ " " +
						RankManager.Instance.GetCurrentRankName(), GUIController.Instance.ShowProfile);
					}
                    prevRank = currentRankNumber;
                }

				UpdateStepCounter(_stepCounter + nStepsToAdvance);
			}else if(heavyBackgroundCall){
				_lastStepCounterValue = PEDOMETER_STOPPED;
			}

			if(heavyBackgroundCall){
				Debug.Log("[Pedometer] The pedometer is stopped at the Native Side");
			}

			return _stepCounter;
		}
	}

	/// <summary>
	/// Negative totals are clamped to 0; the log is skipped while a test step is pending.
	/// </summary>
	void UpdateStepCounter(int numOfSteps)
	{
		_stepCounter = numOfSteps;
		if(_stepCounter < 0){
			_stepCounter = 0;
		}

		if(!_testStepRequested){
			Debug.Log("[Pedometer] Step Counter Updated: " + numOfSteps);
		}
	}

	/// <summary>
	/// Overwrites the game counter and drops any pending test step.
	/// </summary>
	public void SetCounterValue(int numOfSteps)
	{
		Debug.Log("[Pedometer] Counter value was set to: " + numOfSteps);
		UpdateStepCounter(numOfSteps);
		_testStepRequested = false;
	}

    /// <summary>
    /// Returns true without changes if counting is already on, and returns true with no native
    /// pedometer.
    /// </summary>
    public bool EnableCounting()
    {
        if(! IsDetectorStopped)
        {
            Debug.LogError("[Pedometer] Pedometer is being enabled more than once!!");
            return true;
        }

		// The read applies any pending test step before the baseline is reset; while stopped, it
		// does not touch the native counter.
		int stepCounter = StepCounter;
		Debug.Log("[Pedometer] Enabling the Pedometer. Counter: " + _stepCounter);
		if(_s_debugMode < 0){
			_s_debugMode = -3;
		}
		// Baseline 0, so the first native reading counts in full as new steps; any earlier timer
		// is discarded and must be set again through SetTimer.
		_lastStepCounterValue = 0;
		_timeLimit = -1.0f;
		_timeRunNotifPercentages = null;
		_timeRunNotifTitles = null;
		_timeRunNotifTexts = null;

		_lastEnabledTime = DateTime.Now;

        if(_nativePedometer == null) {
            return true;
        }

        Debug.Log("[Pedometer] The pedometer will be started. " +
            "maxInactivityInSecs: " + maxInactivityInSecs + 
            " accelSamplingRate: " + accelSamplingRate +
            " stepThreshold: " + stepThreshold +
            " minStepInterval: " + minStepInterval);

        // Config is sent before StartCounting, so the native side starts with these values.
        _nativePedometer.Config(maxInactivityInSecs, accelSamplingRate, stepThreshold, minStepInterval);

        bool started = _nativePedometer.StartCounting();
        // DisableCounting measures the session length from this time.
        _lastStartCountingTime = System.DateTime.Now;

		Debug.Log("[Pedometer] The native pedometer start method returned: " + started + ". Built in pedometer: " + _nativePedometer.HasHardwareSupport);

		return started;
	}

	/// <summary>
	/// The int comes from the native side and is cast to SettingsErrorCode; codes other than the
	/// two handled are ignored. The dialog answer returns by object name to OnDialogReturn.
	/// </summary>
	public void HandleNativeSettingsError(int errorCode)
	{
		SettingsErrorCode code = (SettingsErrorCode)errorCode;
		switch (code)
		{
			case SettingsErrorCode.MOTION_FITNESS_DENIED:
            _lastDialoguePrompt = Pedometer.SettingsType.MOTION_FITNESS;
            NativeDialog.Instance.ShowMessage(
			I2.Loc.ScriptLocalization.IOSMissingPermissionTitle, "Missing motion and fitness permission.",
			string.Empty,
			gameObject.name);
			break;
			case SettingsErrorCode.BACKGROUND_REFRESH_DENIED:
            _lastDialoguePrompt = Pedometer.SettingsType.BACKGROUND_REFRESH;
            NativeDialog.Instance.ShowMessage(
            I2.Loc.ScriptLocalization.IOSMissingPermissionTitle, 
            I2.Loc.ScriptLocalization.IOSErrorBackgroundRefreshDisabled,
            string.Empty,
            gameObject.name);
			break;
			default:
			break;
		}
	}

	/// <summary>
	/// Any answer other than the localized No opens the Android location settings screen through
	/// the current activity held by _unityClass, which Awake creates.
	/// </summary>
	public void OnDialogReturn(string buttonTitle){

		if(buttonTitle == I2.Loc.ScriptLocalization.NoWord) {
			return;
		}

		//Go to location settings
		AndroidJavaObject intentObj = new AndroidJavaObject("android.content.Intent", "android.settings.LOCATION_SOURCE_SETTINGS");
		AndroidJavaObject activity = _unityClass.GetStatic<AndroidJavaObject>("currentActivity");
		activity.Call("startActivity", intentObj);
	}

    /// <summary>
    /// With no native pedometer this reports NO_ERRORS.
    /// </summary>
    public int CheckRequiredPermissions()
    {
        if(_nativePedometer == null) {
            return (int)SettingsErrorCode.NO_ERRORS;
        }

        return _nativePedometer.CheckRequiredPermissions();
    }

	public void GoToAppSettings() {
			if(_nativePedometer == null)
			{
					return;
			}
			Debug.Log("[Pedometer] GoToAppSettings");
			_nativePedometer.GoToAppSettings();
	}

	/// <summary>
	/// The native part runs only when the native counter is not negative, that is when the native
	/// side has not already stopped; the sentinel is set in every case.
	/// </summary>
	public void DisableCounting()
	{
			if(_nativePedometer != null && _nativePedometer.StepCounter >= 0)
			{
					Debug.Log("[Pedometer] Disabling the Pedometer. Native Counter: " + _nativePedometer.StepCounter);
                    var elapsedWalkingTime = (int)(System.DateTime.Now - _lastStartCountingTime).TotalSeconds;
                    bool cheatingDetectedByExcessiveTogglePedometer = false;
                    // Example with the defaults 15 and 2: two sessions under 15 seconds in a row,
                    // the second with at least 3 native steps, count as detected; one session of
                    // 15 seconds or more resets the run.
                    if(elapsedWalkingTime < _maxWalkingSecsToSuspectCheating) {
                        _nOfSuspectWalkingsInARow++;
                        if(_nOfSuspectWalkingsInARow >= _maxNumOfSuspectCheatingAllowed && _nativePedometer.StepCounter >= 3) {
                            cheatingDetectedByExcessiveTogglePedometer = true;
                            Debug.Log("[Pedometer] Cheating detected by STOP/CONTINUE pressed too many times for short walkings");
                        }
                    } else {
                        _nOfSuspectWalkingsInARow = 0;
                    }
					_nativePedometer.StopCounting();
			}
			_lastStepCounterValue = PEDOMETER_STOPPED;
	}

	/// <summary>
	/// Consumed by the next StepCounter read.
	/// </summary>
	public void RequestTestStep()
	{
		_testStepRequested = true;
	}

    /// <summary>
    /// Ignored without a native pedometer.
    /// </summary>
    public void SetStepToStop(int stepNumber, bool isEncounter, string destinationName)
	{
			if(_nativePedometer == null)
			{
					return;
			}

		_destinationName = destinationName;

		_onStopNotifText = isEncounter ? 
		string.Format(I2.Loc.ScriptLocalization.EncounterNotifText, destinationName) : 
		string.Format(I2.Loc.ScriptLocalization.LocationReachedNotifText, destinationName);

		// Converts a game step number to native units. Example: game counter 100, target 150 and
		// native counter 30 give _stepToStop 80.
		int nStepsToAdd = stepNumber - _stepCounter;
		_stepToStop = _nativePedometer.StepCounter + nStepsToAdd;

		_onStopNotifTitle = isEncounter ? 
		I2.Loc.ScriptLocalization.EncounterNotifTitle : 
		I2.Loc.ScriptLocalization.LocationReachedNotifTitle;

		Debug.Log("[Pedometer] Setting step to stop:" + _stepToStop + ". Is Encounter: " + isEncounter);
		Debug.Log("[Pedometer] Setting stop notification. Title: " + _onStopNotifTitle + " | Text: " + _onStopNotifText);

		// Later rank checks in StepCounter compare against the rank at this point.
		prevRank = RankManager.Instance.CurrentRankNumber();
        
        _nativePedometer.SetStepToStop(_stepToStop);
	}

	/// <summary>
	/// Registers one native callback instant per percentage and stores the arrays, from which the
	/// callback picks the notification text.
	/// </summary>
	public void SetTimer(float timeLimit, float[] timeRunNotifPercentages, string[] timeRunNotifTitles, string[] timeRunNotifTexts)
	{
		 if(_nativePedometer == null)
			{
					return;
			}

		if(timeRunNotifPercentages.Length != timeRunNotifTitles.Length || timeRunNotifTitles.Length != timeRunNotifTexts.Length)
		{
			Debug.LogError("[Pedometer] Error setting timer and notifications, array lengths doesn't match!");
			return;
		}

		// The last percentage must be at least 100, so the final callback ends the timer.
		if(timeRunNotifPercentages == null
		|| timeRunNotifPercentages.Length == 0
		|| timeRunNotifPercentages[timeRunNotifPercentages.Length - 1] < 100.0f)
		{
			Debug.LogError("[Pedometer] Error setting timer and notifications, 100% time ran notification not found!");
			return;
		}
		
		int lastSecond = 0;

		// Instants must rise strictly and stay above 0 seconds after truncation. Example:
		// timeLimit 600 with 25, 50 and 100 gives 150, 300 and 600, while 0.1 percent of 600
		// truncates to 0 and is rejected.
		foreach(float perc in timeRunNotifPercentages) {
			int secondToNotify = (int)((timeLimit * perc) / 100.0f);
			if(secondToNotify <= lastSecond)
			{
				Debug.LogError("[Pedometer] Invalid notification time percentage! Make sure they are always in crescent order");
				return;
			}
						
			_nativePedometer.AddInstantToCallback(secondToNotify);
			lastSecond = secondToNotify;
		}
		
		_timeLimit = timeLimit;
		_timeRunNotifPercentages = timeRunNotifPercentages;
		_timeRunNotifTitles = timeRunNotifTitles;
		_timeRunNotifTexts = timeRunNotifTexts;
		_nextTimeRunNotifIdx = 0;
	}
	
	/// <summary>
	/// Adds nOfUpdates instants at multiples of the interval. Example: 3 and 60 register 60, 120
	/// and 180 seconds.
	/// </summary>
	public void SetPeriodicExternalUpdates(int nOfUpdates, int updateIntervalInSecs){
		if(_nativePedometer == null)
		{
			return;
		}
		
		nOfUpdates+=1;

		for(int i = 1; i < nOfUpdates; i++){
			_nativePedometer.AddInstantToCallback(i * updateIntervalInSecs);
		}
	}
	
	/// <summary>
	/// Static callbacks from the native side reach the component through this reference.
	/// </summary>
	static Pedometer _s_instance;

    /// <summary>
    /// Registered with Lua in Start; it only logs an error and applies no configuration.
    /// </summary>
    public void SetGPSConfigLine(string gpsConfigLine)
    {
        Debug.LogError("[Pedometer] GPS features are disabled.");
    }

	/// <summary>
	/// A second instance logs and returns without taking over, and the first keeps receiving native
	/// callbacks.
	/// </summary>
	void Awake()
	{
		if(_s_instance!= null && _s_instance != this){
			Debug.LogError("[Pedometer] More than one instance being created!!");
			return;
		}

		_s_instance = this;
		_s_gpsConfigLines = new LinkedList<GPSConfigLineInfo>();

		_nativePedometer = NativePedometer.Instance;

		// Callbacks are registered only when a native pedometer exists.
		if(_nativePedometer != null)
		{
			_nativePedometer.SetPedometerCallbacks(OnPedometerCalledUnityBack, OnPedometerRequestedGPSConfig);
		}

		_s_debugMode = -3;
		_lastStepCounterValue = PEDOMETER_STOPPED;
		_unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
	}

    NativePedometer _nativePedometer = null;

	static LinkedList<GPSConfigLineInfo> _s_gpsConfigLines;

System.DateTime _lastStartCountingTime = new System.DateTime(0);

	// Use this for initialization
	void Start () {
        // Exposes SetGPSConfigLine to Dialogue System Lua scripts by reflection, then applies each
        // serialized line.
        Lua.RegisterFunction("SetGPSConfigLine", this, typeof(Pedometer).GetMethod("SetGPSConfigLine"));

        foreach (string curGPSConfigLine in _gpsConfigLines)
        {
            SetGPSConfigLine(curGPSConfigLine);
        }

		// -1 marks that no rank has been seen yet.
		prevRank = -1;
	}

	/// <summary>
	/// Keeps the current mode unless the Lua variable debugMode exists.
	/// </summary>
	public static void LoadDebugMode()
	{
		if(PixelCrushers.DialogueSystem.DialogueLua.DoesVariableExist("debugMode"))
		{
			_s_debugMode = PixelCrushers.DialogueSystem.DialogueLua.GetVariable("debugMode").AsInt;
		}
	}

	/// <summary>
	/// Native callbacks are static delegates, so they forward to _s_instance.
	/// </summary>
	private static void OnPedometerCalledUnityBack()
	{
		_s_instance.OnPedometerCalledUnityBackAux();
	}

    private static void OnPedometerRequestedGPSConfig()
    {
        _s_instance.ConfigGPSForSpeed(_s_instance._nativePedometer.GPSSpeed);
    }

	/// <summary>
	/// Handles a native callback: updates the counter, then stops at the step target, notifies
	/// while out of focus, and advances the timer notifications.
	/// </summary>
	private void OnPedometerCalledUnityBackAux()
	{
		// Read before StepCounter so that the sign, which the getter consumes, is still known
		// here.
		int nativeStepCounter = _nativePedometer.StepCounter;
		bool heavyBackgroundCall = nativeStepCounter < 0;
		
		int currentStepCounter = StepCounter; //Updated StepCounter
		// Compared in native units against _stepToStop.
		bool hasFullFiledTargetStepCount = Math.Abs(nativeStepCounter) >= _stepToStop;

		Debug.Log("[Pedometer] The native pedometer has called Unity back. Step Counter: " + currentStepCounter + ". Focus: "+ _isAppOnFocus);
		
		bool hasReachedTimeLimit = false;
		//Check if time ran is exceeded
		if(!hasFullFiledTargetStepCount && !heavyBackgroundCall)
		{
			// Example: timeLimit 600, percentages 50 and 100, index 0: the target is 300 seconds,
			// so a callback 320 seconds after enabling triggers the first notification.
			if(_timeLimit > 0.0f && _nextTimeRunNotifIdx < _timeRunNotifPercentages.Length)
			{
				float secondsSinceEnabled = (float)(DateTime.Now - _lastEnabledTime).TotalSeconds;
				float nextTargetTimeToNotify = (_timeLimit * _timeRunNotifPercentages[_nextTimeRunNotifIdx])/100.0f;
				
				if(nextTargetTimeToNotify < secondsSinceEnabled){
					hasReachedTimeLimit = true;
				}
			}
		}

		if(hasFullFiledTargetStepCount) {
			_nativePedometer.StopCounting();
            _nOfSuspectWalkingsInARow = 0;
		}

		// Notifications go out only while the app is not focused; the step target wins over the
		// stopped signal, which wins over the timer, and UpdateCallback runs only when none of
		// them applies.
		if(!_isAppOnFocus){
			if(hasFullFiledTargetStepCount){
				Notification.Instance.TriggerNotification(_onStopNotifTitle, _onStopNotifText);
			}else if(heavyBackgroundCall){
				Notification.Instance.TriggerNotification(
				I2.Loc.ScriptLocalization.DisabledPedometerNotifTitle,
					I2.Loc.ScriptLocalization.DisabledPedometerNotifText);
			}else if(hasReachedTimeLimit)
			{
					
				// Example: 600 seconds at 50 percent leaves 300 seconds, which is 5 minutes; 150
				// seconds gives 2.5, shown as 3.
				float timeRemainingInSecs = _timeLimit - (_timeLimit * _timeRunNotifPercentages[_nextTimeRunNotifIdx])/100.0f;

				Debug.Log("[Pedometer] Triggering time run notification " + _nextTimeRunNotifIdx + ", remaining time (secs): " + timeRemainingInSecs);

                //Ceil function to round the "time in minutes": because if you have 2.5 minutes remaining, It makes no sense to show: "You have 2 minutes remaining.."
				float timeRemainingInMinutesExact = timeRemainingInSecs / 60.0f;
                int timeRemainingInMinutes = (int)Math.Ceiling(timeRemainingInMinutesExact);
                if(timeRemainingInMinutes < 0) {
                    timeRemainingInMinutes = 0;
                }

				// $RT becomes the minutes left and $LOC the destination from SetStepToStop.
				string waitTimeNotifText = _timeRunNotifTexts[_nextTimeRunNotifIdx].Replace("$RT", timeRemainingInMinutes.ToString());
				waitTimeNotifText = waitTimeNotifText.Replace("$LOC", _destinationName);
				
				Notification.Instance.TriggerNotification(_timeRunNotifTitles[_nextTimeRunNotifIdx], waitTimeNotifText);
		    } else if(UpdateCallback != null) {
				UpdateCallback();
			}
		}

		// Reaching the target or the stopped signal clears the target; a timer hit moves to the
		// next percentage and, after the last one, stops counting.
		if(hasFullFiledTargetStepCount || heavyBackgroundCall)
		{
            _stepToStop = -1;
		}else if(hasReachedTimeLimit)
		{
			_nextTimeRunNotifIdx++;
			if(_nextTimeRunNotifIdx == _timeRunNotifPercentages.Length)
			{
				Debug.Log("[Pedometer] Stopping pedometer due expired time limit.");
				_nativePedometer.StopCounting();
				_stepToStop = -1;
			}
		}
	}

	/// <summary>
	/// Focus is tracked only with a native pedometer; regaining it clears shown notifications.
	/// </summary>
	void OnApplicationFocus(bool hasFocus) {
        if(_nativePedometer != null)
        {
			_isAppOnFocus = hasFocus;
	
			if(hasFocus)
			{
				Notification.Instance.ClearNotifications();	
			}
        }
	}

	private void ConfigGPSForSpeed(float speed)
	{
		Debug.LogError("[Pedometer] GPS is disabled.");
	}

	/// <summary>
	/// Platform abstraction; Instance creates the Android implementation on first use, and
	/// ConfigGPS and SetDebugMode do nothing unless overridden.
	/// </summary>
	private abstract class NativePedometer
	{
		public delegate void PedometerCallbackDelegate();

		static NativePedometer _s_instance = null;

		public static NativePedometer Instance
		{
			get {
				if(_s_instance == null) {
					_s_instance = AndroidPedometer.Instance;
				}
				return _s_instance;
			}
		}

		public abstract void OpenBackgroundSettings();
		public abstract bool StartCounting();
		public abstract void StopCounting();
		public abstract int CheckRequiredPermissions();
		public abstract void GoToAppSettings();

		public abstract int StepCounter { get; }
		public abstract float GPSSpeed { get; }
		public abstract bool HasHardwareSupport { get; }

		public abstract void SetPedometerCallbacks(PedometerCallbackDelegate pedometerCDelegate, PedometerCallbackDelegate pedometerGPSConfigDelegate);
		public abstract void SetStepToStop(int stepNumber);
		public abstract void AddInstantToCallback(int instantInSecsAfterStart);
		public abstract void Config(int maxInactivityInSecsToDisable, int accelSamplingRate, float stepThreshold, float minStepInterval);

		public virtual void ConfigGPS(float stepCounterMultiplier, float stepsToAddPerWalkedMeter, float configMinSpeed, float configMaxSpeed, float configSpeedMinReviewInterval, int accuracyInMeters, int distanceFilter)
		{
		}

		public virtual void SetDebugMode(int debugMode)
		{
		}
	}

	private class AndroidPedometer : NativePedometer
	{
		static AndroidPedometer _s_instance = null;

		AndroidJavaClass _androidClass;
		PedometerPluginCallback _pedometerCallbackObject;
		PedometerCallbackDelegate _pedometerDelegate;
		PedometerCallbackDelegate _pedometerGPSConfigDelegate;
		bool _isUsingStepDetector;

		/// <summary>
		/// Registers the callback proxy with the plugin once, when the singleton is created.
		/// </summary>
		private AndroidPedometer()
		{
			_androidClass = new AndroidJavaClass("com.jallelio.androidplugins.PedometerPlugin");
			_pedometerCallbackObject = new PedometerPluginCallback();
			_androidClass.CallStatic("SetPedometerCallback", _pedometerCallbackObject);
		}

		public new static AndroidPedometer Instance
		{
			get {
				if(_s_instance == null) {
					_s_instance = new AndroidPedometer();
				}
				return _s_instance;
			}
		}

		public override void OpenBackgroundSettings()
		{
		}

		/// <summary>
		/// A plugin result of 2 marks a built-in step detector, which HasHardwareSupport reports;
		/// the method returns true for any result.
		/// </summary>
		public override bool StartCounting()
		{
			int result = _androidClass.CallStatic<int>("StartCountingSteps");
			_isUsingStepDetector = result == 2;
			if(!_isUsingStepDetector) {
				Debug.LogError("[Pedometer] Device does not have a built in step detector.");
			}
			return true;
		}

		public override void StopCounting()
		{
			_androidClass.CallStatic("StopCountingSteps");
		}

		/// <summary>
		/// Reports 0 without asking the plugin.
		/// </summary>
		public override int CheckRequiredPermissions()
		{
			return 0;
		}

		public override void GoToAppSettings()
		{
		}

		public override int StepCounter
		{
			get { return _androidClass.CallStatic<int>("GetStepCounter"); }
		}

		public override float GPSSpeed
		{
			get { return 0.0f; }
		}

		public override bool HasHardwareSupport
		{
			get { return _isUsingStepDetector; }
		}

		public override void SetPedometerCallbacks(PedometerCallbackDelegate pedometerCDelegate, PedometerCallbackDelegate pedometerGPSConfigDelegate)
		{
			_pedometerDelegate = pedometerCDelegate;
			_pedometerGPSConfigDelegate = pedometerGPSConfigDelegate;
		}

		public override void SetStepToStop(int stepNumber)
		{
			_androidClass.CallStatic("SetStepToCallback", stepNumber);
		}

		public override void AddInstantToCallback(int instantInSecsAfterStart)
		{
			_androidClass.CallStatic("AddInstantToCallback", instantInSecsAfterStart);
		}

		public override void Config(int maxInactivityInSecsToDisable, int accelSamplingRate, float stepThreshold, float minStepInterval)
		{
			_androidClass.CallStatic("ConfigAccelPedometer", maxInactivityInSecsToDisable, accelSamplingRate, stepThreshold, minStepInterval);
		}

		public override void ConfigGPS(float stepCounterMultiplier, float stepsToAddPerWalkedMeter, float configMinSpeed, float configMaxSpeed, float configSpeedMinReviewInterval, int accuracyInMeters, int distanceFilter)
		{
		}

		/// <summary>
		/// Receives calls from Java through the proxy interface and dispatches on methodToCall: 0
		/// is the step callback, 1 is the GPS config request, 2 only logs, and other values do
		/// nothing.
		/// </summary>
		private class PedometerPluginCallback : AndroidJavaProxy
		{
			public PedometerPluginCallback() : base("com.jallelio.androidplugins.PedometerCallback")
			{
			}

			public void OnPedometerCalledUnityBack(int methodToCall)
			{
				Debug.Log("OnPedometerCalledUnityBack for method call " + methodToCall);
				if(methodToCall == 0) {
					if(AndroidPedometer.Instance._pedometerDelegate != null) {
						AndroidPedometer.Instance._pedometerDelegate();
					}
				} else if(methodToCall == 1) {
					if(AndroidPedometer.Instance._pedometerGPSConfigDelegate != null) {
						AndroidPedometer.Instance._pedometerGPSConfigDelegate();
					}
				} else if(methodToCall == 2) {
					Debug.Log("TEST METHOD 2 OnPedometerCalledUnityBack");
				}
			}
		}
	}
}
