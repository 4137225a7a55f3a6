using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using PixelCrushers.DialogueSystem;

/// <summary>
/// Singleton that survives scene loads; counters live in memory and reach storage only through
/// Save.
/// </summary>
public class AnalyticsController : MonoBehaviour {

	// -------------------------
	// Structs
	// ------------------------

	[Serializable]
	struct AnalyticsPersistentData{
		public int nOfCasesPurchased;
		public int nOfBoostersPurchased;
		public int nOfCaseCompletions;
		public int daysPlayedFromInstall;
		public int daysPlayedSinceCaseStart;
		public long installDayTick;
		public long lastPlayedDayTick;
		public int nOfWaitTravels;
		public int nOfWalkTravels;
		public int nOfCabTravels;
		public int nOfMinigameTravels;
		public int nOfHOGMurderFails;
		public int nOfHOGMorgueFails;
		public int nOfHOGCrimeSceneFails;
		public int nOfHOGKipFails;
		public int nOfHOGChurchFails;
		public int nOfHOGOfficeFails;
	}

	// --------------------------
	// Variables
	// --------------------------

	/// <summary>
	/// a/d Total Steps Completed
	/// b/e Purchases Completed
	/// c/f Boosters Purchased
	/// d/d Cases Completed
	/// e/e Case ID
	/// f/f Case Progress
	/// g/d Case Length
	///h/e Favour Average
	/// i/f Location
	/// j/f Days played from install
	/// k/f Days played since last case start
	/// l/f How often you play
	/// </summary>
	public string stdParamsPriority = "ABCDEFIJGHKL";
	/// <summary>
	/// Index-aligned with customStdParamsPriorities; Awake skips both lists entirely if their
	/// lengths differ.
	/// </summary>
	public string[] eventsToSetCustomPriority = { };	
	public string[] customStdParamsPriorities = { };

	/// <summary>
	/// Changing this key orphans existing saved statistics, and every counter restarts from its
	/// defaults.
	/// </summary>
	public const string ANALYTICS_SAVE_DATA_NAME = "SStreetsAnalytics2";
	static AnalyticsController _s_instance = null;
	AnalyticsPersistentData _analyticsData;
	int _favourAverage = -1;

	Dictionary<string,string> _customStdParamsPrioritiesDict = new Dictionary<string,string>();

	// -------------------------------
	// Accessors
	// -------------------------------

	public static AnalyticsController Instance {
		get { return _s_instance; }
	}

	/// Called from Native Analytics System. 
	public void CustomEvent(AnalyticsEvent evt, Dictionary<string, object> parameters) {
		CustomEvent(evt.ToString(), parameters, null);
	}

	/// <summary>
	/// Increment the number of cases purchased.
	/// </summary>
	public void IncrementCasesPurchased(){
		_analyticsData.nOfCasesPurchased += 1;
	}
	
	/// <summary>
	/// Increment the number of booster cases purchased.
	/// </summary>
	public void IncrementBoostersPurchased(){
		_analyticsData.nOfBoostersPurchased += 1;
	}

	/// <summary>
	/// Increment the number of cases completed by the player.
	/// </summary>
	public void IncrementCaseCompletions(){
		_analyticsData.nOfCaseCompletions += 1;
	}

	/// <summary>
	/// Increment the number of wait travels.
	/// </summary>
	public void IncrementWaitTravels(){
		_analyticsData.nOfWaitTravels += 1;
	}

	/// <summary>
	/// Increment the number of walk travels.
	/// </summary>
	public void IncrementWalkTravels(){
		_analyticsData.nOfWalkTravels += 1;
	}

	/// <summary>
	/// Increment the number of cab travels.
	/// </summary>
	public void IncrementCabTravels(){
		_analyticsData.nOfCabTravels += 1;
	}

	/// <summary>
	/// Increment the number of minigame travels.
	/// </summary>
	public void IncrementMinigameTravels(){
		_analyticsData.nOfMinigameTravels += 1;
	}

	/// <summary>
	/// Increment the number of times the player failed HOG at murder scene.
	/// </summary>
	public void IncrementHOGMurderFails(){
		_analyticsData.nOfHOGMurderFails += 1;
	}

	/// <summary>
	/// Increment the number of times the player failed HOG at Morgue.
	/// </summary>
	public void IncrementHOGMorgueFails(){
		_analyticsData.nOfHOGMorgueFails += 1;
	}

	/// <summary>
	/// Increment the number of times the player failed HOG at Crime Scene.
	/// </summary>
	public void IncrementHOGCrimeSceneFails(){
		_analyticsData.nOfHOGCrimeSceneFails += 1;
	}

	/// <summary>
	/// Increment the number of times the player failed HOG at Kip's House.
	/// </summary>
	public void IncrementHOGKipFails(){
		_analyticsData.nOfHOGKipFails += 1;
	}

	/// <summary>
	/// Increment the number of times the player failed HOG at Church.
	/// </summary>
	public void IncrementHOGChurchFails(){
		_analyticsData.nOfHOGChurchFails += 1;
	}

	/// <summary>
	/// Increment the number of times the player failed HOG at Office.
	/// </summary>
	public void IncrementHOGOfficeFails() {
		_analyticsData.nOfHOGOfficeFails += 1;
	}

	/// <summary>
	/// Gets the analytics travels by walking.
	/// </summary>
	/// <value>The analytics travels by walking.</value>
	public int Analytics_TravelsByWalking{
		get{
			return _analyticsData.nOfWalkTravels;
		}
	}
	
	/// <summary>
	/// Gets the analytics travels by waiting.
	/// </summary>
	/// <value>The analytics travels by waiting.</value>
	public int Analytics_TravelsByWaiting{
		get{
			return _analyticsData.nOfWaitTravels;
		}
	}

	/// <summary>
	/// Gets the analytics travels by cab.
	/// </summary>
	/// <value>The analytics travels by cab.</value>
	public int Analytics_TravelsByCab{
		get{
			return _analyticsData.nOfCabTravels;
		}
	}

	/// <summary>
	/// Gets the analytics travels by minigame.
	/// </summary>
	/// <value>The analytics travels by minigame.</value>
	public int Analytics_TravelsByMinigame{
		get{
			return _analyticsData.nOfMinigameTravels;
		}
	}

	/// <summary>
	/// Gets the analytics HOG murder fails.
	/// </summary>
	/// <value>The analytics of HOG fails at murder scene.</value>
	public int Analytics_HOGMurderFails{
		get{
			return _analyticsData.nOfHOGMurderFails;
		}
	}

	/// <summary>
	/// Gets the analytics HOG morgue fails.
	/// </summary>
	/// <value>The analytics of HOG failures at Morgue.</value>
	public int Analytics_HOGMorgueFails{
		get{
			return _analyticsData.nOfHOGMorgueFails;
		}
	}

	/// <summary>
	/// Gets the analytics HOG crimeScene fails.
	/// </summary>
	/// <value>The analytics of HOG failures at Crime Scene.</value>
	public int Analytics_HOGCrimeSceneFails{
		get{
			return _analyticsData.nOfHOGCrimeSceneFails;
		}
	}

	/// <summary>
	/// Gets the analytics HOG Kip fails.
	/// </summary>
	/// <value>The analytics of failures at Kip's House.</value>
	public int Analytics_HOGKipFails{
		get{
			return _analyticsData.nOfHOGKipFails;
		}
	}

	/// <summary>
	/// Gets the analytics HOG church fails.
	/// </summary>
	/// <value>The analytics of failures at Church.</value>
	public int Analytics_HOGChurchFails{
		get{
			return _analyticsData.nOfHOGChurchFails;
		}
	}

	/// <summary>
	/// Gets the analytics HOG office fails.
	/// </summary>
	/// <value>The analytics of failures at office.</value>
	public int Analytics_HOGOfficeFails{
		get{
			return _analyticsData.nOfHOGOfficeFails;
		}
	}
	
	// --------------------------------------
	// Unity Funcs
	// --------------------------------------

	void Awake(){
		// A second instance destroys its own object and throws, so the rest of Awake never runs
		// for it.
		if(_s_instance != null && _s_instance != this ){		
			Destroy(gameObject);		
			throw new System.Exception("[AnalyticsController] More than one instance being created!!");			
		}else{
			_s_instance = this;
			DontDestroyOnLoad (gameObject);
		}

		string infoStr=null;

		try {
			infoStr = EpicPrefs.GetString (ANALYTICS_SAVE_DATA_NAME, true);
		} catch (System.Runtime.Serialization.SerializationException e) {
			Debug.LogError ("[AnalyticsController] " + e.ToString());
		}
	
		// A missing, empty or unreadable save falls through to fresh defaults and is written out
		// at once.
		if(infoStr!=null && infoStr.Length > 0){			
			_analyticsData = JsonUtility.FromJson<AnalyticsPersistentData>(infoStr);
		}else{		
			_analyticsData.nOfCasesPurchased = 0;
			_analyticsData.nOfBoostersPurchased = 0;
			_analyticsData.nOfCaseCompletions = 0;
			// Day counters start at 1 because the install day itself counts as a played day.
			_analyticsData.daysPlayedFromInstall = 1;
			_analyticsData.daysPlayedSinceCaseStart = 1;
			_analyticsData.installDayTick = DateTime.Now.Ticks;		
			_analyticsData.lastPlayedDayTick = DateTime.Now.Ticks;

			_analyticsData.nOfWalkTravels = 0;
			_analyticsData.nOfWaitTravels = 0;
			_analyticsData.nOfMinigameTravels = 0;
			_analyticsData.nOfCabTravels = 0;

			_analyticsData.nOfHOGChurchFails = 0;
			_analyticsData.nOfHOGCrimeSceneFails = 0;
			_analyticsData.nOfHOGKipFails = 0;
			_analyticsData.nOfHOGMorgueFails = 0;
			_analyticsData.nOfHOGMurderFails = 0;
			
			Save();
		}

		// Populating the custom std params priorities dictionary
		if (eventsToSetCustomPriority.Length != customStdParamsPriorities.Length) {
			Debug.LogError ("[AnalyticsController] The list of events to set custom priority not properly match the custom standard priorities list");
		} else {
			for (int i = 0; i < eventsToSetCustomPriority.Length; ++i) {
				// Add throws on a duplicate event name, aborting the rest of Awake including the
				// Lua registration.
				_customStdParamsPrioritiesDict.Add (eventsToSetCustomPriority [i], customStdParamsPriorities [i]);
			}
		}

		// Register Lua functions
		Lua.RegisterFunction ("AnalyticsEvent", this, typeof(AnalyticsController).GetMethod("OnLUAAnalyticsEvent"));
	}

	/// <summary>
	/// Losing focus is the main point where counters are persisted.
	/// </summary>
	void OnApplicationFocus(bool hasFocus){
		if(!hasFocus){			
			Save();
		}else{						
			DateTime lastPlayedDateTime = new DateTime(_analyticsData.lastPlayedDayTick);
			int deltaDays = (DateTime.Now - lastPlayedDateTime).Days;

			// if it didnt pass a day yet, check if it's another day (this covers showing up just 5 minutes after your last session during 00s-01s)
			if(deltaDays < 1){
				if(DateTime.Now.Day == lastPlayedDateTime.Day){
					return;
				}
			}

			// Only one day is added per new day, however long the gap, so days played counts
			// distinct play days rather than elapsed days.
			_analyticsData.lastPlayedDayTick = DateTime.Now.Ticks;
			_analyticsData.daysPlayedFromInstall++;
			_analyticsData.daysPlayedSinceCaseStart++;
		}
	}

	// ----------------------------
	// Called from GameController
	// ----------------------------

	public void OnCaseStart(){
		_analyticsData.daysPlayedSinceCaseStart = 1;
		_favourAverage = -1;
	}

	/// <summary>
	/// Any value of zero or below makes the next 'H' parameter recompute the average.
	/// </summary>
	public void SetFavourAverageAsDirty(){
		_favourAverage = -1;
	}

	public void Save(){
		string data = JsonUtility.ToJson(_analyticsData);
		EpicPrefs.SetString (ANALYTICS_SAVE_DATA_NAME, data, true);
	}

	/// <summary>
	/// luaVarsStr is a space-separated list of variable names; each existing one becomes an event
	/// parameter under its own name.
	/// </summary>
	public void OnLUAAnalyticsEvent(string eventName, string conversation, string entry, string luaVarsStr, string standardParams){
		// Get the name of the current conversation and the current entry and add it as parameter to the event with
		// keyowrds conversation and entry

		Dictionary<string, object> dict = new Dictionary<string, object>();

		if (conversation != string.Empty) {
			dict.Add ("conversation", conversation);
		}

		if (entry != string.Empty) {
			dict.Add ("entry", entry);
		}

		// Get whatever Events are in luaVarsStr and populate the parameters with them

		string[] luaVars = luaVarsStr.Split (' ');
		foreach (string luaVar in luaVars) {			
			if (DialogueLua.DoesVariableExist (luaVar))	{
				Lua.Result varResult = DialogueLua.GetVariable (luaVar);
				if (varResult.GetType () == typeof(int)) {
					dict.Add (luaVar, DialogueLua.GetVariable (luaVar).AsInt); 	// LUA variables are all doubles, but we use int mostly
				} else if (varResult.GetType () == typeof(bool)) {
					dict.Add (luaVar, DialogueLua.GetVariable (luaVar).AsBool); 
				} else if (varResult.GetType () == typeof(float)) {
					dict.Add (luaVar, DialogueLua.GetVariable (luaVar).AsFloat); 	// LUA variables are all doubles, but we use int mostly
				} else {
					dict.Add (luaVar, DialogueLua.GetVariable (luaVar).AsString);
				}
			} else {
				Debug.LogError ("[AnalyticsController] LUA event: " + eventName + " requests an invalid LUA var: " + luaVar);
			}
		}
			
		// Empty standardParams means use the configured priority, "-" means send no standard
		// parameters, anything else is used as the priority string itself.
		string stdParamsFilter = (standardParams == string.Empty) ? null : ((standardParams == "-") ? string.Empty : standardParams);

		CustomEvent (eventName, dict, stdParamsFilter); 
	}
		
	// ----------------------------
	// Private funcs
	// ----------------------------

	void UpdateFavourAverage(){
		if (GameController.Instance.CaseDB == null) {
			_favourAverage = 0;
			return;
		}

		int favourSum = 0;
		int nOfColleagues = 0;

		List<Actor> actors = GameController.Instance.CaseDB.actors;
		for(int i = 0, count = actors.Count; i < count; ++i){
			string colleagueName = actors [i].Name;
			string actorKey = DialogueLua.GetActorField (colleagueName, "Key").AsString;

			// Actors without a Key are not colleagues and don't count toward the average.
			if (actorKey.Length == 0) {
				continue;
			}

			++nOfColleagues;

			if (DialogueLua.DoesVariableExist (actorKey + "_Favour")) {
				int favour = DialogueLua.GetVariable (actorKey + "_Favour").AsInt;
				// Maps favour onto a 0-100 style scale: favour -2 gives 0, 0 gives 50, 2 gives
				// 100; a colleague with no favour variable counts as neutral 50.
				favourSum += 25 * favour + 50;
			} else {
				favourSum += 50;
			}
				
		}

		// Integer division truncates, e.g. 50 + 75 over 2 colleagues gives 62.
		_favourAverage = nOfColleagues > 0 ? favourSum / nOfColleagues : 0;
			
	}

	/// <summary>
	/// Generates the analytics event and send it to the server.
	/// </summary>
	/// <param name="evtStr">The event name, needs to be registered in the server first.</param>
	/// <param name="parameters">Optional parameters. You can only pass 10 parameters, any more results in an error.</param>
	void CustomEvent(string evtStr, Dictionary<string,object> parameters, string customStdParamsPriority){
		// Select the custom priority over the general one
		string stdParamsToInclude = null;
		// Precedence: explicit filter from the caller, then the per-event entry, then the global
		// stdParamsPriority.
		if (customStdParamsPriority != null) {
			stdParamsToInclude = customStdParamsPriority;
		} else if (!_customStdParamsPrioritiesDict.TryGetValue (evtStr, out stdParamsToInclude)) {
			stdParamsToInclude = stdParamsPriority;
		}

		Debug.Log ("[AnalyticsController] Custom Event: " + evtStr + " Standard Parameters: " + stdParamsToInclude);

		FillDictWithStandardParameters (parameters, stdParamsToInclude);

		// parameters is filled in place, so the caller's dictionary gains the standard entries.
		Analytics.CustomEvent (evtStr, parameters);
	}

	/// <summary>
	/// Will automatically fill the passed params dictionary up to 10 items, using the highest priority standard parameters first
	/// </summary>
	/// <param name="parameters">A dictionary to populate.</param>
	void FillDictWithStandardParameters(Dictionary<string, object> parameters, string stdParamsToInclude = null){
		string prefix = GameController.Instance.CasePrefix;

		int i = -1;
		// Caller parameters take slots first; standard ones are added in string order only until
		// 10 entries exist.
		while (parameters.Count < 10 && ++i < stdParamsToInclude.Length) {

			char identifier = stdParamsToInclude [i];
			switch (identifier) {
				case 'A':
					parameters.Add ("totalSteps", GameController.Instance.TotalGameSteps);
					break;
				case 'B':
					parameters.Add ("nOfCasesPurchased", _analyticsData.nOfCasesPurchased);
					break;
				case 'C':
					parameters.Add ("nOfBoosterPurchases", _analyticsData.nOfBoostersPurchased);
					break;
				case 'D':
					parameters.Add ("nOfCaseCompletions", _analyticsData.nOfCaseCompletions);
					break;
				case 'E':
					parameters.Add ("curCaseId", GameController.Instance.CaseId);
					break;
				case 'F':
					parameters.Add ("caseProgress", DialogueLua.GetVariable (prefix + "caseProgress").AsInt);
					break;
				case 'G':
					parameters.Add ("caseSteps", GameController.Instance.TotalCaseSteps);
					break;
				case 'H':
					// A real average of 0 is treated as not computed, so it gets recalculated on
					// every request.
					if (_favourAverage <= 0) {
						UpdateFavourAverage ();
					}
					parameters.Add ("favourAverage", _favourAverage);
					break;
				case 'I':
					// Location precedence: current conversation title, then the path being
					// travelled if both a destination and a path exist, then the current location,
					// else NOT_LOADED.
					string location = (GameController.Instance.CurConversation != null ? GameController.Instance.CurConversation.Title : (MapController.Instance.DestinationLocation == null || MapController.Instance.CurrentPath == null) ? (MapController.Instance.CurrentLocation != null ? MapController.Instance.CurrentLocation.name : "NOT_LOADED") : MapController.Instance.CurrentPath.name);
					parameters.Add ("caseLocation", location);
					break;
				case 'J':
					parameters.Add ("daysPlayedFromInstall", _analyticsData.daysPlayedFromInstall);
					break;
				case 'K':
					parameters.Add("daysPlayedSinceCaseStart", _analyticsData.daysPlayedSinceCaseStart);
					break;
				case 'L':					
					double instalationDays = (DateTime.Now.Date - new DateTime( _analyticsData.installDayTick ).Date).TotalDays + 1;
					// Percentage of calendar days since install on which the game was played, e.g.
					// 3 days played over 6 days gives 50.
					parameters.Add ("daysPlayedRate", (int)(100 * (_analyticsData.daysPlayedFromInstall / instalationDays)));
					break;
				default:			
					Debug.LogError ("[AnalyticsController] Invalid Standard Parameter to include: " + identifier);
					break;
			}			
		} // while
	}

}
