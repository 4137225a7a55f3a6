// The main scene and its GUI prefabs (phone and tablet).
using I2.Loc;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
	/// <summary>
	/// Builds the main scene in a fixed order. The map comes before the clouds and the UI chooser
	/// because both use it and look up its children MapImage and MapCamera. _facebook must hold the
	/// FacebookManager before BuildStepCounter wires its share button to it.
	/// </summary>
	static void BuildMainScene()
	{
		GameObject gc = Go("GameController");
		Audio(gc);
		BuildGameController(gc);
		C<AnalyticsController>(Go("AnalyticsController"));
		// The build's case database is the dialogue system's initial one: case selection reads its variables before a case loads.
		GameObject dm = Go("DialogueManager");
		C<DatabaseEventCatcher>(dm);
		C<DialogueManager>(dm).initialDatabase = Resources.Load<DialogueDatabase>("Case1/CaseDB");
		BuildTutorialController();
		BuildSceneController();
		MapController map = BuildMap();
		_facebook = C<FacebookManager>(Go("FacebookManager"));
		C<ReviewRequestExtras>(Go("ReviewRequestExtras"));

		GameObject clouds = Go("Clouds");
		MovingClouds mc = C<MovingClouds>(clouds);
		mc.mapImage = map.transform.Find("MapImage");
		mc.clouds = Go("CloudSprites", clouds);
		// Four clouds on a diagonal: i = 0 to 3 gives local x -150, -50, 50, 150 and y 75, 25,
		// -25, -75, all at z -10 under CloudSprites.
		for (int i = 0; i < 4; i++)
		{
			GameObject cl = Go("Cloud" + i, mc.clouds);
			C<SpriteRenderer>(cl).sprite = Spr("Map/Cloud", 256, 128, 4);
			cl.transform.localPosition = new Vector3(-150 + 100 * i, 75 - 50 * i, -10);
			C<Billboard>(cl).TargetTransform = map.transform.Find("MapCamera"); // the clouds face the map camera
		}

		GameObject guiRoot = UI("GUIRoot", null, false);
		C<Canvas>(guiRoot);
		IosUiSupport ui = C<IosUiSupport>(Go("UIChooser"));
		ui.root = guiRoot;
		// iOS and Android get the same phone prefab and the same tablet prefab, so only the
		// phone-or-tablet choice differs; Commands.Show reports it through IsDeviceTablet.
		ui.ios_phone_gui = ui.android_phone_gui = PhoneGui;
		ui.ios_tablet_gui = ui.android_tablet_gui = TabletGui;
		ui.map = map;
		ui.gameCtrlr = gc.GetComponent<GameController>();
		ui.clouds = clouds;
	}

	static void BuildTutorialController()
	{
		GameObject g = UI("TutorialController");
		// Sorting order 10 draws the tutorial canvas over canvases with a lower order.
		C<Canvas>(g).sortingOrder = 10;
		TutorialController t = C<TutorialController>(g);
		// trigger[i] shows the prefab Tutorials/tutorial[i] once (case 1); case 2 has the same set.
		var ev = new Events[Tutorials.Length];
		var names = new string[Tutorials.Length];
		for (int i = 0; i < Tutorials.Length; i++)
		{
			// Each trigger string must be a name in Events. Otherwise Enum.Parse throws and the
			// exception leaves this method.
			ev[i] = (Events)System.Enum.Parse(typeof(Events), Tutorials[i].trigger);
			names[i] = Tutorials[i].prefab;
		}
		// Both fields of each pair get the same array instance, so a change made through tutorial
		// also shows through tutorial2, and likewise for trigger.
		t.tutorial = t.tutorial2 = names;
		t.trigger = t.trigger2 = ev;
	}

	static void BuildSceneController()
	{
		GameObject g = Go("SceneController");
		Audio(g, null, true);
		SceneController sc = C<SceneController>(g);
		sc.sceneCanvas = Add<Canvas>("SceneCanvas", g); // active at load, so the skins start; GUIController hides it
		GameObject cv = sc.sceneCanvas.gameObject;
		sc.backImage = Img(cv, "BackImage");
		sc.backExpression = Img(cv, "BackExpression", null, false);
		sc.parallaxImage = Img(cv, "ParallaxImage", null, false);
		sc.parallaxFront = Img(cv, "ParallaxFront", null, false);
		sc.parallaxExpression = Img(cv, "ParallaxExpression", null, false);
		sc.npcStatusBar = Add<RawImage>("NPCStatusBar", cv, false);
		sc.regularSkin = Skin(cv, "RegularSkin", true);
		sc.narrativeSkin = Skin(cv, "NarrativeSkin", false);
		sc.imageNarrativeSkin = Skin(cv, "ImageNarrativeSkin", false);
		sc.ExpressionFadeDuration = 0.5f;
	}

	// A dialogue UI skin. The regular one reports the chosen response and is the scrolling content of a root ScrollRect
	// (DialogueScroll): its ScrollableDialogueContent, which SceneController finds on the skin, moves it until its end
	// (ReferencePos) sits at the lower edge of a fixed marker outside it (ReferenceTop), so the history scrolls up.
	static GameObject Skin(GameObject parent, string name, bool scrolling)
	{
		// A non-scrolling skin is placed straight on the parent; a scrolling one sits inside its
		// own DialogueScroll object.
		GameObject scroll = scrolling ? UI("DialogueScroll", parent) : parent;
		GameObject g = UI(name, scroll, scrolling);
		UnityUIDialogueUI ui = C<UnityUIDialogueUI>(g);
		GameObject panel = UI("DialoguePanel", g);
		ui.dialoguePanel = panel;
		GameObject content = UI("Content", panel);
		Text prev = Txt(content, "PrevDialogueText");
		ui.npcNameText = Txt(content, "SpeakerName");
		ui.subtitleText = Txt(content, "DialogueText");
		GameObject responses = UI("Responses", content);
		ui.responsePanel = responses.transform;
		// The response template is a plain button wrapped in UnityUIResponseButton, whose label is
		// the button's Label child.
		Button tmpl = Btn(responses, "ResponseButton", null, null, null, "");
		ui.responseButtonTemplate = C<UnityUIResponseButton>(tmpl.gameObject);
		ui.responseButtonTemplate.button = tmpl;
		ui.responseButtonTemplate.label = tmpl.transform.Find("Label").GetComponent<Text>();
		ui.continueButton = Btn(panel, "ContinueButton", null, null, null, "Continue", "ContinueWord");
		// Narrative skins return here, with no ScrollRect, markers or ScrollableDialogueContent.
		if (!scrolling)
			return g;
		// Vertical only, and the skin itself is the content, so the whole dialogue history moves
		// as one.
		ScrollRect sr = C<ScrollRect>(scroll);
		sr.content = g.GetComponent<RectTransform>();
		sr.vertical = true;
		sr.horizontal = false;
		ScrollableDialogueContent sdc = C<ScrollableDialogueContent>(g);
		// A click on the template hands its own object to OnResponseSelected on the scrolling
		// component.
		On(tmpl, sdc, "OnResponseSelected", tmpl.gameObject);
		RectTransform end = UI("ReferencePos", g).GetComponent<RectTransform>(), top = UI("ReferenceTop", scroll).GetComponent<RectTransform>();
		// The end marker sits half the panel's height below the skin's centre; the top marker sits
		// 25 units above the scroll's centre.
		end.localPosition = new Vector3(0, -panel.GetComponent<RectTransform>().sizeDelta.y / 2, 0); // the skin's lower edge at its settled height, the panel's
		top.localPosition = new Vector3(0, 25, 0);
		GameObject blocker = UI("TouchBlockerRoot", g, false); // shown with the decoys while a chosen response scrolls up
		// The decoy texts and the touch blocker live under TouchBlockerRoot, which starts
		// inactive. Set gets each field name followed by its value.
		Set(sdc, "_dialoguePanel", panel.GetComponent<RectTransform>(), "_referencePosObject", end,
			"_referenceTopObject", top, "_currentDialogueText", ui.subtitleText,
			"_prevDialogueText", prev, "_currentDialogueTextDecoy", Txt(blocker, "DialogueTextDecoy"), "_responseTextDecoy", Txt(blocker, "ResponseTextDecoy"),
			"_touchBlocker", Img(blocker, "TouchBlocker").gameObject, "_textCover", Add<RawImage>("TextCover", g), "_rootScrollRect", sr);
		return g;
	}

	static MapController BuildMap()
	{
		GameObject g = Go("MapController"); // GUIController hides it until the map is shown
		Audio(g);
		AudioSource unlocked = Audio(g, "Sounds/LocationUnlocked"); // enabled before MapController.OnEnable plays it
		C<LineRenderer>(g).enabled = false;
		C<CameraZoomPinch>(g);
		// The pedometer is kept in _pedometer, which BuildProfile later passes to its mode button,
		// so BuildMap must run before a profile screen is built.
		Pedometer p = C<Pedometer>(Go("Pedometer", g));
		_pedometer = p;
		GameObject img = Go("MapImage", g);
		C<SpriteRenderer>(img).sprite = Spr("Map/CityMap", 2048, 2048, 4);
		img.transform.localPosition = new Vector3(0, 0, 0);
		GameObject icon = Go("PlayerIcon", g);
		C<SpriteRenderer>(icon).sprite = Spr("Map/PlayerIcon", 64, 64, 4);
		Audio(icon, "Sounds/Walk");
		GameObject cam = Go("MapCamera", g);
		// An orthographic camera 100 units in front of the map image, which sits at the
		// controller's origin.
		C<Camera>(cam).orthographic = true;
		cam.transform.localPosition = new Vector3(0, 0, -100);
		GameObject wheel = Go("CabWheel", icon); // the cab's wheel: the arrow keys spin it, its blur follows the spin
		C<Rigidbody>(wheel);
		Set(C<ExampleWheelController>(wheel), "acceleration", 50f, "motionVectorRenderer", C<MeshRenderer>(wheel));
		MapController m = C<MapController>(g);
		// The three percentages pair by index with the three title keys and the three text keys.
		Set(m, "_timeRunNotifPercentages", new[] { 50f, 75f, 100f },
			"_timeRunNotifTitles", new[] { "$TimeRunDefaultNotif0Title", "$TimeRunDefaultNotif1Title", "$TimeRunDefaultNotif2Title" },
			"_timeRunNotifTexts", new[] { "$TimeRunDefaultNotif0Text", "$TimeRunDefaultNotif1Text", "$TimeRunDefaultNotif2Text" },
			"doneSound", Resources.Load<AudioClip>("Sounds/Done"), "_playerIcon", icon.GetComponent<SpriteRenderer>(),
			"_locationUnlockedSound", unlocked);
		// MapController and CameraZoomPinch share one object; Commands.Show finds the map camera
		// through the zoom's mapCamera.
		BuildCameraZoomPinch(g.GetComponent<CameraZoomPinch>(), cam.GetComponent<Camera>());
		return m;
	}

	// ---- the GUI prefab: GUIController and its screens ----
	static GameObject BuildMainGui(string name, bool tablet)
	{
		// One GUI prefab per device kind. In the code here, the tablet flag only changes the
		// notification area's width.
		GameObject root = UI(name);
		UILinker l = C<UILinker>(root);
		GUIController gui = C<GUIController>(root);
		// The step counter and the notebook are built first, and the notebook's close button is
		// wired to gui, so gui must exist before it.
		StepCounterPanel scp = BuildStepCounter(root);
		Notebook nb = BuildNotebook(root, gui);
		GameObject nameScreen = UI("PlayerNameScreen", root, false);
		Txt(nameScreen, "NameTitle", "What is your name?", "Title_NameInputScreen");
		InputField nameField = Field(nameScreen, "NameInputField", "Your name");
		C<CustomNameValidator>(nameField.gameObject);
		// Every edit of the name field is reported to gui, while NextButton finishes through the
		// UILinker's GC_OnPlayerFinishedNameInput.
		nameField.onValueChanged.AddPersistentListener(gui, "OnPlayerNameInputFieldChanged");
		Button next = Btn(nameScreen, "NextButton", l, "GC_OnPlayerFinishedNameInput", null, "Next", "ContinueWord");

		GameObject msg = UI("MessageScreen", root, false);
		Text msgText = Txt(msg, "MessageText");
		// OK only deactivates the message screen.
		Btn(msg, "MessageOkButton", msg, "SetActive", false, "OK", "OkWord");
		GameObject waiting = UI("WaitingForChoosing", root, false);
		Txt(waiting, "WaitingText", "Choose in the notebook...");

		Button notes = Btn(root, "NotesButton", gui, "OnNotesButtonPressed", null, "Notebook");
		Button profile = Btn(root, "ProfileButton", gui, "ShowProfile", null, "Profile");
		GameObject skip = Btn(root, "SkipIntroButton", l, "GC_SkipIntro", null, "Skip intro", null, false).gameObject;

		GameObject notifArea = UI("NotificationArea", root);
		// 1536 wide on tablets and 1080 on phones.
		notifArea.GetComponent<RectTransform>().sizeDelta = new Vector2(tablet ? 1536 : 1080, 0);
		Button notif = Btn(notifArea, "InGameNotification", gui, "OnNotificationTapped", null, "", null, false);
		notif.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 120);
		// The notification button gets a height of 120, and StretchToFitChild takes it as target
		// with 20 units of padding above and below.
		Set(C<StretchToFitChild>(notifArea), "_target", notif.GetComponent<RectTransform>(), "TopPadding", 20f, "BottomPadding", 20f);
		Text notifText = notif.transform.Find("Label").GetComponent<Text>();
		// The button's Label child is renamed, so the notification text appears as
		// NotificationText.
		notifText.gameObject.name = "NotificationText";
		GameObject check = Img(notif.gameObject, "CheckedMark", "UI/CheckMark", false).gameObject;

		// C# evaluates arguments left to right, so the profile, evidence, case report, case
		// selection, credits and language screens are created under root in that order.
		Set(gui, "FadeDuration", 0.5f, "_stepCounterPanel", scp, "_notesButton", notes, "_profileButton", profile,
			"_playerNameScreen", nameScreen, "_nextButtonOnNameScreen", next, "_profileScreen", BuildProfile(root, gui),
			"_notebook", nb, "_evidenceScreen", BuildEvidenceScreen(root, gui), "_caseReportScreen", BuildCaseReport(root, gui),
			"_caseSelectionScreen", BuildCaseSelection(root, gui), "_creditsScreen", BuildCredits(root),
			"_languageSettingsScreen", BuildLanguages(root, l), "_messageScreenText", msgText, "_waitingForChoosing", waiting,
			"_inGameNotifPanel", notif.gameObject, "_inGameNotifText", notifText, "_inGameNotifCheckedMark", check,
			"_inGameNotifDuration", 4f, "_newToDoItemNotifSound", Resources.Load<AudioClip>("Sounds/NewTask"),
			"_doneToDoItemNotifSound", Resources.Load<AudioClip>("Sounds/TaskDone"),
			"_pleaseWaitScreenBlocker", Txt(UI("PleaseWaitBlocker", root, false), "PleaseWaitText", "Please wait...").transform.parent.gameObject,
			"_screenFade", Img(root, "ScreenFade", null, false), "skipIntroButton", skip, "_uiLinker", l, "_smallNotifWidthRelative", 0.8f);
		return root;
	}

	static StepCounterPanel BuildStepCounter(GameObject root)
	{
		GameObject g = UI("StepCounterPanel", root, false);
		Audio(g, "Sounds/Booster");
		StepCounterPanel s = C<StepCounterPanel>(g);
		GameObject panel = UI("Panel", g);
		GameObject four = UI("FourButtonPanel", panel);
		// ShowPanel gets 1 for walk, 2 for wait and 3 for ride.
		Button walk = Btn(four, "WalkButton", s, "ShowPanel", 1, "Walk");
		Button wait = Btn(four, "WaitButton", s, "ShowPanel", 2, "Wait");
		Btn(four, "RideButton", s, "ShowPanel", 3, "Ride");
		GameObject action = UI("ActionPanel", panel, false);
		GameObject radial = UI("RadialPanel", action);
		UICircle radialGauge = Add<UICircle>("RadialGauge", radial);
		UICircle timeGauge = Add<UICircle>("TimeGauge", radial);
		Text top = Txt(radial, "CounterTopText"), counter = Txt(radial, "StepCounterText"), bottom = Txt(radial, "CounterBottomText");
		Button startStop = Btn(action, "StartStopButton", s, "OnStartStopButtonPressed", null, "Start");
		Button buy = Btn(panel, "BuyBoosterButton", s, "OnBuyBoosterPressed", null, "Ride", "BuyWord");
		// The booster button is assembled by hand: its gauge circle is the button's target
		// graphic, and its amount text gets an empty offsets array.
		GameObject useB = UI("UseBoosterButton", panel, false);
		UICircle useGauge = C<UICircle>(useB);
		Button use = C<Button>(useB);
		use.targetGraphic = useGauge;
		On(use, s, "OnUseBoosterButtonPressed");
		Text amount = Txt(useB, "BoosterAmountText");
		C<OffsetCharacter>(amount.gameObject).offsets = new Vector2[0];
		Image amber = Img(useB, "BoosterActiveAmber", "UI/Amber", false);
		Button cancel = Back(panel, "CancelButton", s, "OnCancelPressed");
		Button enter = Btn(panel, "EnterButton", s, "OnStartStopButtonPressed", null, "Enter", "EnterWord", false);
		Button go = Btn(panel, "GoButton", s, "OnStartStopButtonPressed", null, "Go", "GoWord", false);
		Button hidden = Btn(panel, "HiddenStepButton", s, "OnHiddenStepButtonPressed", null, "");
		Button close = Btn(panel, "ClosePanelButton", s, "OnClosePanelPressed", null, "X");

		GameObject shop = UI("BoosterShop", g, false);
		GameObject buttons = UI("PurchaseButtons", shop);
		// Each purchase button is named and labelled with its product id and passes itself to
		// OnBoosterChosen.
		foreach (string b in new[] { "booster1_3rides", "booster2_1hr", "booster3_24hr" })
		{
			Button pb = Btn(buttons, b, null, null, null, b);
			On(pb, s, "OnBoosterChosen", pb);
		}
		Back(shop, "CloseShopButton", s, "CloseBoosterShop");
		GameObject free = UI("FreeRidesScreen", g, false);
		Txt(free, "FreeRidesText", "Share the story to get a free ride");
		Btn(free, "ShareButton", _facebook, "Share", null, "Share");
		// The free rides button lives in the shop but only activates the FreeRidesScreen beside
		// it.
		Btn(shop, "FreeRidesButton", free, "SetActive", true, "Free rides");
		// The close button shows its pressed sprite, then closes.
		Button freeClose = Back(free, "FreeRidesCloseButton", null, null);
		ButtonSpriteToggle toggle = C<ButtonSpriteToggle>(freeClose.gameObject);
		toggle.OffStateImg = Img(freeClose.gameObject, "OffState").gameObject;
		toggle.OnStateImg = Img(freeClose.gameObject, "OnState", null, false).gameObject;
		toggle.OnClick.AddPersistentListener(s, "CloseBoosterShop");
		On(freeClose, toggle, "OnButtonPress");

		// The three time colours are green, orange and red, matching the field names for more than
		// half, less than half and less than a quarter. The minigame is built last, inside this
		// argument list.
		Set(s, "_panel", panel, "_fourBtnPanel", four, "_waitXMinutesButton", wait, "_waitXMinutesButtonText", Lbl(wait),
			"_walkXStepsButtonText", Lbl(walk), "_actionPanel", action, "_radialPanel", radial,
			"_cancelButton", cancel, "_enterButton", enter, "_goButton", go, "_messageText", Txt(panel, "MessageText"),
			"_subMessageText", Txt(panel, "SubMessageText"), "_stepsMessageText", Txt(panel, "StepsMessageText"),
			"_textOnCounterTop", top, "_textOnCounterBottom", bottom, "_stepCounterText", counter,
			"_startStopButtonText", Lbl(startStop), "_startStopButton", startStop, "_hiddenStepButton", hidden,
			"_closeButton", close, "_radialGauge", radialGauge, "_timeGauge", timeGauge,
			"_moreThan50TimeColor", new Color(0.55f, 0.76f, 0.29f, 1), "_lessThan50TimeColor", new Color(1f, 0.65f, 0.15f, 1),
			"_lessThan25TimeColor", new Color(0.83f, 0.18f, 0.18f, 1), "_boosterShop", shop, "_freeRidesScreen", free,
			"_buyBoosterButton", buy, "_useBoosterButtonGauge", useGauge, "_useBoosterActiveAmber", amber, "_boosterAmountText", amount,
			"_amberColor", new Color(1f, 0.75f, 0.2f, 1), "_findWifeMinigame", BuildMinigame(g, s));
		return s;
	}

	static GameObject BuildMinigame(GameObject parent, StepCounterPanel s)
	{
		// Starts hidden. The map image is 2048 by 2048 and can be scaled from half to three times
		// its size.
		GameObject g = UI("FindWifeMinigame", parent, false);
		Audio(g, "Sounds/MinigameMusic", true);
		Image mapImg = Img(g, "MinigameMap", "Map/MinigameMap");
		mapImg.GetComponent<RectTransform>().sizeDelta = new Vector2(2048, 2048);
		ImagePinchAndDrag drag = C<ImagePinchAndDrag>(mapImg.gameObject);
		drag.minScaleFactor = 0.5f;
		drag.maxScaleFactor = 3f;
		drag.minLimit = new Vector2(0.5f, 0.5f); // shares of the image's size
		drag.maxLimit = new Vector2(-0.5f, -0.5f);
		// Wife is a child of the map image, so she moves with every drag, while LightSpot stays
		// fixed on the minigame; Commands.Show prints her offset from it.
		Image wife = Img(mapImg.gameObject, "Wife", "Map/Wife");
		Audio(wife.gameObject, "Sounds/WifeFound");
		Img(g, "LightSpot", "Map/LightSpot");
		Text ins = Txt(g, "InstructionsText", "Drag the map until she stands in the light", null, false);
		Text ins2 = Txt(g, "InstructionsText2", "She is somewhere in the city");
		Button b = Btn(g, "MinigameButton", null, null, null, "Cancel", null);
		// The cancel button targets the FindWifeMinigame added here, the same component Set
		// configures next.
		On(b, g.AddComponent<FindWifeMinigame>(), "OnCancelPressed");
		Set(g.GetComponent<FindWifeMinigame>(), "_backgroundMap", drag, "_wifeImage", wife, "_buttonText", Lbl(b),
			"_instructionsText", Glow(ins.gameObject), "_instructionsText_2", Glow(ins2.gameObject), // they fade their text's colour
			"_congratsText", Txt(g, "CongratsText", "You found her! A free ride for you.", null, false), "_hint", Img(g, "Hint", "Map/Hint", false),
			"_lightSpotRadius", 148, "_wifePosCandidates", new[] { new Vector2(400, 300), new Vector2(-500, 200), new Vector2(300, -450) },
			"_instructionsDuration", 5f, "_stepCounterPanel", s);
		return g;
	}

	static Notebook BuildNotebook(GameObject root, GUIController gui)
	{
		GameObject g = UI("Notebook", root, false);
		Notebook nb = C<Notebook>(g);
		GameObject scroll = UI("NotebookScroll", g);
		ScrollRect sr = C<ScrollRect>(scroll);
		sr.horizontal = true;
		sr.vertical = false;
		// The pages lie side by side in content three pages wide, the first in view: the snap scrolls it to 0, 0.5 and 1.
		const float W = 1000;
		scroll.GetComponent<RectTransform>().sizeDelta = new Vector2(W, 1600);
		GameObject content = UI("Content", scroll);
		sr.content = content.GetComponent<RectTransform>();
		sr.content.sizeDelta = new Vector2(3 * W, 1600);
		sr.content.localPosition = new Vector3(W, 0, 0);
		string[] pages = { "ToDoList", "EvidenceList", "ProfileList" }, types = { "todo", "evidence", "actors" };
		var screens = new NotebookScreenContent[3];
		for (int i = 0; i < 3; i++)
		{
			screens[i] = Add<NotebookScreenContent>(pages[i], content);
			screens[i].screenType = types[i];
			screens[i].GetComponent<RectTransform>().sizeDelta = new Vector2(W, 1600);
			screens[i].transform.localPosition = new Vector3((i - 1) * W, 0, 0);
			Button item = Btn(screens[i].gameObject, "Item", null, null, null, "");
			NotebookScreenItem it = C<NotebookScreenItem>(item.gameObject);
			it.textItem = Lbl(item);
			it.secondTextItem = Txt(item.gameObject, "SecondText");
			it.iconItem = Img(item.gameObject, "Icon"); // shown: the task page switches it to mark a done task, the others show their picture in it
			it.statusBar = Add<RawImage>("StatusBar", item.gameObject);
			it.type = i == 0 ? NotebookItemTypes.TODO : i == 1 ? NotebookItemTypes.ITEM : NotebookItemTypes.PROFILE;
			On(item, nb, "showDetails", it);
			screens[i].itemPrefab = item;
		}
		GameObject dots = UI("Dots", g);
		SnapScrollRect snap = C<SnapScrollRect>(scroll);
		snap.dotActive = Tex("UI/DotActive");
		snap.dotDisactive = Tex("UI/DotInactive");
		// One dot per page, with the active and inactive textures set on the snap component just
		// above.
		snap.dots = new[] { Img(dots, "Dot0"), Img(dots, "Dot1"), Img(dots, "Dot2") };
		nb._closeNotebookButton = Back(g, "NotebookCloseButton", gui, "OnCloseNotebookButtonPressed");
		GameObject details = UI("Details", g, false);
		nb._detailsBackground = Img(details, "DetailsBackground");
		nb._detailsTitleBackgorund = Img(details, "DetailsTitleBackground");
		nb._detailsTitle = Txt(details, "DetailsTitle");
		nb._detailsTextItem = Txt(details, "DetailsItemText");
		nb._detailsTextProfile = Txt(details, "DetailsProfileText");
		nb._evidenceImage = Img(details, "EvidenceImage");
		nb._profileImageParallax = Img(details, "ProfileImageParallax");
		nb._profileImage = Img(details, "ProfileImage");
		nb._detailsUseButton = Btn(details, "UseButton", null, null, null, "Use");
		// Closing the details only deactivates the Details object.
		Back(details, "DetailsCloseButton", details, "SetActive", false);
		nb._detailsObjects = details;
		nb.scrollContent = content.GetComponent<RectTransform>();
		// scrollRect receives the scroll's RectTransform, not its ScrollRect component.
		nb.scrollRect = scroll.GetComponent<RectTransform>();
		nb.contentScreens = screens;
		return nb;
	}

	static GameObject BuildProfile(GameObject root, GUIController gui)
	{
		GameObject g = UI("ProfileScreen", root, false);
		Text rank = Txt(g, "RankLabelText");
		GameObject stars = UI("RankStars", g);
		// Ten star images under RankStars; the case report builds its stars the same way.
		for (int i = 0; i < 10; i++) Img(stars, "Star" + i, "UI/Star");
		BuildProfileScreen(C<ProfileScreen>(g), rank, stars);
		Btn(g, "SecretButton", gui, "OnSecrectButtonForCaseReportPressed", null, "");
		// This button's label is empty, and it calls IncrementDebugMode on the pedometer kept by
		// BuildMap.
		Btn(g, "PedometerModeButton", _pedometer, "IncrementDebugMode", null, "");
		Txt(g, "PedometerModeText");
		Back(g, "ProfileBackButton", gui, "OnTopBackPressed");
		return g;
	}

	static GameObject BuildCaseSelection(GameObject root, GUIController gui)
	{
		GameObject g = UI("CaseSelectionScreen", root, false);
		CaseSelection cs = C<CaseSelection>(g);
		GameObject list = UI("CaseButtons", g);
		Button tmpl = Btn(list, "CaseButtonTemplate", null, null, null, "");
		// DestroyImmediate removes the default Label at once, so the title and Installed texts
		// added next are the template's only texts.
		Object.DestroyImmediate(tmpl.transform.Find("Label").gameObject);
		// A pressed case button passes its own object to OnCaseButtonPressed.
		On(tmpl, cs, "OnCaseButtonPressed", tmpl.gameObject);
		Txt(tmpl.gameObject, "CaseButtonTitleText");
		Txt(tmpl.gameObject, "Installed", "Installed");
		// This back button also reactivates _quitOnEscape, as the case report, credits and
		// language back buttons do.
		On(Back(g, "CaseSelectionBackButton", gui, "ShowStartScreen"), _quitOnEscape, "SetActive", true);
		GameObject sel = UI("CaseSelectedScreen", g, false);
		Set(cs, "_caseButtonTemplate", tmpl, "_caseSelectedScreen", sel, "_caseSelectedNumberText", Txt(sel, "CaseNumberText"),
			"_caseSelectedTitleText", Txt(sel, "CaseTitleText"), "_caseSelectedImageParallax", Img(sel, "CaseImageParallax"),
			"_caseSelectedImage", Img(sel, "CaseImage"), "_caseSelectedPriceText", Txt(sel, "CasePriceText"),
			"_caseSelectedDescriptionText", Txt(sel, "CaseDescriptionText"),
			"_caseSelectedBuyStartButton", Btn(sel, "BuyStartButton", cs, "OnCaseSelectedStartBuyButtonPressed", null, "Start", "StartWord"));
		Back(sel, "CaseSelectedBackButton", cs, "OnBackButtonFromCaseSelectedPressed");
		return g;
	}

	static GameObject BuildCaseReport(GameObject root, GUIController gui)
	{
		GameObject g = UI("CaseReportScreen", root, false);
		CaseReportScreen cr = C<CaseReportScreen>(g);
		GameObject stars = UI("RankStars", g);
		for (int i = 0; i < 10; i++) Img(stars, "Star" + i, "UI/Star");
		GameObject opt = UI("OptionalQuests", g), main = UI("MainQuests", g);
		// The report has two separate optional-quest counter and bar pairs, and unfinished quests
		// use a mid grey.
		Set(cr, "_titleWithCaseNumParamText", Txt(g, "TitleText", "Case $P0 report"), "_caseReportImageParallax", Img(g, "ReportImageParallax"),
			"_caseReportImage", Img(g, "ReportImage"), "_caseStepCounterText", Txt(g, "CaseStepsText"),
			"_optQuestsCounterText", Txt(g, "OptQuestsCounterText"), "_optQuestsChildBar", Bar(g, "OptQuestsBar"),
			"_totalStepsRankCounterText", Txt(g, "TotalStepsText"), "_totalStepsRankChildBar", Bar(g, "TotalStepsBar"),
			"_rankLabelText", Txt(g, "RankLabelText"), "_rankStarsParent", stars,
			"_optQuestsCounterText2", Txt(g, "OptQuestsCounterText2"), "_optQuestsChildBar2", Bar(g, "OptQuestsBar2"),
			"_optQuestItemTitleTemplateText", Txt(opt, "OptQuestTitle"), "_optQuestItemDescTemplateText", Txt(opt, "OptQuestDesc"),
			"_mainQuestItemTemplateText", Txt(main, "MainQuest"), "_unfinishedQuestColor", new Color(0.5f, 0.5f, 0.5f, 1));
		On(Back(g, "CaseReportBackButton", gui, "LeaveCaseReportScreen"), _quitOnEscape, "SetActive", true);
		return g;
	}

	// A progress bar: the fill is a child sized against its parent.
	static RawImage Bar(GameObject parent, string name)
	{
		GameObject bg = UI(name, parent);
		// The track is 600 by 20, and the fill starts 0 wide at full height.
		bg.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 20);
		RawImage fill = Add<RawImage>("Fill", bg);
		fill.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 20);
		return fill;
	}

	static GameObject BuildCredits(GameObject root)
	{
		GameObject g = UI("CreditsScreen", root, false);
		Txt(g, "CreditsText", "A detective story you play by walking.", "Credits");
		// Back hides the credits screen and reactivates _quitOnEscape.
		On(Back(g, "CreditsBackButton", g, "SetActive", false), _quitOnEscape, "SetActive", true);
		return g;
	}

	static GameObject BuildLanguages(GameObject root, UILinker l)
	{
		GameObject g = UI("LanguageScreen", root, false);
		LanguageScreen ls = C<LanguageScreen>(g);
		// codes and names pair by index, and each language's Text is both the button's object and
		// its target graphic.
		string[] codes = { "en", "de" }, names = { "English", "Deutsch" };
		var texts = new Text[codes.Length];
		for (int i = 0; i < codes.Length; i++)
		{
			texts[i] = Txt(g, codes[i], names[i]);
			Button b = C<Button>(texts[i].gameObject);
			b.targetGraphic = texts[i];
			// Each language button calls two listeners with its code: the UILinker's
			// GC_SetLanguage, then the screen's OnLanguageSelected.
			On(b, l, "GC_SetLanguage", codes[i]);
			On(b, ls, "OnLanguageSelected", codes[i]);
		}
		// _langButtons receives the Text components, not the Buttons.
		Set(ls, "_langButtons", texts);
		On(Back(g, "LanguageBackButton", g, "SetActive", false), _quitOnEscape, "SetActive", true);
		return g;
	}
}
