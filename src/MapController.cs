/*
 * Runs the travel map as a single persistent MonoBehaviour. It loads a case map's locations,
 * encounters and paths, turns the chosen path's length into a step target, and drives a walk until
 * it ends. A walk advances through pedometer steps, elapsed wall-clock time converted to steps, or
 * a ride booster handled by the step counter panel, and it ends by arrival, encounter, time-out,
 * cancel or a stopped pedometer. The usual sequence is LoadCaseMap, which builds the path graph;
 * then SetDestinationLocation, which fixes _destinationStep, _timeLimit and the encounter step;
 * then StartWalk, after which Update polls every frame and dispatches to the end handlers. The
 * shared state (the pedometer counter, _curPath/_preEncounterPath and _lastTimeProcessingTick) is
 * written out by GetMapData and restored by LoadSavedMapData. Start must run first because it
 * fetches the components that every other method uses.
 */
using I2.Loc;
using PixelCrushers.DialogueSystem;
using System;
using UnityEngine;

public class MapController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake by the first instance; later instances destroy themselves.
	/// </summary>
	private static MapController _s_instance = null;
	public static MapController Instance { get { return _s_instance; } }
	/// <summary>
	/// The order of these codes matters: StartWalk treats every code at or above BY_TIMEOUT as a
	/// time-based walk, while only BY_TIMEOUT itself advances steps from the clock.
	/// </summary>
	public const int BY_TAP = 0, BY_WALK = 1, BY_TIMEOUT = 2, BY_ENCOUNTER = 3, BY_ENCOUNTER_GO = 4; // step counter panel codes

	/// <summary>
	/// Raw pedometer counter; in time-based walks it also holds the steps converted from elapsed
	/// time.
	/// </summary>
	public int AvailableSteps { get { return _pedometer.StepCounter; } }
	public bool IsPlayerWalking { get { return (_moving || _onBoosterAnim); } }
	/// <summary>
	/// _lastTimeProcessingTick is -1 when off and 1 for a time-based walk without a running clock;
	/// otherwise it holds DateTime ticks. Both 1 and real ticks count as on here.
	/// </summary>
	public bool IsTimedBasedUnlockOn { get { return (_lastTimeProcessingTick > 0); } }
	/// <summary>
	/// False while the booster travel animation runs, so a save is not taken mid-ride.
	/// </summary>
	public bool CanStateBeSaved { get { return !_onBoosterAnim; } }
	public bool ShouldStateBeSaved { get { return _moving; } }
	public Location CurrentLocation { get { return _currentLocation; } }
	public Location DestinationLocation { get { return _destinationLocation; } }
	public MapPath CurrentPath { get { return _curPath; } }
	public System.Collections.Generic.List<Location> LocationList { get { return _locationsList; } }


	/// <summary>
	/// Project-wide fallback notification settings for timed runs, used only when the current path
	/// defines no percentages of its own. Titles and texts are localized index by index in
	/// StartWalk.
	/// </summary>
	[SerializeField]
	private float[] _timeRunNotifPercentages = new float[0];
	[SerializeField]
	private string[] _timeRunNotifTitles = new string[0];
	[SerializeField]
	private string[] _timeRunNotifTexts = new string[0];

	public AudioClip doneSound;
	[SerializeField] private SpriteRenderer _playerIcon;
	[SerializeField] private AudioSource _locationUnlockedSound;
	[SerializeField] private StepCounterPanel _stepCounterPanel;
	private AudioSource _encounterAudioSource;
	/// <summary>
	/// Passed to the pedometer for step walks only, never for time-based ones.
	/// </summary>
	[SerializeField]
	private int _nOfBackgroundSaves = 30;
	[SerializeField]
	private int _secsIntervalBetweenBackgroundSaves = 180;
	private CameraZoomPinch _mapTouchCtrl;
	private Pedometer _pedometer;
	private LineRenderer _pathRenderer;

	/// <summary>
	/// Root of the loaded case map; LoadCaseMap destroys it before taking the next one.
	/// </summary>
	private GameObject _curCaseMap = null;

	private System.Collections.Generic.List<Location> _locationsList = new System.Collections.Generic.List<Location>();
	private System.Collections.Generic.List<Encounter> _encountersList = new System.Collections.Generic.List<Encounter>();
	private System.Collections.Generic.List<MapPath> _pathsList = new System.Collections.Generic.List<MapPath>();

	//Important map controll variables
	private Location _currentLocation = null; // Where the player has arrived last
	/// <summary>
	/// Rounded, scaled length of _curPath; for example, a cumulative distance of 22.4 gives 22.
	/// </summary>
	private int _destinationStep = -1;        // Steps available to travel until the selected destination (if any)
	private long _lastTimeProcessingTick = -1;// Ticks to control elapsed time based steps generation
	private Location _destinationLocation = null; // Location that player wants to go or intends to go
	private bool _wasLocationTouched = false;	  // Basically a trick to avoid map touch ending the location selection
	/// <summary>
	/// For time-based walks this becomes _destinationStep - 1, so the encounter fires one step
	/// before arrival.
	/// </summary>
	private int _encounterStep = -1; // Step in which an encounter will happen
	private int _originalEncounterStep = -1; // The step in which the encounter would happen if it wasn't for any booster (check Split&Merge ride case)
	private Encounter _activeEncounter = null; // Encounter that will happen
	/// <summary>
	/// Cleared at the end of every OnMapEnabled call.
	/// </summary>
	private bool _hasEncounterJustHappened = false; // Detect when an encounter is triggered during the map enabling (when returing from a conversation)

	private bool _moving = false;
	private bool _onBoosterAnim = false;
	private MapPath _curPath= null;  // Path that will be taken to get to the destination
	/// <summary>
	/// Restored into _curPath when the encounter's timed path finishes, times out or is cancelled.
	/// </summary>
	private MapPath _preEncounterPath = null; // Path that should be taken if the active encounter is not vetoed

	/// <summary>
	/// Cumulative distance at each node of _curPath; the last entry is the full path length.
	/// </summary>
	float[] _distancesPerPathNode;

	/// <summary>
	/// -1 means no time limit; a positive value makes the path a timed run that restarts from zero
	/// steps.
	/// </summary>
	private float _timeLimit = -1;
	private bool travelAnimRunning = false; // Ugly workaround for detecting the destination before travel animation is complete
	private bool _timeBasedWalk = false;
	private bool _waitingTravel = false;
	private bool _boosterTravel = false; // Indicates that player has activated a booster and hasn't arrived to the destination

	/// <summary>
	/// Progress as a percentage of _destinationStep, reported with analytics events.
	/// </summary>
	public static int Analytics_PathProgress { get; private set; }
	public static int Analytics_LastProgress { get; private set; }
	public static long Analytics_LastWalkStartDateTimeTicks { get; private set; }
	/// <summary>
	/// Reset to 3 by StartWalk and decremented by ActivateTestSteps; once it reaches zero, Update
	/// requests test steps while any key is held.
	/// </summary>
	private int _remainingTapsToActivatedTestSteps = 3;

	/// <summary>
	/// Throws after destroying a duplicate so that the rest of Awake does not overwrite
	/// _s_instance.
	/// </summary>
	void Awake()
	{
		if (_s_instance != null && _s_instance != this)
		{
			Destroy(gameObject);
			throw new System.Exception("[MapController] More than one instance being created!!");
		}

		_s_instance = this;
		DontDestroyOnLoad(gameObject); // prevents to find duplicate instances	
	}

	/// <summary>
	/// Unity calls OnEnable before Start, so on the first enable _pedometer is still null and the
	/// refresh is skipped.
	/// </summary>
	void OnEnable()
	{
		if (_pedometer == null)
			return;

		OnMapEnabled();
	}

    /// <summary>
    /// Refreshes map state after the map is shown again, for example on return from a conversation.
    /// </summary>
    public void OnMapEnabled()
    {
		Debug.Log("[MapController] OnMapEnabled, steps: " + _pedometer.StepCounter);

		// GoToEncounter nulls _activeEncounter before opening the conversation, so this branch
		// handles the state after an encounter's conversation.
		if (_activeEncounter == null)
		{
			bool goalStepReached = false;
			if (_encounterStep >= 0) {
				// An encounter placed at the last step stands in for arrival; for example, with
				// _destinationStep 120 and _encounterStep 119, the path is finished right away.
				goalStepReached = _encounterStep == _destinationStep - 1;
				_encounterStep = -1;

				// GoToEncounter stores the encounter's timed path in this Lua variable. It is
				// consumed once here, then cleared so it is not applied again.
				string encTimedPath = DialogueLua.GetVariable("encounterTimedPath").AsString;
				if (encTimedPath != null && encTimedPath.Length > 0 && encTimedPath != "nil")
				{
					DialogueLua.SetVariable("encounterTimedPath", string.Empty);
					if (ActiveEncounterPath(encTimedPath))
						_hasEncounterJustHappened = true;
				}
			}

			if (goalStepReached)
			{
				Debug.Log("[MapController] Forcing the path to be finished after encounter");

				GUIController.Instance.SCounterPanel.CurPanelCode = BY_TIMEOUT;
				// Setting the counter to the target and starting with BY_TIMEOUT lets the next
				// Update see zero steps remaining and run OnDestinationReached.
				_pedometer.SetCounterValue(_destinationStep);
				StartWalk();
			}
		}

		// A travel animation left running is restarted from the path start, because
		// GoToDestinationAnim always begins at step 0.
		if (travelAnimRunning)
		{
			GoToDestination();
		}
		_hasEncounterJustHappened = false;

		// The panel stays visible only if steps have been accumulated or a booster ride is
		// playing.
		GUIController.Instance.SCounterPanel.gameObject.SetActive(_pedometer.StepCounter > 0 || _onBoosterAnim);
		GUIController.Instance.SetNotesAndProfileButtonsEnabled(_pedometer.IsDetectorStopped && !_onBoosterAnim);

		// Arriving at the destination leaves nothing selected once the map is shown again.
		if (_destinationLocation == _currentLocation)
			SetDestinationLocation(null);

		UpdateMapView();
    }

	public void ShowAllAvailableLocations()
	{
		UpdateAvailableLocations();
	}

	/// <summary>
	/// Swaps _curPath for the named encounter path and keeps the old one in _preEncounterPath for
	/// later restore. Returns false, changing nothing, when no path has that name.
	/// </summary>
	bool ActiveEncounterPath(string pathName)
	{
		MapPath encPath = _pathsList.Find(p => p.name == pathName);
		if (!encPath)
			return false;

		_preEncounterPath = _curPath;
		_curPath = encPath;
		// A path time limit replaces _timeLimit and is also shown on the panel as a late limit.
		if (encPath.timeLimit > 0)
		{
			_timeLimit = encPath.timeLimit;
			GUIController.Instance.SCounterPanel.SetLateTimeLimit(_timeLimit);
		}
		return true;
	}

	/// <summary>
	/// Gathers the sibling and child components used throughout, and hooks the pedometer update,
	/// map touch and booster callbacks. The step counter starts at zero with the panel hidden.
	/// </summary>
	void Start()
    {
		_encounterAudioSource = GetComponent<AudioSource>();
		_mapTouchCtrl = GetComponent<CameraZoomPinch>();
		_pedometer = transform.GetComponentInChildren<Pedometer>();
		_pedometer.UpdateCallback = UpdateBoosterAndSaveSteps;
		_pathRenderer = GetComponent<LineRenderer>();
		iTween.Init(_playerIcon.gameObject);

		_mapTouchCtrl.OnMapTouched += OnMapTouched;

		_pedometer.SetCounterValue(0);
		GUIController.Instance.SCounterPanel.onBoosterRideUsageDone = OnRideBoosterAnimDone;
		GUIController.Instance.SCounterPanel.onBoosterRideUsageEncounter = OnRideBoosterEncounter;

		GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Restores the walk state written by GetMapData. It expects LoadCaseMap to have filled the
	/// location lists and Start to have run.
	/// </summary>
	public void LoadSavedMapData(SavedMapData mapData)
    {
		_pathRenderer.positionCount = 0;
		_pathRenderer.enabled = false;

		bool isMissingPermissionMockedData = false;
		// GetMapData writes a negative count for a walk in progress and -1 for zero steps; for
		// example, -35 is restored as 35 and -1 as 0.
		if (mapData.steps < 0)
		{
			isMissingPermissionMockedData = true;
			mapData.steps = mapData.steps == -1 ? 0 : -mapData.steps;
		}

		_pedometer.SetCounterValue(mapData.steps);

		// Both encounter steps start from the saved value; StartWalk later chooses between them.
		_encounterStep = _originalEncounterStep = mapData.encounterStep;

		if (mapData.activeLocationKey.Length > 0)
			SetPlayerLocation(GetLocation(mapData.activeLocationKey));

		if (mapData.destinationLocationKey.Length > 0)
		{
			// setEncounterAlso is false so the encounter step loaded above is kept. For a timed
			// path that is not yet finished, SetDestinationLocation resets the counter to 0.
			SetDestinationLocation(GetLocation(mapData.destinationLocationKey), false);

			// For example, 30 restored steps toward a 120-step target give 25.
			Analytics_PathProgress = _destinationStep > 0 ? (int)(100f * _pedometer.StepCounter / _destinationStep) : 100;
		}
		else
			Analytics_PathProgress = 0;

		// A walk that was in progress when saved is reported as a failed start.
		if (isMissingPermissionMockedData)
		{
			AnalyticsController.Instance.CustomEvent(AnalyticsEvent.FailedWalkStart,
				new System.Collections.Generic.Dictionary<string, object>
				{
					{ "pathProgress", Analytics_PathProgress }
				});
		}
			

		if (mapData.encounterConvId >= 0)
		{
			// An encounter is only restored when a positive step is saved with it.
			if (_encounterStep > 0)
			{
				_activeEncounter = GetEncounter(mapData.encounterConvId);
			}
			else
			{
				Debug.LogError("[MapController] Encounter set without step number defined!");
			}
		}

		// Without a current location, the panel and clock state are not restored.
		if (_currentLocation == null) // caseMap may not be loaded yet
			return;

		SetupStepCounterPanel(false);

		// The clock tick is kept only while a destination exists. GetMapData never writes the tick
		// value 1, so any positive value here selects BY_TIMEOUT.
		_lastTimeProcessingTick = _destinationLocation != null ? mapData.lastTimeProcessingTick : -1;
		GUIController.Instance.SCounterPanel.CurPanelCode = _lastTimeProcessingTick > 0 ? BY_TIMEOUT : BY_WALK;

		// Re-applying the same location repositions the player icon and re-marks it available.
		SetPlayerLocation(_currentLocation);
	}

	/// <summary>
	/// Replaces the loaded case map. It clears all walk state, ends any booster ride on the panel,
	/// and rebuilds the location, encounter and path lists from the new map's children.
	/// </summary>
	public void LoadCaseMap(GameObject caseMap)
    {
		GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
		_pedometer.SetCounterValue(0);
		_currentLocation = null;
		_destinationLocation = null;
		_destinationStep = -1;
		_encounterStep = -1;
		_originalEncounterStep = -1;
		_activeEncounter = null;
		_lastTimeProcessingTick = -1;
		_hasEncounterJustHappened = false;
		_moving = false;

		if (_onBoosterAnim)
		{
			GUIController.Instance.SCounterPanel.UseRideBooster(-1, true, true);
			_onBoosterAnim = false;
		}

		_curPath = null;
		_preEncounterPath = null;

		_locationsList.Clear();
		_encountersList.Clear();
		_pathsList.Clear();

		if (_curCaseMap != null)
		{
			Destroy(_curCaseMap);
		}

		_curCaseMap = caseMap;
		// Only active locations and encounters are gathered, whereas paths include inactive
		// objects as well.
		_locationsList.AddRange(caseMap.GetComponentsInChildren<Location>());
		_encountersList.AddRange(caseMap.GetComponentsInChildren<Encounter>());
		_pathsList.AddRange(caseMap.GetComponentsInChildren<MapPath>(true)); // include disabled objects also


		PreProcessPathes();

		// One icon slot per location plus the player icon in the last slot; for example, 5
		// locations give 6 slots with the player at index 5.
		_mapTouchCtrl.icons = new Transform[_locationsList.Count + 1];
		int i=-1;
		foreach (Location loc in _locationsList)
			_mapTouchCtrl.icons[++i] = loc.transform;

		_mapTouchCtrl.icons[++i] = _playerIcon.transform;
		_mapTouchCtrl.OnIconsUpdated();

		// Every case map needs a location named START for the player to begin at.
		SetPlayerLocation(_locationsList.Find(loc => loc.name == "START"));
		if (_currentLocation == null)
		{
			Debug.LogError("[MapController] Missing START location at case map!");
		}

		Analytics_PathProgress = 0;
		Analytics_LastProgress = 0;
	}

	/// <summary>
	/// Builds the travel graph from path names of the form ORIGIN_DEST. Each path is hidden and
	/// registered on its origin location, and a reversed copy is made when no DEST_ORIGIN path
	/// exists.
	/// </summary>
	public void PreProcessPathes()
	{
		if (_pathsList.Count == 0)
			return;
		
		Transform groupRoot = _pathsList[0].transform.parent;
		System.Collections.Generic.List<MapPath> reversedPathsList = new System.Collections.Generic.List<MapPath>();

		foreach (MapPath path in _pathsList)
		{
			// Paths start hidden; UpdateAvailableLocations later shows only those leaving the
			// current location.
			path.gameObject.SetActive(false);
			path.LoadPathFromSegments();

			string[] locKeys = path.name.Split('_');

			// Names that do not split into exactly two parts, including any location name
			// containing '_', are skipped without an error.
			if (locKeys.Length != 2)
				continue;

			Location origin = GetLocation(locKeys[0]);

			Location dest = GetLocation(locKeys[1]);

			if (origin == null || dest == null)
			{
				Debug.LogError("[MapController] Found path with invalid origin and/or destination locations: " + path.name);
				continue;
			}

			// Include this dest location in the available dest of the origin location
			origin.AvailablePaths.AddLast(new AvailablePath(path, dest));

			// Automatic creation of the reversed path, in case that it doesn't exist yet
			string revPathKey = locKeys[1] + "_" + locKeys[0];
			// Only paths from the case map are searched, since reversed copies created in this
			// loop are held in reversedPathsList.
			MapPath existingRevPath = _pathsList.Find(p => p.name == revPathKey);
			if (existingRevPath != null)
				continue;

			// The clone lives under the same parent group and is registered as the way back from
			// dest to origin.
			MapPath revPath = Instantiate(path);
			revPath.ReversePath();
			revPath.name = revPathKey;
			revPath.transform.SetParent(groupRoot);
			reversedPathsList.Add(revPath);

			dest.AvailablePaths.AddLast(new AvailablePath(revPath, origin));
		}

		// Copies are added after the loop because adding to _pathsList while iterating it with
		// foreach would throw.
		_pathsList.AddRange(reversedPathsList);
	}

    public int GetPedometerDebugMode()
    {
		return _pedometer.GetDebugMode();
    }

	/// <summary>
	/// Refreshes availability, then zooms. Without a destination it zooms to all available
	/// locations; with one it hides other locations and frames only the current and destination
	/// ones, or centers on the player if both are the same.
	/// </summary>
	public void UpdateMapView()
	{
		UpdateAvailableLocations();

		if (_destinationLocation == null)
		{
			_playerIcon.enabled = true;
			UpdateZoom();

			return;
		}

		// Hide other icons, keep destination and current location
		HideOtherLocations();

		if (_destinationLocation == _currentLocation)
		{
			_playerIcon.enabled = true;
			_mapTouchCtrl.lookAtLocation(_playerIcon.gameObject.transform.position);
		}
		else
		{
			_playerIcon.enabled = true;
			_currentLocation.SetAsAvailable(true);
			UpdateZoom();
		}
	}

	public Encounter GetEncounter(int encounterConvId)
	{
		foreach (Encounter enc in _encountersList)
		{
			if (enc.conversationID == encounterConvId)
				return enc;
		}
		return null;
	}

	public Location GetLocation(string locationKey)
	{
		foreach (Location loc in _locationsList)
		{
			if (loc.name == locationKey)
				return loc;
		}
		return null;
	}

	/// <summary>
	/// Finds the path between two locations by the key start_end. A Lua variable
	/// path_for_&lt;key&gt; whose value is anything other than "nil" redirects the lookup to
	/// another path name.
	/// </summary>
	public MapPath GetPath(Location startLoc, Location endLoc)
	{
		string pathKey = startLoc.name + "_" + endLoc.name;

		// Check if there's a Lua variable defined for this
		string luaPath = DialogueLua.GetVariable("path_for_" + pathKey).AsString;
		if (luaPath != "nil")
			pathKey = luaPath;

		MapPath path = _pathsList.Find(p => p.name == pathKey);
		if (path != null)
			return path;

		// Situation where there is no path specified in the case .xml!!!
		Debug.LogWarning("[MapController] Required path was not found! Creating one.");

		// Search if there is a reversed path
		path = _pathsList.Find(p => p.name == endLoc.name + "_" + startLoc.name);
		// The fallback clones the reverse path and reverses only its linePositions array.
		if (path != null)
		{
			path = Instantiate(path);
			System.Array.Reverse(path.linePositions);
		}
		else
		{
			// Path does not even exist in a reversed form, create a path without control points that goes directly from a point to the other
			GameObject mapPath = new GameObject();
			mapPath.AddComponent(typeof(MapPath));
			path = mapPath.GetComponent<MapPath>();
			path.linePositions = new Vector3[2];
			path.linePositions[0] = startLoc.transform.position;
			path.linePositions[1] = endLoc.transform.position;
		}		

		// The created path keeps the requested key, so later lookups find it without creating
		// another.
		path.name = pathKey;
		_pathsList.Add(path);

		// Put new path in the same parent group of the other paths
		path.transform.SetParent(_pathsList[0].transform.parent);
		// Parents the new path to the group of the first path, so it expects at least one path in
		// the list.
		return path;
	}

	/// <summary>
	/// Null is ignored. When the location really changes, the drawn path is cleared and, if the
	/// player arrives at the destination, the current path's Lua completion script runs (only when
	/// longer than one character); only that case triggers a full availability refresh.
	/// </summary>
	public void SetPlayerLocation(Location location)
	{
		if (location == null)
			return;

		bool curLocationChanged = false;
		if (_currentLocation != null)
		{
			// Only reset path rendering and execute end pathing trigger for real location changes
			if (_currentLocation != location)
			{
				_pathRenderer.positionCount = 0;
				_pathRenderer.enabled = false;

				// Check for an OnComplete Action defined from the path used by the player
				if (location == _destinationLocation && _curPath != null && _curPath.luaScript != null && _curPath.luaScript.Length > 1)
				{
					Debug.Log("[MapController] Executing script on completion for path: " + _curPath.name);
					Lua.Run(_curPath.luaScript);
					curLocationChanged = true;
				}
			}

			// The previous location's outgoing paths are hidden; UpdateAvailableLocations shows
			// the new ones.
			_currentLocation.SetAsAvailable(false);

			// Inactivate all paths that do not link other locations from player's current location
			foreach (AvailablePath curPath in _currentLocation.AvailablePaths)
				curPath.path.gameObject.SetActive(false);
		}

		_currentLocation = location;
		_currentLocation.SetAsAvailable(true);
		// Exposes the location name to dialogue scripts.
		DialogueLua.SetVariable("currentLocation", _currentLocation.name);

		Vector3 pos = _currentLocation.transform.position;

		// The icon takes the location's x and y on the z=0 plane and is then moved 3 units along
		// its own z axis.
		_playerIcon.gameObject.transform.position = new Vector3(pos.x, pos.y, 0);
		_playerIcon.gameObject.transform.Translate(0, 0, -3);

		if (curLocationChanged)
			UpdateAvailableLocations();
	}

	/// <summary>
	/// Selecting the current destination again does nothing. Otherwise the old route, time limit
	/// and, unless setEncounterAlso is false, the encounter are cleared before the new route is
	/// set.
	/// </summary>
	public void SetDestinationLocation(Location location, bool setEncounterAlso=true)
	{
		if (location == _destinationLocation) {
			return;
		}
		_destinationLocation = null;
		_curPath = null;
		_pathRenderer.positionCount = 0;
		_pathRenderer.enabled = false;

        _destinationStep = -1;
		_timeLimit = -1;

		if (setEncounterAlso) {
			_encounterStep = -1;
			_activeEncounter = null;
		}

		// Null clears the selection and zeroes the panel counter.
		if (location == null)
		{
			GUIController.Instance.SCounterPanel.SetCounterInitialValue(0, -1);
			return;
		}

		if (location == _currentLocation)
		{
			// The current location becomes a destination only if it has a conversation to enter.
			if (GameController.Instance.CheckLocationConversation(location.gameObject.name)) {
				_destinationLocation = location;
			}

			GUIController.Instance.SCounterPanel.SetCounterInitialValue(0, -1);
			return;
		}

		_destinationLocation = location;
		_curPath= GetPath(_currentLocation, location);
		_destinationLocation.SetAsAvailable(true);

		// The step target is the rounded scaled path length.
		_distancesPerPathNode = CalculateDistancesPerPathNode(_curPath);
		_destinationStep = Mathf.RoundToInt(_distancesPerPathNode[_distancesPerPathNode.Length - 1]);

		Analytics_PathProgress = 0;
		Analytics_LastProgress = 0;

		// With too few steps, the time limit comes from the Lua variable time_of_<path name> when
		// nonzero, otherwise from the path itself. A timed run resets the counter because it must
		// be completed from zero within the limit.
		if (_pedometer.StepCounter < _destinationStep)
		{
			int timeLimitLua = DialogueLua.GetVariable("time_of_" + _curPath.name).AsInt;
			if (timeLimitLua != 0)
			{
				_timeLimit = timeLimitLua;
			}
			else
			{
				_timeLimit = _curPath.timeLimit;
			}
			if (_timeLimit > 0)
				_pedometer.SetCounterValue(0);
		}
		else
		{
			// Enough steps already: no time limit applies, and the route is drawn ready to travel.
			_timeLimit = -1;
			SetPathRendererToPath(_curPath.linePositions);
			_pathRenderer.enabled = true;
		}
		
		GUIController.Instance.SCounterPanel.SetCounterInitialValue(_destinationStep, _timeLimit);
		UpdateStepCounterPanelCounter();

		// Encounters are not searched for timed runs or when restoring saved data.
		if (_timeLimit > 0 || !setEncounterAlso)
			return;

		// Search for an encounter in the destination path
		int curSteps = _pedometer.StepCounter;
		// The first encounter that returns a step of zero or more wins; if none matches,
		// _encounterStep ends as the last returned value.
		foreach (Encounter enc in _encountersList)
		{
			_encounterStep = enc.GetEncounterStepForPath(_currentLocation.name, location.name, _curPath.name, _destinationStep, curSteps);
			_originalEncounterStep = _encounterStep;
			if (_encounterStep >= 0)
			{
				_activeEncounter = enc;
				// An encounter that activates a timed path is cancelled if a booster is used.
				if (enc.timedPathToActive.Length > 0)
					_activeEncounter.notOnBooster = true;

				Debug.Log("[MapController] Encounter would happen for the selected destination at step: " + _encounterStep);
				break;
			}
		}
	}

	/// <summary>
	/// Builds the cumulative 2D distance at each node, scaled by distanceMultiplier, reading
	/// positions from _curPath. For example, points (0,0),(3,4),(3,10) with multiplier 2 give
	/// [0,10,22].
	/// </summary>
	public float[] CalculateDistancesPerPathNode(MapPath path)
	{
		float[] distancesPerPathNode = new float[path.linePositions.Length];
		distancesPerPathNode[0] = 0;
		float accumDist = 0;

		for (int j=0; j < _curPath.linePositions.Length-1; j++)
        {
			accumDist += Vector2.Distance(_curPath.linePositions[j], _curPath.linePositions[j + 1]) * GameController.Instance.distanceMultiplier;
			distancesPerPathNode[j+1] = accumDist;
        }

		return distancesPerPathNode;
	}

	public void OnLocationTouched(Location location)
	{
		// Taps on locations are ignored while the step counter panel is open.
		if (GUIController.Instance.SCounterPanel.gameObject.activeInHierarchy)
		{
			return;
		}

		if (_destinationLocation == null)
		{
			// The flag lasts 0.2 s so that the map touch from the same tap does not clear the
			// selection just made in OnMapTouched.
			_wasLocationTouched = true;
			Invoke("RevertLocationTouched", 0.2f);
			SetDestinationLocation(location);
			UpdateMapView();
		}

		if (_destinationLocation != null) // We will handle it as a button press
		{
			TutorialController.Instance.TriggerTutorial("WalkingActivated");
			// The short delay lets the map view update before the panel is set up and shown.
			Invoke("SetupStepCounterPanelAndShow", 0.1f);
		}
	}

	void RevertLocationTouched()
	{
		_wasLocationTouched = false;
	}

	public void SetupStepCounterPanelAndShow()
	{
		SetupStepCounterPanel(true);
	}

	/// <summary>
	/// Chooses the panel message and main button from the walk state. The show argument can only
	/// turn the panel on, and it is forced off when there is no destination.
	/// </summary>
	public void SetupStepCounterPanel(bool show)
	{
		if (_moving)
		{
			// The status text depends on how the walk advances: by steps, by waiting, or with a
			// booster available.
			string stepsText = (GUIController.Instance.SCounterPanel.CurPanelCode == BY_WALK ? ScriptLocalization.DetectingStepsMsg : 
				GUIController.Instance.SCounterPanel.CurPanelCode == BY_TIMEOUT ? ScriptLocalization.waitWhileToDestMsg :
				GUIController.Instance.SCounterPanel.HasAnyBooster ? ScriptLocalization.tapBoosterToStartMsg : string.Empty);

			GUIController.Instance.SCounterPanel.SetMessageAndButton(_destinationLocation.GetDestinationTitle(), ScriptLocalization.CancelWord,
					new StepCounterPanel.MainButtonDelegate(CancelWalk), false, stepsText, true, null);
		}
		else if (_currentLocation == _destinationLocation)
		{
			GUIController.Instance.SCounterPanel.SetMessageAndButton(_currentLocation.GetDestinationTitle(), ScriptLocalization.EnterWord, 
				new StepCounterPanel.MainButtonDelegate(EnterLocation), true, ScriptLocalization.ReachedMsg);
		}		
		else if (_destinationLocation != null)
		{
			// A timed run or a walk with no steps offers Start; a partly walked untimed path
			// offers Continue; enough steps offer Go, which plays the travel animation.
			if (_destinationStep > _pedometer.StepCounter)
			{
				if (_timeLimit > 0)
				{
					GUIController.Instance.SCounterPanel.SetMessageAndButton(_destinationLocation.GetDestinationTitle(), ScriptLocalization.StartWord,
						new StepCounterPanel.MainButtonDelegate(StartWalk), true);
				}
				else
				{
					if (_pedometer.StepCounter > 0)
					{
						GUIController.Instance.SCounterPanel.SetMessageAndButton(_destinationLocation.GetDestinationTitle(), ScriptLocalization.ContinueWord,
							new StepCounterPanel.MainButtonDelegate(StartWalk), true);
					}
					else 
					{
						GUIController.Instance.SCounterPanel.SetMessageAndButton(_destinationLocation.GetDestinationTitle(), ScriptLocalization.StartWord,
						new StepCounterPanel.MainButtonDelegate(StartWalk), true);
					}
				}
			}
			else
				GUIController.Instance.SCounterPanel.SetMessageAndButton(_destinationLocation.GetDestinationTitle(), ScriptLocalization.GoWord,
					new StepCounterPanel.MainButtonDelegate(GoToDestination), false, null, false, ScriptLocalization.PathUnlockedMsg);
		}
		else
		{
			show = false;
		}

		if (show)
			GUIController.Instance.SCounterPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// A tap on empty map clears the destination. With the panel open, a stopped walk with steps
	/// asks to cancel it instead, and a panel that cannot be closed blocks the tap.
	/// </summary>
	public void OnMapTouched()
	{
		if (_wasLocationTouched)
			return;

		if (GUIController.Instance.SCounterPanel.gameObject.activeInHierarchy)
		{
			if (!_moving && _pedometer.StepCounter > 0)
			{
				CancelWalk();
				return;
			}

			if (!GUIController.Instance.SCounterPanel.CanBeClosed)
				return;
			
			GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
		}

		if (_destinationLocation != null)
		{
			SetDestinationLocation(null);
			UpdateMapView();
		}
	}

	/// <summary>
	/// Recomputes which locations are shown, using GameController's availability rule and always
	/// including the current location. It expects a current location and at least one path to be
	/// loaded.
	/// </summary>
	public void UpdateAvailableLocations()
	{
		bool locationUnlocked = false;
		for (int i=0; i<_locationsList.Count; i++)
		{
			Location loc = _locationsList[i];
			// Locations are started on demand so that their state exists before availability is
			// set.
			if (!loc.IsStarted) {
				loc.Start();
			}

			// Allow to use FlowGraph conditions to unlock cases, e.g.
			bool available = _currentLocation == loc || GameController.Instance.IsLocationAvailable(loc.name);

			// Mode is read before SetAsAvailable, so this detects hidden locations that become
			// available in this pass; the sound plays once per pass at most.
			if (available && loc.Mode == LocationMode.HIDDEN)
				locationUnlocked = true;
			
			loc.SetAsAvailable(available);
		}

		if (locationUnlocked)
			_locationUnlockedSound.Play();

		// Only paths leaving the current location are shown, and only toward destinations that are
		// not hidden.
		foreach (AvailablePath curPath in _currentLocation.AvailablePaths)
			curPath.path.gameObject.SetActive(curPath.destination.Mode != LocationMode.HIDDEN);

		MapPathGroup mpg = _pathsList[0].transform.parent.GetComponent<MapPathGroup>();
		if (mpg != null)
			mpg.EnableNonOverlappingSegments();
	}

	/// <summary>
	/// Frames a box around the relevant locations: all available ones without a destination,
	/// otherwise the current and destination ones.
	/// </summary>
	public void UpdateZoom()
	{
		// The box starts inverted at ±10000 so the first location sets it. If no location
		// qualifies, the inverted box is passed as it is.
		Vector3 upLeft = new Vector3(10000, 10000, -2);
		Vector3 downRight = new Vector3(-10000, -10000, -2);

		for (int i=0; i<_locationsList.Count; i++)
		{
			Location loc = _locationsList[i];

			if (_destinationLocation == null ? loc.Mode == LocationMode.AVAILABLE :
					 (_destinationLocation == loc || _currentLocation == loc))
			{
				Vector3 pos = loc.transform.position;

				// Padding is 30 units in x and 10 in y; for example, locations at x 0 and 100 and
				// y 0 and 50 give (-30,-10) to (130,60).
				if (pos.x - 30 < upLeft.x)
					upLeft.x = pos.x - 30;

				if (pos.x + 30 > downRight.x)
					downRight.x = pos.x + 30;

				if (pos.y - 10 < upLeft.y)
					upLeft.y = pos.y - 10;

				if (pos.y + 10 > downRight.y)
					downRight.y = pos.y + 10;
			}
		}

		_mapTouchCtrl.zoomAndCenter(upLeft, downRight);
	}

	private void HideOtherLocations()
	{
		foreach (Location loc in _locationsList)
		{
			if (loc != _destinationLocation && loc != _currentLocation)
				loc.SetAsAvailable(false);
		}
	}

    /// <summary>
    /// Switches a walk in progress to the booster, the same as starting it from a stopped path.
    /// </summary>
    public void OnRideBoosterActivated()
    {
		if (!IsPlayerWalking) // Maybe it was a late activation (guard from unity error calls)
			return;

		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.BoosterRestart,
			new System.Collections.Generic.Dictionary<string, object>
			{
				{ "boosterStatus", StepCounterPanel.Analytics_BoosterStatus },
				{ "pathProgress", Analytics_PathProgress },
				{ "lastProgress", Analytics_LastProgress }
			});

		// Same case as activating the booster at the stopped path page => stop + start walking directly
		StopWalk(true);
		// StopWalk(true) above stopped counting without resetting the panel or analytics, so this
		// StartWalk enters the booster branch.
		StartWalk();
    }

    /// <summary>
    /// Panel callback at the end of the booster ride, wired in Start.
    /// </summary>
    public void OnRideBoosterAnimDone()
    {
		// Read before OnDestinationReached, which may reset _timeLimit to -1 after an encounter
		// path.
		bool timeBasedWalk = _timeLimit >= 0;
		_onBoosterAnim = false;
		_waitingTravel = false;

		OnDestinationReached();
		SetupStepCounterPanel(true);

		// Timed walks are not saved here.
		if (!timeBasedWalk)
			GameController.Instance.Save();
	}

	public void OnRideBoosterEncounter()
    {
		OnEncounterHappened();
    }

	/// <summary>
	/// Marks the path as finished in the same way as an encounter at the last step in OnMapEnabled.
	/// </summary>
	public void FinishPathAfterMinigameVictory()
    {
		GUIController.Instance.SCounterPanel.CurPanelCode = BY_TIMEOUT;
		_pedometer.SetCounterValue(_destinationStep);

		StartWalk();
	}

	/// <summary>
	/// Starts travel in one of three modes. If the panel takes a ride booster, arrival comes back
	/// through the booster callbacks. Otherwise the walk advances by pedometer steps, or by time
	/// when the panel code is BY_TIMEOUT or higher and the path has no time limit.
	/// </summary>
	private void StartWalk()
	{
		_timeBasedWalk = false;
		_waitingTravel = false;

		// The booster receives the encounter step to stop at, or -1 when there is no encounter or
		// it is cancelled by booster use.
		int turnOffEncounterStep = _activeEncounter == null ? -1 : 
				_activeEncounter.notOnBooster ? -1 : _encounterStep;

		if (GUIController.Instance.SCounterPanel.UseRideBooster(turnOffEncounterStep, _onBoosterAnim, false))
		{
			// Time-like panel codes move the encounter to the last step; otherwise the original
			// step is used.
			if (_activeEncounter != null)
				_encounterStep = GUIController.Instance.SCounterPanel.CurPanelCode >= BY_TIMEOUT ? _destinationStep-1 : _originalEncounterStep;

			if (_activeEncounter != null && _activeEncounter.notOnBooster)
			{
				_activeEncounter = null;
				_encounterStep = 0;
				Debug.Log("[MapController] Encounter was canceled because it set to not be triggered on booster usage.");
			}

			// Analytics are sent only on the first activation, not when the ride is restarted.
			if (!_onBoosterAnim)
			{
				AnalyticsController.Instance.IncrementCabTravels();

				AnalyticsController.Instance.CustomEvent(AnalyticsEvent.BoosterStart,
					new System.Collections.Generic.Dictionary<string, object>
					{
						{ "cabRidesDone", AnalyticsController.Instance.Analytics_TravelsByCab },
						{ "boosterId", StepCounterPanel.Analytics_BoosterId },
						{ "boosterStatus", StepCounterPanel.Analytics_BoosterStatus }
					});
			}
			_onBoosterAnim = true;
			_boosterTravel = true;
			return;
		}
		_boosterTravel = false;

		// _waitingTravel marks pure waiting, which is BY_TIMEOUT only; higher codes are time-based
		// without a running clock.
		_timeBasedWalk = _timeLimit < 0 && GUIController.Instance.SCounterPanel.CurPanelCode >= BY_TIMEOUT;
		_waitingTravel = _timeLimit < 0 && GUIController.Instance.SCounterPanel.CurPanelCode == BY_TIMEOUT;
		if (_activeEncounter != null)
			_encounterStep = _timeBasedWalk ? _destinationStep-1 : _originalEncounterStep;

		// An encounter step already reached fires immediately instead of starting a walk.
		if (_activeEncounter != null && _pedometer.StepCounter >= _encounterStep)
		{
			OnEncounterHappened(true);
			GameController.Instance.Save();
			return;
		}

		// A step walk needs counting to start; if it fails, nothing else changes.
		if (!_timeBasedWalk && !_pedometer.EnableCounting())
			return;

		// Permissions are checked 3 s after the walk starts.
		Invoke("CheckPermissionsAndNotify", 3);
		_moving = true;
		_remainingTapsToActivatedTestSteps = 3;

		// The pedometer stops at the encounter step, with its text, or at the destination.
		if (!_timeBasedWalk)
		{
			if (_activeEncounter != null)
				_pedometer.SetStepToStop(_encounterStep, true, GetLocalizedString(_activeEncounter.text));
			else
				_pedometer.SetStepToStop(_destinationStep, false, _destinationLocation.GetDestinationTitle());
		}
		else
		{
			// BY_TIMEOUT records the current time so UpdateStepCounterPanelCounter can convert
			// elapsed time into steps; other codes store the value 1, which that method skips.
			_lastTimeProcessingTick = GUIController.Instance.SCounterPanel.CurPanelCode == BY_TIMEOUT ? System.DateTime.Now.Ticks : 1;
			// For example, 120 steps at 2 steps per second give a notification 60 s, or
			// 600,000,000 ticks, after the stored tick.
			int secondsUntilDestination = Mathf.CeilToInt(_destinationStep / GameController.Instance.stepsPerSecond);
			Notification.Instance.CancelNotification();
			Notification.Instance.ScheduleNotification(ScriptLocalization.LocationReachedNotifTitle,
				string.Format(ScriptLocalization.LocationReachedNotifText, _destinationLocation.GetDestinationTitle()),
				new System.DateTime(_lastTimeProcessingTick + secondsUntilDestination * 10000000L));
		}

		GUIController.Instance.SetNotesAndProfileButtonsEnabled(false);
		SetupStepCounterPanel(true);
		GUIController.Instance.SCounterPanel.SetTimerAsStarted();

		// A timed run passes the limit and its localized progress notifications to the pedometer.
		if (_timeLimit > 0)
		{
			// Choose between path and project settings for notifications
			float[] notifPercentages;
			string[] notifTitles = null;
			string[] localizedTitles = null;
			string[] notifTexts = null;
			string[] localizedTexts = null;

			// The path's arrays replace the project ones when it defines any percentages.
			if (_curPath.timeRunNotifPercentages.Length > 0)
			{
				notifPercentages = _curPath.timeRunNotifPercentages;
				notifTitles = _curPath.timeRunNotifTitles;
				localizedTitles = new string[_curPath.timeRunNotifTitles.Length];
				notifTexts = _curPath.timeRunNotifTexts;
				localizedTexts = new string[_curPath.timeRunNotifTexts.Length];
			}
			else
			{
				notifPercentages = _timeRunNotifPercentages;
				notifTitles = _timeRunNotifTitles;
				localizedTitles = new string[_timeRunNotifTitles.Length];
				notifTexts = _timeRunNotifTexts;
				localizedTexts = new string[_timeRunNotifTexts.Length];
			}

			// Localize messages
			for (int i=0; i < localizedTitles.Length; i++)
				localizedTitles[i] = GetLocalizedString(notifTitles[i]);

			for (int i = 0; i < localizedTexts.Length; i++)
				localizedTexts[i] = GetLocalizedString( notifTexts[i] );

			_pedometer.SetTimer(_timeLimit, notifPercentages, localizedTitles, localizedTexts);
		}

		if (!_timeBasedWalk)
			_pedometer.SetPeriodicExternalUpdates(_nOfBackgroundSaves, _secsIntervalBetweenBackgroundSaves);

		if (_timeLimit > 0)
		{
			TutorialController.Instance.TriggerTutorial("TimeActivated");
		}

		Analytics_LastWalkStartDateTimeTicks = System.DateTime.Now.Ticks;

		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.PathStart,
			new System.Collections.Generic.Dictionary<string, object>
			{
				{ "usingBuiltInPedometer", Pedometer.Analytics_IsUsingBuiltInPedometer },
				{ "boosterStatus", StepCounterPanel.Analytics_BoosterStatus },
				{ "pathProgress", Analytics_PathProgress },
			});

		// A path counts as newly started only from zero steps and when it differs from the last
		// path started.
		if (_pedometer.StepCounter == 0 && _curPath.name != StepCounterPanel.Analytics_LastPathStartedName)
        {
			StepCounterPanel.Analytics_NOfPathsStarted++;
			StepCounterPanel.Analytics_LastPathStartedName = _curPath.name;
		}
	}

    /// <summary>
    /// Stops the walk and shows an error when the pedometer reports missing permissions; an OK
    /// reply reaching OnDialogReturn opens the app settings.
    /// </summary>
    private void CheckPermissionsAndNotify()
    {
		if (!_moving)
			return;

		int missingMode = _pedometer.CheckRequiredPermissions();
		if (missingMode == 0)
			return;

		StopWalk();
		NativeDialog.Instance.ShowMessage(ScriptLocalization.ErrorWord, ScriptLocalization.IOSMissingPermission, string.Empty, gameObject.name);
	}

	private void PlayerWalkStop()
	{
		StopWalk();

		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.PathStop,
			new System.Collections.Generic.Dictionary<string, object>
			{
				{ "usingBuiltInPedometer", Pedometer.Analytics_IsUsingBuiltInPedometer },
				{ "pathProgress", Analytics_PathProgress },
				{ "lastProgress", Analytics_LastProgress }
			});
	}

	/// <summary>
	/// Stops counting, or for time-based walks clears the clock tick and cancels the arrival
	/// notification, so IsTimedBasedUnlockOn becomes false. With stopForStartingBooster, the panel,
	/// analytics and timer are left as they are.
	/// </summary>
	private void StopWalk(bool stopForStartingBooster=false)
	{
		Debug.Log("[MapController] Stopping walk");

		if (!IsTimedBasedUnlockOn)
		{
			_pedometer.DisableCounting();
		}
		else
		{
			_lastTimeProcessingTick = -1;
			Notification.Instance.CancelNotification();
		}

		_moving = false;

		if (stopForStartingBooster)
			return;

		// For example, 90 of 120 steps gives 75%, and with 25% before, a last progress of 50.
		int lastProgress = Analytics_PathProgress;
		Analytics_PathProgress = _destinationStep > 0 ? (int)(100f * _pedometer.StepCounter / _destinationStep) : 100;
		Analytics_LastProgress = Analytics_PathProgress - lastProgress;

		// Reset timer (only when path does not have encounter)
		if (_timeLimit > 0 && _preEncounterPath == null)
		{
			// An unfinished plain timed run loses its steps and restarts its timer; encounter
			// timed paths keep theirs.
			if (_pedometer.StepCounter < _destinationStep)
			{
				_pedometer.SetCounterValue(0);
				GUIController.Instance.SCounterPanel.SetCounterInitialValue(_destinationStep, _timeLimit);
			}
			else
				GUIController.Instance.SCounterPanel.SetCounterInitialValue(0, -1);
		}

		// The panel is hidden and reconfigured without being shown.
		GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
		SetupStepCounterPanel(false);

		GUIController.Instance.SetNotesAndProfileButtonsEnabled(true);
	}

	/// <summary>
	/// Halts the walk but keeps its progress, saves, and shows the panel with a Start button to
	/// resume.
	/// </summary>
	private void PauseWalkProgress()
	{
		if (_moving)
		{
			if (!IsTimedBasedUnlockOn)
			{
				_pedometer.DisableCounting();
			}
			else
			{
				_lastTimeProcessingTick = -1;
				Notification.Instance.CancelNotification();
			}

			_moving = false;
		}

		GUIController.Instance.SCounterPanel.ShowPanel(BY_TAP);
		GameController.Instance.Save();

		GUIController.Instance.SCounterPanel.SetMessageAndButton(_destinationLocation.GetDestinationTitle(), ScriptLocalization.StartWord,
			new StepCounterPanel.MainButtonDelegate(StartWalk), true);

		GUIController.Instance.SCounterPanel.gameObject.SetActive(true);
	}

	/// <summary>
	/// Asks for confirmation only when saved data exists; otherwise it acts as if Yes was pressed.
	/// </summary>
	private void CancelWalk()
	{
		// Ask before cancelling
		if (GameController.HasSavedData())
        {
			// The wording follows the current panel code: waiting, booster or walking.
			NativeDialog.Content dialogContent = new NativeDialog.Content();
			StepCounterPanel panel = FindObjectOfType<StepCounterPanel>();

			switch (panel.CurPanelCode)
            {
				case BY_TIMEOUT:
					dialogContent.title = ScriptLocalization.CancelWaitTitle;
					dialogContent.message = ScriptLocalization.CancelWaitText;
					break;
				case BY_ENCOUNTER:
					dialogContent.title = ScriptLocalization.CancelBoosterTitle;
					dialogContent.message = ScriptLocalization.CancelBoosterText;
					break;

				default:
					dialogContent.title = ScriptLocalization.CancelWalkTitle;
					dialogContent.message = ScriptLocalization.CancelWalkText;
					break;
			}

			dialogContent.buttonTitle = ScriptLocalization.YesWord;
			dialogContent.cancelButtonTitle = ScriptLocalization.NoWord;
		
			NativeDialog.Instance.Show(dialogContent, gameObject.name);
		}
		else
        {
			OnDialogReturn(ScriptLocalization.YesWord);
		}
	}

	/// <summary>
	/// Handles native dialog replies. OK opens app settings unless OK and Yes are the same word, in
	/// which case it is treated as Yes; No does nothing; anything else cancels the walk.
	/// </summary>
	public void OnDialogReturn(string buttonTitle)
	{
		Debug.Log("[OnDialogReturn] word: " + buttonTitle);
		if (buttonTitle == ScriptLocalization.OkWord && buttonTitle != ScriptLocalization.YesWord)
		{
			_pedometer.GoToAppSettings();
			return;
		}

		if (buttonTitle == ScriptLocalization.NoWord)
			return;

		Debug.Log("[MapController] Player has canceled the walking process.");
		Analytics_PathProgress = 0;
		Analytics_LastProgress = 0;

		int remainingTime = StepCounterPanel.Analytics_RemainingTime;

		// A failed encounter timed path reverts to the path it replaced and drops its late time
		// limit.
		MapPath failedEncPath = _preEncounterPath;
		if (failedEncPath != null)
		{
			GUIController.Instance.SCounterPanel.SetLateTimeLimit(-1);
			_timeLimit = -1;
			_curPath = _preEncounterPath;
			_preEncounterPath = null;
		}

		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.PathCancel,
			new System.Collections.Generic.Dictionary<string, object>
			{
				{ "boosterStatus", StepCounterPanel.Analytics_BoosterStatus },
				{ "pathProgress", Analytics_PathProgress },
				{ "remainingSecs", remainingTime }
			});

		// Revert timer panel
		if (failedEncPath == null)
		{
			// A plain path loses all progress; an encounter path keeps its counter and may show
			// its failure message instead.
			_pedometer.SetCounterValue(0);
		}
		else if (failedEncPath.notifMsgForTimedFail.Length > 0)
		{
			NativeDialog.Instance.ShowMessage( GetLocalizedString(failedEncPath.notifTitleForTimedFail), 
				GetLocalizedString(failedEncPath.notifMsgForTimedFail), string.Empty, string.Empty);
		}

		// Stopping after the path restore means StopWalk works with the original path and a time
		// limit of -1.
		if (_moving)
		{
			StopWalk();
		}

		GUIController.Instance.SCounterPanel.ShowPanel(BY_TAP);
		GameController.Instance.Save();

		Debug.Log(string.Format("[MapController] Canceled walk data: moving - {0}   failedEncPath - {1}", _moving, failedEncPath));
	}

	private void GoToDestination()
	{
		_playerIcon.enabled = true;
		StartCoroutine(GoToDestinationAnim());		
	}

	/// <summary>
	/// Moves the player icon along _curPath, then sets the destination as the current location and
	/// resets the counter and step target. The map and buttons stay blocked for the whole
	/// animation.
	/// </summary>
	private System.Collections.IEnumerator GoToDestinationAnim()
	{
		GUIController.Instance.SCounterPanel.BlockMap();
		GUIController.Instance.SetNotesAndProfileButtonsEnabled(false);
		travelAnimRunning = true;

		// OnDestinationReached sets this Lua flag when a booster ride arrives, which chooses the
		// panel's sound over the icon's.
		bool useHorseSound = DialogueLua.GetVariable("goOnHorseSnd").AsBool;
		AudioSource audioSource = useHorseSound ?
			GUIController.Instance.SCounterPanel.GetComponent<AudioSource>() :
			_playerIcon.GetComponent<AudioSource>();

		if (audioSource != null)
			audioSource.Play();

		float[] distancesPerPathNode = _s_instance._distancesPerPathNode;
		float curStep = 0f;
		float totalSteps = distancesPerPathNode[distancesPerPathNode.Length - 1];
		int curPathNode = 0;

		// Advances 2.5 × distanceMultiplier distance units every 0.03 s until the full path length
		// is covered.
		while (curStep < totalSteps)
		{
			// Moves to the segment that holds curStep; a step exactly on a node stays on the
			// earlier segment.
			while (distancesPerPathNode[curPathNode + 1] < curStep)
				curPathNode++;

			float curNodeDistance = distancesPerPathNode[curPathNode];
			float nextNodeDistance = distancesPerPathNode[curPathNode + 1];

			// Each segment gets an equal share of the 0..1 path parameter. For nodes [0,10,22] and
			// curStep 16: 1/2 + 6/(12×2) = 0.75.
			float iTweenAnimPos = curPathNode / ((float)distancesPerPathNode.Length - 1) + (curStep - curNodeDistance) / ((nextNodeDistance - curNodeDistance) * (distancesPerPathNode.Length - 1));

			iTween.PutOnPath(_s_instance._playerIcon.gameObject, _s_instance._curPath.linePositions, iTweenAnimPos);

            yield return new WaitForSeconds(0.03f);
			curStep += 2.5f * GameController.Instance.distanceMultiplier;
		}
		// Arrival clears the step target before SetPlayerLocation, whose completion script check
		// uses _destinationLocation and _curPath.
		_s_instance._pedometer.SetCounterValue(0);
		_s_instance._destinationStep = -1;
		_s_instance.SetPlayerLocation(_destinationLocation);

		if (audioSource != null)
			audioSource.Stop();

		travelAnimRunning = false;
		GUIController.Instance.SCounterPanel.UnblockMap();
		GUIController.Instance.SetNotesAndProfileButtonsEnabled(true);

		GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
		_s_instance.SetupStepCounterPanel(true);
	}

	/// <summary>
	/// Opens the destination's conversation and clears the selection only if the conversation
	/// starts.
	/// </summary>
	void EnterLocation()
	{	
		if (!GameController.Instance.GoToLocationConversation(_destinationLocation.name))
			return;
		
		SetDestinationLocation(null);
		UpdateMapView();
		GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Test steps need three calls during a walk; see _remainingTapsToActivatedTestSteps.
	/// </summary>
	public void ActivateTestSteps()
    {
		if (_moving)
		   _remainingTapsToActivatedTestSteps--;
    }

	/// <summary>
	/// Pedometer update callback set in Start: it refreshes the booster and saves.
	/// </summary>
	void UpdateBoosterAndSaveSteps()
    {
		GUIController.Instance.SCounterPanel.UpdateBooster();
		GameController.Instance.Save();
	}

	/// <summary>
	/// Returns the steps still needed, clamped at 0, after adding steps earned by elapsed time.
	/// Only whole steps are added, and the tick moves forward by exactly their time, so fractions
	/// carry over: at 0.5 steps/s, 7 s gives 3 steps and the tick advances 6 s.
	/// </summary>
	private int UpdateStepCounterPanelCounter()
	{
		int availableSteps = _pedometer.StepCounter;
		// The tick value 1 marks a time-based walk without a clock, so no time is converted.
		if (IsTimedBasedUnlockOn && _lastTimeProcessingTick != 1)
		{
			long curTime = System.DateTime.Now.Ticks;
			long elapsedTime = curTime - _lastTimeProcessingTick;
			// There are 10,000,000 ticks per second; partial seconds are dropped until the next
			// call.
			long elapsedSeconds = elapsedTime / 10000000;
			float accumStepsFromLastTick = elapsedSeconds * GameController.Instance.stepsPerSecond;

			// Debug mode 3 speeds up time-based steps 50 times, and the tick conversion below
			// divides by the same factor.
			if (GetPedometerDebugMode() == 3)
				accumStepsFromLastTick *= 50;

			if (accumStepsFromLastTick >= 1)
			{
				int stepsToSum = (int)accumStepsFromLastTick;
				availableSteps += stepsToSum;

				_pedometer.SetCounterValue(availableSteps);
				double convertedSec = (double)stepsToSum / (GameController.Instance.stepsPerSecond * (GetPedometerDebugMode() == 3 ? 50 : 1));
				_lastTimeProcessingTick += (long)(convertedSec * 10000000);

				Debug.Log("[MapController] Time based counter advanced " + convertedSec + " secs, resulting in " + stepsToSum + " steps");
				GameController.Instance.Save();
			}			
		}

		int stepsRemaining = _destinationStep - availableSteps;
		if (stepsRemaining < 0)
			stepsRemaining = 0;

		GUIController.Instance.SCounterPanel.SetCounterValue(stepsRemaining, false);

		return stepsRemaining;
	}

	/// <summary>
	/// While walking, applies test steps and then checks in priority order: time-out while steps
	/// remain, then an encounter, then arrival, then a stopped pedometer in step walks.
	/// </summary>
	void Update () 
	{
		if (_moving)
		{
			if (_remainingTapsToActivatedTestSteps <= 0
				&& Input.anyKey && !IsTimedBasedUnlockOn)
			{
				_pedometer.RequestTestStep();
			}

			int stepsRemaining = UpdateStepCounterPanelCounter();
			if (GUIController.Instance.SCounterPanel.UpdateRemainingTime() == 0 && stepsRemaining > 0)
			{
				OnTimeExpired();
			}
			else if (_activeEncounter != null && _pedometer.StepCounter >= _encounterStep)
			{
				OnEncounterHappened();
			}
			else if (stepsRemaining == 0)
			{
				OnDestinationReached();
			}
			else if (!IsTimedBasedUnlockOn && _pedometer.IsDetectorStopped)
			{
				OnPedometerWasFoundStopped();
			}
		}
	}

	/// <summary>
	/// Shows the path's failure message, or a default one, then ends the walk with the panel on
	/// BY_TAP.
	/// </summary>
	private void OnTimeExpired()
	{
		if (_curPath.notifMsgForTimedFail.Length > 0)
		{
			NativeDialog.Instance.ShowMessage( GetLocalizedString(_curPath.notifTitleForTimedFail), 
				GetLocalizedString(_curPath.notifMsgForTimedFail), string.Empty, string.Empty);
		} else
        {
			NativeDialog.Instance.ShowMessage(ScriptLocalization.TimeOutTitle, ScriptLocalization.TimeOutText, string.Empty, string.Empty);
		}

		// _timeLimit is set to -1 before StopWalk, so the timer reset for plain timed runs is
		// skipped.
		if (_preEncounterPath != null)
		{
			GUIController.Instance.SCounterPanel.SetLateTimeLimit(-1);
			_timeLimit = -1;
			_curPath = _preEncounterPath;
			_preEncounterPath = null;
		}

		StopWalk();
		GUIController.Instance.SCounterPanel.ShowPanel(BY_TAP);

		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.PathTimeout,
			new System.Collections.Generic.Dictionary<string, object>
			{
				{ "usingBuiltInPedometer", Pedometer.Analytics_IsUsingBuiltInPedometer },
				{ "pathProgress", Analytics_PathProgress },
				{ "lastProgress", Analytics_LastProgress }
			});
	}

	/// <summary>
	/// Completes the current path. The counter is fixed at the target, a finished encounter path
	/// runs its own Lua script and hands back the original path, and the panel offers Enter with
	/// the route drawn.
	/// </summary>
	private void OnDestinationReached()
	{
		_pedometer.SetCounterValue(_destinationStep);
		_encounterAudioSource.PlayOneShot(doneSound);

		Handheld.Vibrate();

		MapPath reachedPath = _curPath;
		// Runs the encounter path's script here, because _curPath is switched back right after and
		// SetPlayerLocation will only see the original path.
		if (_preEncounterPath != null)
		{
			if (_curPath.luaScript != null && _curPath.luaScript.Length > 1)
			{
				Debug.Log("[MapController] Executing script on completion for SPECIAL ENCOUNTER path: " + _curPath.name);
				Lua.Run(_curPath.luaScript);
			}

			GUIController.Instance.SCounterPanel.SetLateTimeLimit(-1);
			_timeLimit = -1;
			_curPath = _preEncounterPath;
			_preEncounterPath = null;
		}

		// Moving means a walk or wait arrival; otherwise the arrival came from the booster
		// callback.
		if (_moving)
		{
			DialogueLua.SetVariable("goOnHorseSnd", false);
			StopWalk();
			GUIController.Instance.SCounterPanel.gameObject.SetActive(true);
			GameController.Instance.Save();

			// Arrivals are counted as waiting travels for BY_TIMEOUT walks and as walking travels
			// otherwise.
			if (_waitingTravel)
			{
				AnalyticsController.Instance.IncrementWaitTravels();

				AnalyticsController.Instance.CustomEvent(AnalyticsEvent.OnEventWait,
					new System.Collections.Generic.Dictionary<string, object>
					{
						{ "travelsByWaiting", AnalyticsController.Instance.Analytics_TravelsByWaiting },
						{ "lastProgress", Analytics_LastProgress }
					});				
			}
			else
			{
				AnalyticsController.Instance.IncrementWalkTravels();

				AnalyticsController.Instance.CustomEvent(AnalyticsEvent.PathFinish,
					new System.Collections.Generic.Dictionary<string, object>
					{
						{ "travelsByWalking", AnalyticsController.Instance.Analytics_TravelsByWalking },
						{ "usingBuiltInPedometer", Pedometer.Analytics_IsUsingBuiltInPedometer },
						{ "lastProgress", Analytics_LastProgress }
					});
			}
		}
		else
        {
			DialogueLua.SetVariable("goOnHorseSnd", true);
		}

		GUIController.Instance.SCounterPanel.SetMessageAndButton(_destinationLocation.GetDestinationTitle(), ScriptLocalization.EnterWord, 
				new StepCounterPanel.MainButtonDelegate(EnterLocation), true);

		SetPathRendererToPath(_curPath.linePositions);
		_pathRenderer.enabled = true;

		_timeBasedWalk = false;
		_waitingTravel = false;
		_boosterTravel = false;

		// The success message comes from the path actually completed, which may be the encounter
		// path.
		if (reachedPath.notifMsgForTimedSuccess.Length > 0)
		{
			NativeDialog.Instance.ShowMessage( GetLocalizedString(reachedPath.notifTitleForTimedSuccess), 
				GetLocalizedString(reachedPath.notifMsgForTimedSuccess), string.Empty, string.Empty);
		}
	}

	private void OnPedometerWasFoundStopped()
	{
		Debug.LogWarning("[MapController] Pedometer was found stopped! Stop walking...");

		StopWalk();

		AnalyticsController.Instance.CustomEvent(AnalyticsEvent.PathAbandon,
			new System.Collections.Generic.Dictionary<string, object>
			{
				{ "usingBuiltInPedometer", Pedometer.Analytics_IsUsingBuiltInPedometer },
				{ "pathProgress", Analytics_PathProgress },
				{ "lastProgress", Analytics_LastProgress }
			});
	}

	/// <summary>
	/// Stops travel at an encounter and shows the encounter panel. For saved data, analytics are
	/// not sent.
	/// </summary>
	private void OnEncounterHappened(bool isLoadingSavedData=false)
	{
		Debug.Log("[MapController] Encounter happened.");
		_hasEncounterJustHappened = true;
		_encounterAudioSource.Play();
		Handheld.Vibrate();
		
		TutorialController.Instance.TriggerTutorial("EncounterActivated");

		// When the encounter sits at the last step and the counter already reached the target, the
		// counter is pulled back one step so arrival is not detected before the encounter; for
		// example, 120 becomes 119.
		if (IsTimedBasedUnlockOn || !_moving)
		{
			// Special case: encounter happens at the last step, when loading stop and fix the steps and path to its end
			if (_encounterStep == _destinationStep - 1 && _pedometer.StepCounter >= _destinationStep)
				_pedometer.SetCounterValue(_encounterStep);
		}
		
		if (_moving)
		{
			StopWalk();
			// Saving right after StopWalk stores the cleared clock tick.
			GameController.Instance.Save(); // to save time processing tick
		}

		if (_currentLocation != _destinationLocation)
		{	
			GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
			GUIController.Instance.SCounterPanel.SetMessageAndButton(ScriptLocalization.EncounterWord, ScriptLocalization.EnterWord,
				new StepCounterPanel.MainButtonDelegate(GoToEncounter), false, ScriptLocalization.ActiveEncounter);

			GUIController.Instance.SCounterPanel.gameObject.SetActive(true);
		}

		if (!isLoadingSavedData)
		{
			AnalyticsController.Instance.CustomEvent(_onBoosterAnim ? AnalyticsEvent.OnBoosterEvent : AnalyticsEvent.OnPathEvent,
				new System.Collections.Generic.Dictionary<string, object>
				{
					{ "encounterConvId", _activeEncounter.conversationID },
					{ "pathProgress", Analytics_PathProgress },
					{ "lastProgress", Analytics_LastProgress }
				});
		}

		GUIController.Instance.SetNotesAndProfileButtonsEnabled(false);
	}

	/// <summary>
	/// Opens the encounter conversation. The encounter's timed path is passed through Lua to
	/// OnMapEnabled, and the encounter is cleared first so that method sees no active encounter.
	/// </summary>
	private void GoToEncounter()
	{
        if (_activeEncounter.timedPathToActive.Length > 0)
        {
            DialogueLua.SetVariable("encounterTimedPath", _activeEncounter.timedPathToActive);
        }

		int convId = _activeEncounter.conversationID;
		_activeEncounter = null;
		GameController.Instance.GoToConversation(convId, -1f);

		_encounterAudioSource.Stop();

		// Outside a booster ride, the panel counter is reset to the full path with no time limit.
		if (!_onBoosterAnim)
		{
			GUIController.Instance.SCounterPanel.SetCounterInitialValue(_destinationStep, -1);
			UpdateStepCounterPanelCounter();
		}

		SetupStepCounterPanel(false);
		GUIController.Instance.SCounterPanel.gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds the save record read back by LoadSavedMapData. A time-based walk without a clock
	/// (tick 1) is saved as having no walk at all.
	/// </summary>
	public SavedMapData GetMapData()
	{
		SavedMapData mapData = new SavedMapData(true);

		mapData.activeLocationKey = _currentLocation.name;
		int stepsToSave = _pedometer.StepCounter;

		if (_lastTimeProcessingTick != 1)
		{
			// Steps are kept for untimed paths, encounter timed paths and finished paths; an
			// unfinished plain timed run is saved as 0 and restarts.
			if ((_timeLimit <= 0 || _preEncounterPath != null || (_destinationStep > 0 && stepsToSave >= _destinationStep)) && stepsToSave >= 0)
				mapData.steps = stepsToSave;
			else
				mapData.steps = 0;

			// A walk in progress is saved negated, with 0 written as -1 so the flag survives; for
			// example, 35 becomes -35.
			if (_moving)
				mapData.steps = mapData.steps > 0 ? -mapData.steps : -1;

			mapData.destinationLocationKey = _destinationLocation != null ? _destinationLocation.name : string.Empty;

			// The current encounter step is saved only when sitting exactly on an encounter at the
			// last step; otherwise the original step is saved.
			mapData.encounterStep = (stepsToSave == _destinationStep - 1) && (stepsToSave == _encounterStep) ? 
					_encounterStep : _originalEncounterStep;

			mapData.encounterConvId = _activeEncounter != null ? _activeEncounter.conversationID : -1;

			mapData.lastTimeProcessingTick = _lastTimeProcessingTick;
		}
		else
        {
			mapData.steps = 0;
			mapData.destinationLocationKey = string.Empty;
			mapData.encounterStep = -1;
			mapData.encounterConvId = -1;
			mapData.lastTimeProcessingTick = -1;
		}

		return mapData;
	}

	void SetPathRendererToPath(Vector3[] pathPoints)
    {
		_pathRenderer.positionCount = pathPoints.Length;
		_pathRenderer.SetPositions(pathPoints);
	}

	/// <summary>
	/// Treats a string that starts with '$' as a localization key: "$ Key " looks up "Key". Any
	/// other string, including null or empty, is logged and returned unchanged.
	/// </summary>
	string GetLocalizedString(string str)
    {
		if (str == null || str.Length == 0 || str[0] != '$')
        {
			Debug.LogError("[MapController] Missing localized version of: " + str);
			return str;
		}
		else
        {
			return ScriptLocalization.Get(str.Substring(1).Trim(), true, 0, true, false, null, null);
		}
	}
}
