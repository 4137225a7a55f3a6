// Purchase and content gate, Facebook share, tutorials, analytics, developer console, OBB check (jobs 18, 19, 21, 22, 24, 25).
using System;
using System.IO;
using com.jallelio.androidplugins;
using Facebook.Unity;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServiceTests : GameTest
{
	/// <summary>
	/// The native dialog that is open now, or null when there is none.
	/// </summary>
	static NativeDialogPlugin.Dialog Dialog { get { return NativeDialogPlugin.Open; } }

	[Fact]
	public void ContentGate_PurchaseAnsweredUnpaid_GateStaysClosed()
	{
		StartCase();
		Do("tap START"); // home lies behind the full-game gate
		// The gate's dialog offers the price as its OK answer.
		Assert.Equal("€ 3.99", Dialog.okButton);
		// Without StoreStandIn.SucceedNextPurchase the purchase comes back unpaid, so nothing is
		// unlocked or saved.
		Do("answer € 3.99", "wait 0.5");
		Assert.False(IAPController.Instance.IsPremiumUnlocked);
		Assert.False(EpicPrefs.GetBool("PremiumUnlocked", false, true));
		Assert.Equal(I2.Loc.ScriptLocalization.fullGame_purchaseFailure, Dialog.message);
		// The answer to the dialog is routed back to the GameController object.
		Assert.Equal("GameController", Dialog.returnGameObjectName);
		Assert.False(Up("StepCounterPanel"));

		Do("answer " + Dialog.cancelButton);
		// Cancelling the failure dialog leaves the gate shut. The next START then shows the gate
		// message instead of the step counter.
		Assert.False(GameController.Instance.contentGateIsOpen);
		Do("tap START");
		Assert.Equal(I2.Loc.ScriptLocalization.fullGame_contentGate, Dialog.message);
		Assert.False(Up("StepCounterPanel"));
		PlayerPrefs.SetInt("EpicPrefs.e.PremiumUnlocked", 1); // written by hand, not encrypted
		Restart();
		// The unlock is read back through EpicPrefs with its encryption flag set, so the plain
		// value written by hand is not taken as a purchase.
		Assert.False(IAPController.Instance.IsPremiumUnlocked);
	}

	[Fact]
	public void FullGame_PaidPurchaseFromStartScreen_UnlocksAndIsRemembered()
	{
		StoreStandIn.SucceedNextPurchase();
		Do("click UnlockFullGameButton", "answer € 3.99", "wait 0.5");
		Assert.True(IAPController.Instance.IsPremiumUnlocked);
		Assert.True(EpicPrefs.GetBool("PremiumUnlocked", false, true));
		Assert.Equal(I2.Loc.ScriptLocalization.fullGame_purchaseSuccess, Dialog.message);
		// After a paid purchase the unlock button is gone and the start screen offers a new case.
		Assert.False(Up("UnlockFullGameButton"));
		Assert.Equal("New case", Text("NewCaseButton"));
	}

	[Fact]
	public void Share_GivesAFreeRideAndCountsIt()
	{
		StartCase();
		Do("tap NewspaperBoy", "wait 0.5", "click BuyBoosterButton", "click FreeRidesButton");
		FB.SucceedNextShare();
		Do("click ShareButton", "wait 2");
		Assert.Equal(1, Var("shareCounter"));
		Assert.Equal(1, Var("FB_Image"));
		// The share result is also sent as an analytics event with postSuccess set.
		Assert.Equal(true, Play.Event("SHARE_RESULT")["postSuccess"]);
		Assert.Equal(string.Format(I2.Loc.ScriptLocalization.ShareThanksText, "2"), Dialog.message);
		Assert.Equal("1", Host.FindAny("BoosterAmountText").GetComponent<Text>().text);
	}

	[Fact]
	public void Share_CancelledThenTooSoonThenOverTheLimit()
	{
		StartCase();
		Do("tap NewspaperBoy", "wait 0.5", "click BuyBoosterButton", "click FreeRidesButton");
		Do("click ShareButton", "wait 2"); // the stand-in answers cancelled
		Assert.Equal(0, Var("shareCounter"));
		Assert.Equal(I2.Loc.ScriptLocalization.ShareErrorTitle, Dialog.title);

		// The last share time is stored as a tick count in a string. Setting it 9.5 minutes back
		// makes the next share too soon.
		DialogueLua.SetVariable("lastShareTime", DateTime.Now.AddMinutes(-9.5).Ticks.ToString());
		Do("click ShareButton");
		Assert.Equal(string.Format(I2.Loc.ScriptLocalization.WaitToShareText, "52"), Dialog.message);
		// The message and the SHARING event must agree on the minutes left.
		Assert.Equal(52, Play.Event("SHARING")["remainingMins"]);

		DialogueLua.SetVariable("shareCounter", 3);
		Do("click ShareButton");
		Assert.Equal(I2.Loc.ScriptLocalization.NoSharesLeftText, Dialog.message);
		// With the counter at 3 no share is left, and the event reports -1 minutes.
		Assert.Equal(-1, Play.Event("SHARING")["remainingMins"]);
	}

	[Fact]
	public void Tutorial_ShownOnceOnly_AndRemembered()
	{
		StartCase();
		// Unity names an instantiated prefab with a (Clone) suffix, so this checks that the map
		// tutorial prefab was created.
		Assert.True(Up("Tutorial_MapOpened(Clone)"));
		Do("click TutorialCloseButton", "click NotesButton", "click NotebookCloseButton");
		Assert.Equal(ScreenID.Map, GUIController.Instance.CurrentScreenID);
		Assert.False(Up("Tutorial_MapOpened(Clone)"));
		// The shown tutorial is recorded in the tutorial save data, so it stays closed from then
		// on.
		Assert.Contains("0 ", EpicPrefs.GetString(TutorialController.TUTORIAL_SAVE_DATA_NAME, true));
	}

	[Fact]
	public void Tutorial_FromLua_TriggerOnceButShowEveryTime()
	{
		StartCase();
		Do("click TutorialCloseButton");
		Lua.Run("TriggerTheTutorial(\"90\", \"ProfileScreenOpened\")");
		Assert.True(Up("Tutorial_ProfileScreenOpened(Clone)"));
		Do("click TutorialCloseButton");
		Lua.Run("TriggerTheTutorial(\"90\", \"ProfileScreenOpened\")");
		// A second trigger with the same arguments shows nothing, while ShowTutorial shows the map
		// tutorial again even though it was already seen.
		Assert.False(Up("Tutorial_ProfileScreenOpened(Clone)"));
		Lua.Run("ShowTutorial(\"MapOpened\")");
		Assert.True(Up("Tutorial_MapOpened(Clone)"));
	}

	[Fact]
	public void Analytics_LuaEventWithStandardParams_CountersSavedOnFocusLoss()
	{
		StartCase(Play.Opens("NewspaperBoy", 20));
		Play.Enter("NewspaperBoy", 100);
		Do("click Continue", "click Continue", "focus off");
		var p = Play.Event("CaseSolved");
		// The order of the keys is asserted too: conversation and entry come first, then the rest
		// in a fixed order.
		Assert.Equal(new[] { "conversation", "entry", "case1caseProgress", "Crane_Favour", "totalSteps", "nOfCasesPurchased", "nOfBoosterPurchases", "nOfCaseCompletions", "curCaseId", "caseProgress" }, p.Keys);
		Assert.Equal("Ending", p["conversation"]);
		Assert.Equal(100, Convert.ToInt32(p["case1caseProgress"]));
		Assert.Equal(100, p["totalSteps"]);
		// Losing focus writes the counters into the analytics save.
		Assert.Contains("\"nOfCaseCompletions\":1", EpicPrefs.GetString(AnalyticsController.ANALYTICS_SAVE_DATA_NAME, true));
	}

	[Fact]
	public void Analytics_ANewDayCountsOnceWhenTheGameComesBack()
	{
		long old = DateTime.Now.AddDays(-3).Ticks;
		// Saved data whose install day and last-played day are both three days back.
		EpicPrefs.SetString(AnalyticsController.ANALYTICS_SAVE_DATA_NAME, "{\"daysPlayedFromInstall\":2,\"daysPlayedSinceCaseStart\":2,\"installDayTick\":" + old + ",\"lastPlayedDayTick\":" + old + "}", true);
		StartCase();
		Do("focus off", "focus on", "focus off");
		Assert.Contains("\"daysPlayedFromInstall\":3", EpicPrefs.GetString(AnalyticsController.ANALYTICS_SAVE_DATA_NAME, true));
		// Two focus losses with a return between them add one played day, not two, and the days
		// since the case start stay at 2.
		Assert.Contains("\"daysPlayedSinceCaseStart\":2", EpicPrefs.GetString(AnalyticsController.ANALYTICS_SAVE_DATA_NAME, true));
	}

	[Fact]
	public void DeveloperConsole_FivePresses_LuaHistorySuggestions_CrashReports()
	{
		Do("click NewCaseButton", "wait 3", "click CaseSelectionBackButton");
		// Four presses on the settings button do nothing; the fifth opens the console.
		for (int i = 0; i < 4; i++) Do("click SettingsButton");
		Assert.False(Up("ConsolePanel"));
		Do("click SettingsButton");
		Assert.True(Up("ConsolePanel"));
		Do("type ConsoleInputField Variable[\"debugMode\"] = 3", "click ConsoleDoneButton");
		Assert.Equal(3, Var("debugMode"));
		Do("click ConsoleHistoryButton");
		// The history button brings back the last command that was run.
		Assert.Equal("Variable[\"debugMode\"] = 3", Host.Find("ConsoleInputField").GetComponent<InputField>().text);
		Do("click ConsoleSuggestionButton");
		Assert.Equal("ShowTutorial(\"MapOpened\")", Host.Find("ConsoleInputField").GetComponent<InputField>().text);

		CrashReport.Add("boom");
		Host.Step(); // OnGUI runs every frame
		Assert.Contains("Crash reports:", GUI.Drawn);
		Assert.Equal(16, GUI.skin.label.fontSize); // GUITools sizes the crash-report GUI
		Assert.Contains(GUI.Drawn, d => d.StartsWith("Crash: "));
	}

	[Fact]
	public void Pedometer_DebugModesFromProfile_TestStepsWhileWalking()
	{
		StartCase();
		Do("click ProfileButton", "click PedometerModeButton", "click PedometerModeButton", "click PedometerModeButton");
		Assert.Equal("Debug Mode: 0", Text("PedometerModeText"));
		Do("click ProfileBackButton", "tap NewspaperBoy", "click WalkButton");
		// In debug mode 0, the hidden button and a held Space add test steps while walking, which
		// pushes the case steps over 5.
		for (int i = 0; i < 3; i++) Do("click HiddenStepButton");
		Host.HoldKey(KeyCode.Space, true);
		Do("wait 0.5");
		Host.HoldKey(KeyCode.Space, false);
		Assert.True(GameController.Instance.TotalCaseSteps > 5);
	}

	[Fact]
	public void Obb_MissingAtStart_ExplainsAndQuits()
	{
		Restart(() => File.Delete(GooglePlayObbDownloadManager.MainObbPath)); // written once, into the new data folder
		Assert.Equal(I2.Loc.ScriptLocalization.missing_resources_explanation, Dialog.message);
		Do("answer " + Dialog.okButton);
		// Accepting the explanation asks the game to quit.
		Assert.True(Host.QuitRequested);
	}

	// Android 6-7 ask for storage first; granted or denied, the check follows.
	[Theory]
	[InlineData(true, true)]
	[InlineData(false, true)]
	public void Obb_StoragePermissionOnAndroid6(bool granted, bool checkedObb)
	{
		string os = SystemInfo.operatingSystem;
		// The OS string is restored in finally because it is static and shared by all tests.
		try
		{
			// The host is reset and the OS string changed before the scenes load, so the game
			// starts as it would on Android 6.
			Host.Reset();
			SystemInfo.operatingSystem = "Android OS 6.0 / API-23 (MRA58K)";
			// Emptying the granted list makes the storage request come back denied.
			if (!granted) UniAndroidPermission.Granted.Clear();
			Scenes.RegisterAll();
			File.Delete(GooglePlayObbDownloadManager.MainObbPath);
			Host.LoadScene(Scenes.StartScene);
			Host.Step(3);
			// Both cases expect the OBB check to run, and because the file was deleted the check
			// opens a dialog.
			Assert.Equal(checkedObb, Dialog != null);
			Assert.Equal(!granted, Logged("Denied Android permission"));
		}
		finally { SystemInfo.operatingSystem = os; }
	}
}
