// The case prefabs: case 1's map (locations, paths, encounters), the hidden-object scenes in 2D and AR, and the tutorials.
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.XR.iOS;

public static partial class Scenes
{
	public static bool ARSupported; // the device has ARKit (set by the start before the scenes load)
	public const string CaseMap = "Case1/CaseMap", PathSegment = "Map/PathSegment", House = "Case1/hog/House", RotateCamera = "Case1/hog/RotateCamera";
	const float MapScale = 0.25f; // the tables are in map-image pixels, the map in world units

	// Case 1's places (map position; NewspaperBoy, Police and Morgue are free, the others behind the full-game gate).
	public static readonly (string name, string title, string street, Vector2 pos)[] Places =
	{
		("START", "Home", "Baker Street", new Vector2(0, 0)),
		("NewspaperBoy", "Newspaper Boy", "Fleet Street", new Vector2(300, 200)),
		("Police", "Police Station", "Whitehall", new Vector2(-350, 250)),
		("Morgue", "Morgue", "Mortimer Street", new Vector2(400, -300)),
		("CrimeScene", "Crime Scene", "Dock Lane", new Vector2(-300, -350)),
		("Church", "St. Mary's Church", "Church Row", new Vector2(-700, 500)),
	};

	// Paths ORIGIN_DEST through their corner points; the reversed ones are made by MapController.
	public static readonly (string name, Vector2[] points)[] Paths =
	{
		("START_NewspaperBoy", new[] { new Vector2(0, 0), new Vector2(300, 0), new Vector2(300, 200) }),
		("START_Police", new[] { new Vector2(0, 0), new Vector2(0, 250), new Vector2(-350, 250) }),
		("NewspaperBoy_Police", new[] { new Vector2(300, 200), new Vector2(300, 250), new Vector2(0, 250), new Vector2(-350, 250) }),
		("Police_Morgue", new[] { new Vector2(-350, 250), new Vector2(0, 250), new Vector2(0, 0), new Vector2(400, 0), new Vector2(400, -300) }),
		("START_Morgue", new[] { new Vector2(0, 0), new Vector2(400, 0), new Vector2(400, -300) }),
		("Morgue_CrimeScene", new[] { new Vector2(400, -300), new Vector2(400, -350), new Vector2(-300, -350) }),
		("Police_Church", new[] { new Vector2(-350, 250), new Vector2(-700, 250), new Vector2(-700, 500) }),
		(Detour, new[] { new Vector2(180, 0), new Vector2(180, -300), new Vector2(400, -300) }),
	};

	// Overseen's timed detour: after the butcher by the back streets, as long as the rest of Police_Morgue; in time
	// (3 minutes) Doctor Hale is glad of the haste. Not named ORIGIN_DEST, so no place offers it.
	public const string Detour = "Police_Morgue_Detour";

	// Encounters: conversation id, text term, the path and share of it where it happens (while Lua encounter_<name> is true),
	// the timed path it sends the player on.
	public static readonly (string name, int conversationID, string text, string path, float at, string detour)[] Encounters =
	{
		("Chase", 30, "$Encounter_c1_Chase", "START_Police", 0.5f, ""),
		("Graffity", 31, "$Encounter_c1_Graffity", "NewspaperBoy_Police", 0.4f, ""),
		("Overseen", 32, "$Encounter_c1_Overseen", "Police_Morgue", 0.6f, Detour),
	};

	public static readonly string[] HogScenes = { "CrimeScene", "Morgue" };
	public static readonly (int id, string name)[] HogItems = { (1, "Evidence1"), (2, "Evidence2"), (3, "Evidence3") };
	// Each scene hides its own evidence: the Morgue's ids 1-3, the crime scene's 4-6.
	static int HogIdOffset(string scene) { return scene == "CrimeScene" ? 3 : 0; }

	static void RegisterCasePrefabs()
	{
		Host.RegisterPrefab(PathSegment, () => { GameObject g = Go("PathSegment"); C<LineRenderer>(g).positionCount = 2; return g; });
		Host.RegisterPrefab(CaseMap, BuildCaseMap);
		Host.RegisterPrefab(House, () => { GameObject g = Go("House"); C<MeshRenderer>(g); return g; });
		// The 2D scenes' look-around camera: a finger's drag turns it.
		Host.RegisterPrefab(RotateCamera, () => { GameObject g = Go("RotateCamera"); C<Camera>(g); C<SmoothMouseLook>(g); return g; });
		foreach (string h in HogScenes)
		{
			string hog = h;
			Host.RegisterPrefab("Case1/hog/" + hog, () => BuildHog2D(hog));
			Host.RegisterPrefab("Case1/hog/" + hog + "AR", () => BuildHogAR(hog));
		}
		foreach (var t in Tutorials)
		{
			string n = t.prefab;
			Host.RegisterPrefab("Tutorials/" + n, () => BuildTutorial(n));
		}
	}

	static void BuildGameController(GameObject g)
	{
		// ARKit as the device has it (the start's --ar): "Both" scene modes play the AR hidden-object scenes, else the 2D ones.
		Set(C<GameController>(g), "stepsPerSecond", 2f, "distanceMultiplier", 0.8f, "_isARSupported", ARSupported);
		Set(C<LocalizationHandler>(Go("LocalizationHandler")), "FirstCaseToSync", 1, "LastCaseToSync", 1);
	}

	static void BuildCameraZoomPinch(CameraZoomPinch z, Camera cam)
	{
		z.mapCamera = cam;
		cam.orthographicSize = 100;
		z.minOrthoSize = 40;
		z.maxOrthoSize = 256;
		z.maxTapMove = 20;
	}

	static void BuildProfileScreen(ProfileScreen p, Text rank, GameObject stars)
	{
		Set(p, "_rankLabelText", rank, "_rankStarImages", stars.GetComponentsInChildren<Image>(true));
	}

	static EvidenceScreen BuildEvidenceScreen(GameObject root, GUIController gui)
	{
		GameObject g = UI("EvidenceScreen", root, false);
		GameObject list = UI("SearchList", g);
		GameObject row = UI("SearchListItem", list);
		SearchingItemInList it = C<SearchingItemInList>(row);
		it.txt = Txt(row, "ItemText");
		it.checkedImg = Img(row, "CheckedImage", "UI/CheckMark");
		Btn(g, "RestartSceneButton", gui, "RestartScene", null, "Restart");
		return Set(C<EvidenceScreen>(g), "_searchList", list, "_listItemTemplate", it, "_delayBeforeNextConversation", 1f);
	}

	// ---- the case map ----
	static GameObject BuildCaseMap()
	{
		GameObject root = Go("CaseMap1");
		GameObject locs = Go("Locations", root);
		foreach (var p in Places)
		{
			GameObject l = Go(p.name, locs);
			l.transform.localPosition = new Vector3(p.pos.x, p.pos.y, 0) * MapScale;
			C<SpriteRenderer>(l).sprite = Spr("Map/Geotag", 64, 64, 4);
			C<BoxCollider2D>(l).size = new Vector2(16, 16);
			Set(C<Location>(l), "_locationNameText", Tmp(l, "LocationName", p.title, 40), "_streetNameText", Tmp(l, "StreetName", p.street, -40),
				"_emptyGeotag", Sr(l, "EmptyGeotag", "Map/EmptyGeotag"), "_amberEffect", Sr(l, "AmberEffect", "Map/Amber"));
		}

		GameObject paths = Go("Paths", root);
		C<MapPathGroup>(paths).pathSegmentPrefab = Resources.Load<GameObject>(PathSegment);
		foreach (var p in Paths)
		{
			MapPath mp = C<MapPath>(Go(p.name, paths));
			mp.linePositions = new Vector3[p.points.Length];
			for (int i = 0; i < p.points.Length; i++) mp.linePositions[i] = p.points[i] * MapScale;
			if (p.name == Detour) { mp.timeLimit = 180; mp.luaScript = "Variable[\"Hale_Favour\"] = Variable[\"Hale_Favour\"] + 1"; }
			// One segment per straight run, named by its ends as the editor names them (shared runs share a name).
			for (int i = 0; i + 1 < p.points.Length; i++)
			{
				Vector2 a = p.points[i] * MapScale, b = p.points[i + 1] * MapScale;
				Vector2 s = a.x == b.x ? (a.y > b.y ? b : a) : (a.x > b.x ? b : a), e = s == a ? b : a;
				LineRenderer lr = C<LineRenderer>(Go(string.Format("s{0}_{1}__{2}_{3}", (int)s.x, (int)s.y, (int)e.x, (int)e.y), mp.gameObject));
				lr.positionCount = 2;
				lr.SetPosition(0, a);
				lr.SetPosition(1, b);
			}
		}

		GameObject encs = Go("Encounters", root);
		foreach (var e in Encounters)
		{
			Encounter enc = C<Encounter>(Go("Encounter_" + e.name, encs));
			enc.paths = new[] { e.path };
			enc.pathPosition = e.at;
			enc.luaCondition = "Variable[\"encounter_" + e.name + "\"] == true";
			enc.conversationID = e.conversationID;
			enc.text = e.text;
			enc.notOnBooster = false;
			enc.timedPathToActive = e.detour;
		}
		return root;
	}

	static TMPro.TextMeshPro Tmp(GameObject parent, string name, string text, float y)
	{
		GameObject g = Go(name, parent);
		g.transform.localPosition = new Vector3(0, y * MapScale, 0);
		TMPro.TextMeshPro t = C<TMPro.TextMeshPro>(g);
		t.text = text;
		return t;
	}

	static SpriteRenderer Sr(GameObject parent, string name, string sprite)
	{
		SpriteRenderer r = C<SpriteRenderer>(Go(name, parent));
		r.sprite = Spr(sprite, 64, 64, 4);
		return r;
	}

	// ---- hidden-object scenes ----
	static GameObject BuildHog2D(string name)
	{
		GameObject root = UI("HOG_" + name);
		SearchingScreen ss = C<SearchingScreen>(root);
		Canvas cv = C<Canvas>(root);
		GameObject pad = UI("iPadUI", root), phone = UI("PhoneUI", root);
		foreach (GameObject ui in new[] { pad, phone })
			Img(ui, "SceneImage", "Case1/hog/" + name + "Image");
		foreach (var it in HogItems)
		{
			Image img = Img(root, it.name, "Case1/evidence/Evidence" + (it.id + HogIdOffset(name)));
			SearchingItem si = C<SearchingItem>(img.gameObject);
			si.id = it.id + HogIdOffset(name);
			C<Rigidbody>(img.gameObject); // the scene opens with the first item brought into the camera's view, held at that height
		}
		ClickableObject drawer = C<ClickableObject>(Img(root, "Drawer", "Case1/hog/Drawer").gameObject);
		drawer.InitialState = false;
		AnimatorMediator relay = C<AnimatorMediator>(drawer.gameObject); // the drawer's clicks set its animator's triggers
		relay.animator = C<Animator>(drawer.gameObject);
		drawer.OnPositiveClick.AddPersistentListener(relay, "SetTrigger", "Open");
		drawer.OnNegativeClick.AddPersistentListener(relay, "SetTrigger", "Close");
		ss.UICanvas = cv;
		ss.InfoText = Txt(root, "InfoText", "Find the hidden evidence", null, false);
		ss.InteractableObjects = new[] { drawer };
		ss.ipadNonAR = pad;
		ss.defNonAr = phone;
		ss.isARKitScene = false;
		ss.RotateCamera = ss.RotateCameraAndroid = ss.RotateCameraIOS = Resources.Load<GameObject>(RotateCamera).GetComponent<Camera>();
		ss.CameraPosition = new Vector3(0, 1.6f, -5);
		return root;
	}

	static GameObject BuildHogAR(string name)
	{
		GameObject root = Go("HOG_" + name + "AR");
		SearchingScreen ss = C<SearchingScreen>(root);
		TimerAndClickCounter timer = C<TimerAndClickCounter>(root);
		SwitchEvidenceObject light = C<SwitchEvidenceObject>(root);
		EvidenceSpotlight spot = C<EvidenceSpotlight>(root);
		C<HogEventLog>(root);

		// The device camera: the AR session's hit tests cast from the main camera, held 1.5 m up looking down.
		GameObject camGo = Go("ARCamera", root);
		camGo.tag = "MainCamera";
		camGo.transform.localPosition = new Vector3(0, 1.5f, 0);
		camGo.transform.localRotation = Quaternion.Euler(30, 0, 0);
		Camera cam = C<Camera>(camGo);
		PostProcessingBehaviour tint = C<PostProcessingBehaviour>(camGo);
		// The camera follows its rig smoothly, looking at the floor; one finger pans the rig; houses stand around.
		GameObject rig = Go("CameraRig", root);
		rig.transform.localPosition = camGo.transform.localPosition;
		C<MoveToPoint>(rig);
		GameObject look = Go("LookAt", rig);
		look.transform.localPosition = new Vector3(0, -1.5f, 1.5f * Mathf.Sqrt(3));
		Set(C<DampenCameraMovement>(camGo), "target", rig.transform, "lookAt", look.transform);
		Set(C<CreateHouses>(root), "housePrefab", Resources.Load<GameObject>(House).transform, "worldSize", 20f, "count", 20);
		GameObject hit = Go("HitCubeParent", root);
		ARKitSpawnCube cube = C<ARKitSpawnCube>(hit);
		GameObject planes = Go("PlaneGenerator", root);
		cube.m_HitTransform = hit.transform;
		cube.ARKitplaneGenerator = planes;
		GameObject scene = Go("ARScene", root, false);
		GameObject ghost = Go("TransparentScene", root, false);
		C<SetToTransperant>(ghost);
		GameObject lightOff = Go("LightOffObjects", scene), lightOn = Go("LightOnObjects", scene, false);
		GameObject[] picks = new GameObject[HogItems.Length];
		GameObject pickups = Go("PickupTemplates", spot.gameObject, false); // active templates: the spotlight shows an active copy
		for (int i = 0; i < HogItems.Length; i++)
		{
			GameObject it = Go(HogItems[i].name, i == HogItems.Length - 1 ? lightOn : lightOff);
			C<MeshRenderer>(it);
			C<BoxCollider>(it);
			C<Rigidbody>(it);
			Set(C<FloatingTransform>(it), "DisableOnAwake", false, "UpAmplitude", 5f, "UpSpeed", 2f);
			SearchingItem si = C<SearchingItem>(it);
			si.id = HogItems[i].id + HogIdOffset(name);
			si.evidencePickupObject = picks[i] = Go(HogItems[i].name + "Pickup", pickups);
			C<BoxCollider>(picks[i]); // the spotlight sizes the copy by it
			if (i < HogItems.Length - 1)
				continue;
			// The item only the blue light shows: once found, the light stops swapping.
			HideObjectOnClick hide = C<HideObjectOnClick>(it);
			hide.objectsToHide = new Renderer[] { it.GetComponent<MeshRenderer>() };
			hide.evidenceSwith = light;
			si.hideObjectOnClick = hide;
		}
		GameObject door = Shape("Door", scene);
		C<BoxCollider>(door);
		DoorOpenScript ds = C<DoorOpenScript>(door);
		ds.target = door.transform;
		ds.doorOpenSound = Audio(door, "Sounds/DoorOpen");
		ds.doorCloseSound = Audio(Go("DoorClose", door), "Sounds/DoorClose");
		ds.timerAndClickCounter = timer;
		GameObject cabinet = Shape("Cabinet", scene);
		C<BoxCollider>(cabinet);
		Animator cabinetAnim = C<Animator>(cabinet);
		cabinetAnim.AddEvent("Open", "NextAnimtionTrigger", 1f); // the opening clip's event: the content's animation follows it
		Set(C<AnimationTriggerOnClick>(cabinet), "animator", cabinetAnim, "onEndAnimation", C<Animator>(Go("CabinetContent", cabinet)),
			"timerAndClickCounter", timer, "soundOnStart", Audio(cabinet, "Sounds/DoorOpen"));
		// The placement preview: the scene's shapes, made see-through when it shows.
		foreach (GameObject s in new[] { door, cabinet })
			Shape(s.name, ghost).transform.localPosition = s.transform.localPosition;
		// The blue light lies in the scene to be found once the round runs: a tap switches it on, with its first-pickup prompt.
		GameObject pickup = Shape("BlueLight", scene);
		C<BoxCollider>(pickup);
		ClickableObject lightPickup = C<ClickableObject>(pickup);
		lightPickup.active = false;
		lightPickup.OnClick.AddPersistentListener(light, "ChangeSwitchState", true);
		lightPickup.OnClick.AddPersistentListener(light, "ShowPrompt");
		lightPickup.OnClick.AddPersistentListener(root.GetComponent<HogEventLog>(), "BlueLightCollected");
		lightPickup.OnClick.AddPersistentListener(pickup, "SetActive", false);

		ARKitSceneSpawnOnTouch spawn = C<ARKitSceneSpawnOnTouch>(root);
		spawn.scene = scene;
		spawn.transparentScene = ghost;
		spawn.planesGenerator = C<UnityARGeneratePlane>(planes);
		spawn.hitControl = cube;
		spawn.ScanWaitMinTime = 5f;

		// HogUIPicker hands the phone (0) or tablet (1) controls to the timer, the light switch and the spawner.
		HogUIPicker pick = C<HogUIPicker>(root);
		GameObject canvas = UI("HogCanvas", root);
		C<Canvas>(canvas);
		GameObject[] uis = { UI("RegularUI", canvas), UI("iPadUI", canvas) };
		pick.regularUiRoot = uis[0];
		pick.ipadUiRoot = uis[1];
		pick._timerCounter = timer;
		pick._evidenceSwitch = light;
		pick._arkitSpawner = spawn;
		int n = 2;
		pick._info = new Text[n]; pick._arkitSpawn1 = new GameObject[n]; pick._arkitSpawn2 = new GameObject[n];
		pick._positioning = new GameObject[n]; pick._lightButton = new GameObject[n]; pick._lightOnIndicator = new GlowingAnim[n];
		pick._viewBlocker = new GameObject[n]; pick._runningCtrls = new GameObject[n]; pick._fail = new GameObject[n];
		pick._final = new GameObject[n]; pick._results = new Text[n]; pick._lightPickupPrompt = new GameObject[n];
		for (int i = 0; i < n; i++)
		{
			GameObject u = uis[i];
			pick._info[i] = Txt(u, "InfoText", "Move the phone to find a surface");
			Set(C<FadeAnimation>(pick._info[i].gameObject), "textMode", true, "activate", true, "screenDuration", 3f, "prefab", pick._info[i].gameObject);
			pick._arkitSpawn1[i] = Txt(u, "ScanExplanation", "Scanning the floor...").gameObject;
			pick._arkitSpawn2[i] = Txt(u, "TapToPlace", "Tap to place the scene", null, false).gameObject;
			GameObject pos = pick._positioning[i] = UI("Positioning", u, false);
			Btn(pos, "ScaleUpButton", null, null, null, "+");
			Btn(pos, "ScaleDownButton", null, null, null, "-");
			On(On(Btn(pos, "StartHogButton", timer, "StartTimerAndClickCounter", null, "Start"), ss, "StartARKitScene"), root.GetComponent<HogEventLog>(), "OnStartPressed");
			GameObject run = pick._runningCtrls[i] = UI("RunningControls", u, false);
			Button lb = Btn(run, "LightButton", light, "EnableLightForDuration", null, "Blue light", null, false);
			On(lb, root.GetComponent<HogEventLog>(), "LightButtonTapped");
			pick._lightButton[i] = lb.gameObject;
			// Beside the running controls, which the round's end hides before the light goes off; the light switch fades it.
			Image on = Img(u, "LightOnIndicator", "UI/LightOn", false);
			on.color = new Color(1, 1, 1, 0);
			pick._lightOnIndicator[i] = Glow(on.gameObject);
			pick._lightOnIndicator[i].ExecuteOnEnable = false;
			pick._viewBlocker[i] = Img(u, "ViewBlocker", null, false).gameObject;
			GameObject fail = pick._fail[i] = UI("FailScreen", u, false);
			pick._results[i] = Txt(fail, "ResultText");
			Btn(fail, "RestartHogButton", ss, "RestartScene", null, "Try again");
			GameObject fin = pick._final[i] = UI("FinalStats", u, false);
			Txt(fin, "FinalText", "Round over");
			pick._lightPickupPrompt[i] = Txt(u, "LightPickupPrompt", "You found a blue light! Tap it to reveal hidden traces.", null, false).gameObject;
			// The layout's prompt (the one HogUIPicker gives the switch) shows on the pickup, until the light is first used.
			lightPickup.OnClick.AddPersistentListener(pick._lightPickupPrompt[i], "SetActive", true);
			On(lb, pick._lightPickupPrompt[i], "SetActive", false);
		}
		pick._reg_timers = new[] { Txt(pick._runningCtrls[0], "TimerText") };
		pick._reg_tapCounters = new[] { Txt(pick._runningCtrls[0], "TapCounterText") };
		pick._ipad_timers = new[] { Txt(pick._runningCtrls[1], "TimerText") };
		pick._ipad_tapCounters = new[] { Txt(pick._runningCtrls[1], "TapCounterText") };
		ScaleUpDownController scale = C<ScaleUpDownController>(root);
		Set(scale, "minScale", 0.5f, "maxScale", 2f, "scaleIncrease", 0.1f, "scene", scene.transform, "pointLight", C<Light>(Go("PointLight", scene)),
			"lighScaleIncrease", 0.1f, "minLightScale", 0.5f, "maxLightScale", 2f);
		foreach (GameObject pos in pick._positioning)
		{
			On(pos.transform.Find("ScaleUpButton").GetComponent<Button>(), scale, "ScaleUp");
			On(pos.transform.Find("ScaleDownButton").GetComponent<Button>(), scale, "ScaleDown");
		}

		timer.timeLimit = 60;
		timer.clickCount = 7;
		timer.searchingScreen = ss;
		timer.hog = name == "Morgue" ? TimerAndClickCounter.HOGs.HOG_MORGUE : TimerAndClickCounter.HOGs.HOG_CRIME_SCENE;
		light.onLightOffObject = lightOff;
		light.onLightOnObject = lightOn;
		light.blueTint = tint;
		light.lightAudioSrc = Audio(Go("LightSound", root), "Sounds/BlueLight");
		light.arkitCamera = cam;
		light.framesToPrewarm = 2;
		light.fakeRenderTextureForPrewarm = new RenderTexture(16, 16, 0);
		light.switchEnabledOnStart = false;
		light.lighOnDuration = 5;
		spot.arkitCamera = cam;
		spot.rotator = Go("Rotator", spot.gameObject).transform;
		spot.obj1 = picks[0];
		spot.obj2 = picks[1];
		spot.obj3 = picks[2];
		ss.isARKitScene = true;
		ss.ARKitCamera = cam;
		ss.ARKitScene = scene;
		ss.RotateCamera = ss.RotateCameraAndroid = ss.RotateCameraIOS = cam;
		ss.timerAndClickCounter = timer;
		ss.blueLight = light;
		ss.evdSpotlight = spot;
		ss.InfoText = pick._info[0];
		ss.UICanvas = canvas.GetComponent<Canvas>();
		ss.InteractableObjects = new[] { lightPickup };
		return root;
	}

	// A shape of the scene: a mesh with its material.
	static GameObject Shape(string name, GameObject parent)
	{
		GameObject g = Go(name, parent);
		C<MeshRenderer>(g).materials = new[] { new Material(Shader.Find("Standard")) };
		return g;
	}

	static GlowingAnim Glow(GameObject g)
	{
		GlowingAnim a = C<GlowingAnim>(g);
		a.applyOnImageColor = true;
		return a;
	}

	// ---- tutorials: a note with its text term and a close button ----
	// Trigger name -> tutorial prefab (Walking and WalkingBooster are shown by TutorialController a moment later).
	public static readonly (string trigger, string prefab)[] Tutorials =
	{
		("MapOpened", "MapOpened"), ("WalkingActivated", "Walking"), ("WalkingSelected", "WalkingSelected"), ("TimeActivated", "TimeActivated"),
		("FirstTaskActivated", "FirstTaskActivated"), ("TaskCompleted", "TaskCompleted"), ("TaskNotepadOpened", "TaskNotepadOpened"),
		("EvidenceListOpened", "EvidenceListOpened"), ("EvidenceItemOpened", "EvidenceItemOpened"), ("ProfileScreenOpened", "ProfileScreenOpened"),
		("EncounterActivated", "EncounterActivated"), ("WalkingBoosterActivated", "WalkingBooster"), ("OnRideBoosterActivated", "OnRideBoosterActivated"),
		("InfiniteBoosterActivated", "InfiniteBoosterActivated"), ("HogStarted", "HogStarted"), ("HogLightPickedUp", "HogLightPickedUp"),
		("EvidencePickedUp", "EvidencePickedUp"), ("FakeClueTapped", "FakeClueTapped"), ("InterrogationOpened", "InterrogationOpened"),
	};

	static GameObject BuildTutorial(string name)
	{
		GameObject g = UI("Tutorial_" + name);
		Img(g, "TutorialBackground", "Tutorials/Background");
		Txt(g, "TutorialText", name, "Tutorial_" + name);
		Button close = Btn(g, "TutorialCloseButton", null, null, null, "OK", "OkWord");
		On(close, C<ToggleObject>(close.gameObject), "Toggle");
		close.GetComponent<ToggleObject>().target = g;
		return g;
	}
}
