// Jobs 11, 12, 16 and 17: ride boosters, the find-the-wife minigame, the profile's rank, save and continue.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using com.jallelio.androidplugins;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests : MapTest
{
	const string Booster = StepCounterPanel.BOOSTER_SAVE_DATA_NAME;

	// ---- job 11: ride boosters ----

	[Fact]
	public void ARideCountsTheStepsDownToArrivalAndTheRidesLeftAreKept()
	{
		StartCase();
		Do("tap NewspaperBoy", "click BuyBoosterButton", "click booster1_3rides"); // Lua booster1Config = 3 rides
		Assert.Equal("3", Text("BoosterAmountText"));
		Do("click UseBoosterButton", "click WalkButton");
		Assert.InRange(int.Parse(Text("StepCounterText")), 1, 99);
		Do("wait 3");
		Assert.Equal("NewspaperBoy", Map.CurrentLocation.name);
		Assert.False(PedometerPlugin.IsCounting);
		Assert.NotNull(Event("BoosterStart"));
		Restart();
		Do("click ContinueButton", "wait 3");
		Assert.Equal("2", Text("BoosterAmountText"));
	}

	[Fact]
	public void ATimedBoosterExpiresWhenItsTimeIsUp()
	{
		StartCase();
		Do("tap NewspaperBoy", "click BuyBoosterButton", "click booster2_1hr"); // Lua booster2Config = -60 minutes
		Assert.Equal("1", Text("BoosterAmountText")); // hours
		// An hour and a minute pass while the game is closed: the saved booster clock is that much older.
		string json = EpicPrefs.GetString(Booster, true);
		long tick = long.Parse(Regex.Match(json, "\"boosterLastProcessingTick\":(\\d+)").Groups[1].Value);
		EpicPrefs.SetString(Booster, json.Replace(tick.ToString(), (tick - TimeSpan.FromMinutes(61).Ticks).ToString()), true);
		Restart();
		Do("click ContinueButton", "wait 3", "tap NewspaperBoy", "wait 0.5");
		Assert.NotNull(Event("BoosterExpired"));
		Assert.NotNull(Host.Find("BuyBoosterButton"));
		Assert.Null(Host.Find("UseBoosterButton"));
	}

	[Fact]
	public void ARideStopsAtAnEncounterOnItsPath()
	{
		StartCase();
		MeetNewspaperBoy();
		Do("tap Police", "click WalkButton", "walk 20", "click BuyBoosterButton", "click booster1_3rides", "click UseBoosterButton", "wait 2");
		Assert.Equal("Encounter", Text("MessageText"));
		// Stopped at the encounter's step 56 of 140, though 20 of them were walked before the ride.
		Assert.Equal("84", UnityEngine.Object.FindObjectsOfType<Text>(true).First(t => t.name == "StepCounterText").text);
		Assert.Equal("2", Text("BoosterAmountText"));
		Assert.Equal(31, Event("OnBoosterEvent").parameters["encounterConvId"]);
	}

	[Fact]
	public void ABoosterWithoutLuaConfigGivesNothing()
	{
		StartCase();
		DialogueLua.SetVariable("booster1Config", 0);
		Do("tap NewspaperBoy", "click BuyBoosterButton", "click booster1_3rides");
		Assert.True(Logged("is not configured"));
		Assert.Null(Event("BoosterBoughtSucc"));
		Assert.Null(Host.Find("UseBoosterButton"));
	}

	// ---- job 12: find-the-wife minigame ----

	[Fact]
	public void FindingTheWifeGivesAFreeRideThatFinishesThePath()
	{
		StartCase();
		Do("tap NewspaperBoy", "click RideButton"); // without a booster the ride button opens the search
		Assert.Equal(1, Var("minigamePlayCounter"));
		Assert.True(Up("InstructionsText2")); // "She is somewhere in the city", until she is found
		Transform wife = Host.Find("Wife").transform, map = Host.Find("MinigameMap").transform;
		Host.Drag(map.gameObject, map.position - wife.position); // she comes into the light spot in the middle
		Host.Step(3);
		Assert.NotNull(Host.Find("CongratsText"));
		Assert.False(Up("InstructionsText2"));
		Assert.Equal("1", Text("BoosterAmountText"));
		Assert.NotNull(Event("MINIGAME_PLAYED"));
		Do("click MinigameButton", "wait 3");
		Assert.Equal("NewspaperBoy", Map.CurrentLocation.name);
	}

	[Fact]
	public void CancellingTheSearchAsksFirst()
	{
		StartCase();
		Do("tap NewspaperBoy", "click RideButton");
		Do("click MinigameButton");
		Assert.Equal("Stop the search?", NativeDialogPlugin.Open.message);
		Do("answer No");
		Assert.NotNull(Host.Find("FindWifeMinigame"));
		Do("click MinigameButton", "answer Yes");
		Assert.Null(Host.Find("FindWifeMinigame"));
		Assert.NotNull(Event("MINIGAME_CANCELLED"));
		Assert.Null(Host.Find("UseBoosterButton"));
	}

	// ---- job 16: profile and rank ----

	static int Stars()
	{
		return Host.Find("ProfileScreen").GetComponentsInChildren<Image>().Count(i => i.name.StartsWith("Star") && i.enabled);
	}

	[Fact]
	public void TheProfileShowsTheRankAndStepsBringTheNextWithANotice()
	{
		StartCase();
		Do("click ProfileButton");
		Assert.Equal("Rookie", Text("RankLabelText"));
		Assert.Equal(1, Stars());
		Do("key escape");
		DialogueLua.SetVariable("nOfStepsPerRankStar", 50);
		Do("tap NewspaperBoy", "click WalkButton", "walk 60", "wait 5"); // after the task's notice
		Assert.Equal("You reached a new rank! Constable", Text("NotificationText"));
		Do("click InGameNotification");
		Assert.Equal("Constable", Text("RankLabelText"));
		Assert.Equal(2, Stars());
	}

	// ---- job 17: save and continue ----

	[Fact]
	public void ContinueRestoresTheMapAndTheStory()
	{
		StartCase();
		MeetNewspaperBoy();
		Restart();
		Do("click ContinueButton", "wait 3");
		Assert.Equal("NewspaperBoy", Map.CurrentLocation.name);
		Assert.Contains("Places: START, NewspaperBoy, Police\n", Commands.Show());
		Assert.Equal(11, Var("conversation_for_Police"));
	}

	[Fact]
	public void ContinueRestoresAWaitingEncounter()
	{
		StartCase();
		MeetNewspaperBoy();
		Do("tap Police", "click WalkButton", "walk 60");
		Restart();
		Do("click ContinueButton", "wait 3");
		Assert.Equal("Encounter", Text("MessageText"));
		Assert.Equal(60, Map.AvailableSteps);
		Do("click GoButton");
		Assert.Contains("THE BUTCHER KNOWS", Commands.Show());
	}

	[Fact]
	public void ContinueAfterAnInterruptedWaitReportsItAndKeepsTheWay()
	{
		StartCase();
		Do("tap NewspaperBoy", "click WaitButton");
		Host.RealTime = true;
		Do("wait 1.2"); // 2 steps a second, saved as they come
		Host.RealTime = false;
		Restart();
		Do("click ContinueButton", "wait 3");
		int steps = Map.AvailableSteps; // 2 unless the machine is slow
		Assert.InRange(steps, 2, 98);
		Assert.Equal(steps, Event("FailedWalkStart").parameters["pathProgress"]); // % of the 100-step path
		Assert.Equal("NewspaperBoy", Map.DestinationLocation.name);
	}
}
