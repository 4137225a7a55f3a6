// Hidden-object scenes in 2D and AR, the case report and the scene helpers (jobs 13, 14, 15, 26).
using System.Linq;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Steps and readers of the scene tests: places opened by Lua, entering a place, evidence, analytics, the hidden items list.
public static class Play
{
	public static string Opens(string place, int conversation)
	{
		return "Variable[\"available_" + place + "\"] = true; Variable[\"conversation_for_" + place + "\"] = " + conversation + "; ";
	}

	// Walks to a place and enters it.
	public static void Enter(string place, int steps)
	{
		foreach (string l in new[] { "tap " + place, "click WalkButton", "walk " + steps, "wait 3", "click EnterButton" })
			Commands.Execute(l);
	}

	public static string Evidence(int id) { return DialogueLua.GetQuestField("case1evidence", "Entry " + id + " State").AsString; }

	public static System.Collections.Generic.Dictionary<string, object> Event(string name)
	{
		UnityEngine.Analytics.Analytics.Event e = UnityEngine.Analytics.Analytics.SentEvents.LastOrDefault(x => x.name == name);
		Assert.True(e != null, "no analytics event " + name);
		return e.parameters;
	}

	public static SearchingItemInList Row(string item)
	{
		return Object.FindObjectsOfType<SearchingItemInList>().First(r => r.gameObject.activeInHierarchy && r.txt.text == item);
	}
}

public class SceneTests : GameTest
{
	// The morgue's hidden-object scene, after its conversation; ar plays it as a device with ARKit does.
	static void MorgueHog(bool ar = false)
	{
		if (ar) Restart(() => Scenes.ARSupported = true);
		StartCase(Play.Opens("Morgue", 12));
		Play.Enter("Morgue", 140);
		Do("click Thank you, Doctor.");
	}

	[Fact]
	public void Hog2D_ListMarksFoundItems_RestartKeepsThem_AllFoundLeadsOn()
	{
		MorgueHog();
		Assert.Equal(ScreenID.Evidence, GUIController.Instance.CurrentScreenID);
		Assert.False(Play.Row("Butcher's receipt").check);
		Do("wait 1");
		Transform cam = Host.Find("RotateCamera(Clone)").transform; // the look-around camera: the first item comes into its view, a drag turns it
		Assert.True(Vector3.Angle(cam.forward, Host.Find("Evidence3").transform.position - cam.position) < 30);
		Host.Drag(new Vector2(540, 960), new Vector2(500, 960));
		Assert.NotEqual(Quaternion.identity, cam.rotation);

		Do("click Drawer", "click Drawer"); // its clicks reach its animator through the relay
		Assert.Equal(new[] { "Open", "Close" }, Host.Find("Drawer").GetComponent<Animator>().Triggers);
		Do("click Evidence2");
		Assert.Equal("success", Play.Evidence(2));
		Assert.True(Play.Row("Butcher's receipt").check);
		Assert.True(Play.Row("Butcher's receipt").checkedImg.gameObject.activeSelf); // the check mark shows a found item
		Assert.False(Play.Row("Pocket watch").checkedImg.gameObject.activeSelf);

		Do("click RestartSceneButton");
		Assert.True(Play.Row("Butcher's receipt").check);
		Assert.False(Up("Evidence2"));

		Do("click Evidence1", "click Evidence3", "wait 1.5");
		Assert.Equal(ScreenID.DialogueScene, GUIController.Instance.CurrentScreenID);
		Assert.Contains("A receipt from Crane's butcher shop", Do("show"));
		Assert.Equal(QuestState.Success, QuestLog.GetQuestEntryState("case1todo", 3));
	}

	[Fact]
	public void ArRound_ScanPlaceCountLightSpotlightAndFinishWithTheLastTap()
	{
		MorgueHog(ar: true);
		Assert.True(Up("ScanExplanation"));
		Assert.True(Up("RegularUI"));
		Assert.False(Up("iPadUI"));
		Do("wait 1", "tap screen"); // a surface is hit, but the scan is not over
		Assert.False(Up("ARScene"));
		Do("wait 5");
		Assert.True(Up("TapToPlace"));
		Assert.True(Host.Find("InfoText").GetComponent<FadeAnimation>().fadeComplete); // the hint faded in, stayed 3 s and out
		Assert.Equal(0.4f, Host.Find("TransparentScene").GetComponentInChildren<MeshRenderer>().material.GetColor("_Color").a); // the preview is see-through

		Do("tap screen");
		Assert.True(Up("ARScene"));
		Assert.False(Up("TransparentScene") || Up("TapToPlace"));
		Do("click ScaleUpButton");
		Assert.Equal(1.1f, Host.Find("ARScene").transform.localScale.x, 3);

		Do("click StartHogButton", "tap screen", "tap screen");
		Assert.NotNull(Play.Event("INTRO_AR_START"));
		Assert.True(Up("RunningControls"));
		Assert.Equal("Taps: 5/7", Text("TapCounterText"));

		Do("click Door", "wait 2.5");
		Assert.Equal(90f, Host.Find("Door").transform.localEulerAngles.y, 1);

		Do("click Evidence1");
		Assert.Equal("success", Play.Evidence(1));
		Transform rotator = Host.Find("Rotator").transform;
		Assert.Equal(1, rotator.childCount); // the found item turns in the spotlight
		Assert.True(rotator.GetChild(0).gameObject.activeInHierarchy); // and shows
		Do("wait 0.2");
		Assert.NotEqual(0f, rotator.localEulerAngles.y);
		Assert.False(Up("Evidence3") || Up("LightButton")); // the light is to be found first
		Do("click BlueLight");
		Assert.True(Up("LightPickupPrompt"));
		Assert.NotNull(Play.Event("INTRO_AR_LIGHT_COLLECTED"));
		Do("click LightButton");
		Assert.True(Up("Evidence3"));
		Assert.True(Host.Find("ARCamera").GetComponent<UnityEngine.PostProcessing.PostProcessingBehaviour>().enabled);
		Do("click Evidence3", "wait 5.5");
		Assert.Equal("Taps: 1/7", Text("TapCounterText"));
		Do("click Evidence2", "wait 1.5"); // the last item found with the last tap ends the round as won
		Assert.DoesNotContain(UnityEngine.Analytics.Analytics.SentEvents, e => e.name == "HOG_FAILED_MORGUE");
		Assert.Equal("success", Play.Evidence(1));
		Assert.Equal(ScreenID.DialogueScene, GUIController.Instance.CurrentScreenID);
		Assert.Equal(QuestState.Success, QuestLog.GetQuestEntryState("case1todo", 3));
	}

	[Fact]
	public void ArRound_TapBudgetSpentFailsAndCountsTheFailure()
	{
		MorgueHog(ar: true);
		Do("wait 6", "tap screen", "click StartHogButton", "click Evidence1");
		for (int i = 0; i < 7; i++) Do("tap screen");
		Assert.True(Up("FailScreen"));
		Assert.Equal(I2.Loc.ScriptLocalization.AR_lose_clicks, Text("ResultText"));
		Assert.NotEqual("success", Play.Evidence(1)); // found items are given back
		Assert.Equal(1, Play.Event("HOG_FAILED_MORGUE")["amountOfFailedAttempts"]);
		Do("click RestartHogButton");
		Assert.True(Up("ScanExplanation"));
	}

	[Fact]
	public void ArRound_TimeRunsOut()
	{
		MorgueHog(ar: true);
		Do("wait 6", "tap screen");
		Host.Find("HogCanvas").transform.parent.GetComponent<TimerAndClickCounter>().timeLimit = 1;
		Host.RealTime = true;
		Do("click StartHogButton", "wait 2.2");
		Assert.True(Up("FailScreen"));
		Assert.Equal(I2.Loc.ScriptLocalization.AR_lose_time, Text("ResultText"));
	}

	[Fact]
	public void CaseReport_StepsRankQuests_ThenReviewRequest()
	{
		StartCase(Play.Opens("NewspaperBoy", 20) + "SetToDoItemAsDone(1); SetSideQuestAsDone(1)");
		Play.Enter("NewspaperBoy", 100);
		Do("click Continue", "click Continue", "wait 1");
		Assert.Equal(ScreenID.CaseReport, GUIController.Instance.CurrentScreenID);
		Assert.Equal("Case 1 report", Text("TitleText"));
		Assert.Equal("100", Text("CaseStepsText"));
		Assert.Equal("100/10,000", Text("TotalStepsText"));
		Assert.Equal(1, Host.Find("CaseReportScreen").transform.Find("RankStars").GetComponentsInChildren<Image>().Count(i => i.enabled));
		Assert.Equal("1/3", Text("OptQuestsCounterText"));
		Assert.Equal("Ask the newspaper boy on Fleet Street what he saw.", Text("MainQuest"));

		Do("answer Yes");
		Assert.Contains("Rate", Do("show"));
		Do("answer " + com.jallelio.androidplugins.NativeDialogPlugin.Open.okButton);
		Assert.StartsWith("https://play.google.com/store/apps/details?id=", Host.LastOpenedURL);
	}

	[Fact]
	public void CaseReport_OpensOnTheFifthSecretPress()
	{
		StartCase();
		Do("click ProfileButton");
		for (int i = 0; i < 4; i++) Do("click SecretButton");
		Assert.False(Up("CaseReportScreen"));
		Do("click SecretButton");
		Assert.True(Up("CaseReportScreen"));
		// Opened again once a task more is listed: the rows are made anew.
		Do("click CaseReportBackButton", "click ContinueButton", "wait 3");
		Play.Enter("NewspaperBoy", 100);
		Do("click Here's a penny for your trouble.", "click Continue", "wait 1", "click ProfileButton");
		for (int i = 0; i < 5; i++) Do("click SecretButton");
		Assert.False(Logged("ArgumentOutOfRangeException"));
		Assert.Equal("Ask the newspaper boy on Fleet Street what he saw.", Text("MainQuest"));
	}

	// The helpers the scenes use: the loading icon turns, clouds drift with the wind inside the map, a new place's amber
	// glows out, a tutorial's close button toggles it off, the clouds face the camera, the cab wheel spins with
	// its blur, the notification area fits its notification, the shop's free rides screen and its close button's sprite.
	[Fact]
	public void SceneHelpers_AsTheScenesUseThem()
	{
		Do("click NewCaseButton");
		Assert.NotEqual(0f, Host.Find("LoadingIcon").transform.localEulerAngles.z);
		StartCase();
		Vector3 cloud = Host.FindAny("Cloud1").transform.position;
		Do("wait 1");
		Assert.NotEqual(cloud, Host.FindAny("Cloud1").transform.position);
		GameObject amber = Host.FindAny("NewspaperBoy").transform.Find("AmberEffect").gameObject; // the place the intro opened
		Assert.True(amber.activeInHierarchy);
		Do("wait 7");
		Assert.False(amber.activeInHierarchy);

		Assert.True(Up("Tutorial_MapOpened(Clone)"));
		Do("click TutorialCloseButton");
		Assert.False(Up("Tutorial_MapOpened(Clone)"));

		Transform cl = Host.FindAny("Cloud1").transform, cam = Host.Find("MapCamera").transform;
		Host.Drag(new Vector2(540, 960), new Vector2(200, 600));
		Assert.True(Vector3.Angle(cl.position - cam.position, cl.forward) < 1f);
		Assert.NotEqual(Quaternion.identity, cl.rotation);

		Host.HoldKey(KeyCode.UpArrow, true);
		Do("wait 0.5");
		Host.HoldKey(KeyCode.UpArrow, false);
		Rigidbody wheel = Host.Find("CabWheel").GetComponent<Rigidbody>();
		float blur = wheel.GetComponent<MeshRenderer>().material.GetFloat("_MotionAmount");
		Assert.True(blur > 0.1f && wheel.angularVelocity.magnitude > 10, "blur " + blur);

		Assert.Equal(160f, Host.FindAny("NotificationArea").GetComponent<RectTransform>().sizeDelta.y);

		Do("tap NewspaperBoy", "wait 0.5", "click BuyBoosterButton", "click FreeRidesButton");
		Assert.True(Up("ShareButton"));
		Do("click FreeRidesCloseButton");
		Assert.True(Up("OnState") && !Up("OffState") && Up("FreeRidesScreen"));
		Do("wait 0.5");
		Assert.False(Up("FreeRidesScreen"));
	}

	// In the AR round: the hint fades in and out, houses stand around, the evidence floats, the cabinet opens on a click,
	// and the camera follows its rig smoothly when a finger pans it.
	[Fact]
	public void ArSceneHelpers_AsTheRoundUsesThem()
	{
		MorgueHog(ar: true);
		Text info = Host.Find("InfoText").GetComponent<Text>();
		Do("wait 1");
		Assert.Equal(1f, info.color.a, 2);
		Do("wait 5", "tap screen");
		Assert.Equal(0f, info.color.a, 2);
		Assert.Equal(20, Object.FindObjectsOfType<MeshRenderer>().Count(r => r.name == "House(Clone)"));
		Transform item = Host.Find("Evidence1").transform;
		float y = item.localPosition.y;
		Do("wait 0.3");
		Assert.NotEqual(y, item.localPosition.y);

		Do("click StartHogButton", "click Cabinet");
		Assert.Equal("Open", Host.Find("Cabinet").GetComponent<Animator>().Triggers.Single());
		Transform cam = Host.Find("ARCamera").transform, rig = Host.Find("CameraRig").transform;
		Vector3 from = cam.position;
		Host.Drag(new Vector2(540, 960), new Vector2(540, 1060));
		Assert.NotEqual(from, rig.position);
		Do("wait 3");
		Assert.True(Vector3.Distance(cam.position, rig.position) < 0.01f && cam.position != from);
		Assert.Equal("Take 001", Host.Find("CabinetContent").GetComponent<Animator>().CurrentState); // the opening clip's event plays it
	}
}
