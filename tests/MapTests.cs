// Jobs 8-10: the case map and walking, waiting and timed paths, encounters on a path; and the rules they rest on.
using System.Linq;
using com.jallelio.androidplugins;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using SentEvent = UnityEngine.Analytics.Analytics.Event;

// Shared steps of the map tests.
public abstract class MapTest : GameTest
{
	protected static MapController Map { get { return MapController.Instance; } }

	// Walks to the newspaper boy and talks to him: Police opens, and the Graffity encounter waits on NewspaperBoy_Police
	// (140 steps, the encounter at 40 %: step 56).
	protected static void MeetNewspaperBoy()
	{
		Do("tap NewspaperBoy", "click WalkButton", "walk 100", "wait 3", "click EnterButton",
			"click Here's a penny for your trouble.", "click Continue", "wait 1");
	}

	protected static SentEvent Event(string name)
	{
		return UnityEngine.Analytics.Analytics.SentEvents.LastOrDefault(e => e.name == name);
	}

	protected static string Dialog { get { return NativeDialogPlugin.Open == null ? null : NativeDialogPlugin.Open.title; } }
}

public class MapTests : MapTest
{
	// ---- job 8: map and walking ----

	[Fact]
	public void TheMapOffersOpenPlacesAndAPathCostsItsLengthInSteps()
	{
		StartCase();
		Assert.Contains("Places: START, NewspaperBoy\n", Commands.Show()); // Police is still closed
		Do("tap NewspaperBoy");
		Assert.Equal("NEWSPAPER BOY", Text("MessageText"));
		Assert.Equal("Walk 100 steps", Text("WalkButton")); // (300 + 200 px) * 0.25 units * 0.8 steps
		Assert.Equal("Wait 1 min", Text("WaitButton")); // at 2 steps a second
		Do("wait 0.3", "click ClosePanelButton");
		Assert.Null(Map.DestinationLocation);
		Assert.Null(Host.Find("StepCounterPanel"));
	}

	[Fact]
	public void AWalkCountsDownToArrivalThenTheIconGoesThereAndThePlaceIsEntered()
	{
		StartCase();
		Do("tap NewspaperBoy", "click WalkButton", "walk 60", "wait 4"); // the permission check at 3 s lets it go on
		Assert.Equal("40", Text("StepCounterText"));
		Assert.Null(Dialog);
		Assert.True(PedometerPlugin.IsCounting);

		Do("walk 40", "wait 0.5");
		Vector3 icon = Host.Find("PlayerIcon").transform.position, place = Host.Find("NewspaperBoy").transform.position;
		Assert.InRange(icon.x, 1f, place.x - 1f); // on its way along the path
		Assert.NotNull(Event("PathFinish"));
		Do("wait 2");
		Assert.Equal("NewspaperBoy", DialogueLua.GetVariable("currentLocation").AsString);
		Assert.Equal((Vector2)place, (Vector2)Host.Find("PlayerIcon").transform.position);
		Do("click EnterButton");
		Assert.Contains("Extra, extra!", Commands.Show());
	}

	[Fact]
	public void TheWayBackTakesTheReversedPath()
	{
		StartCase();
		MeetNewspaperBoy();
		Do("tap Police", "click WalkButton", "walk 60", "click GoButton", "click Continue", "wait 1", "walk 80", "wait 3",
			"click ClosePanelButton", "tap NewspaperBoy"); // Police_NewspaperBoy: NewspaperBoy_Police made backwards
		Assert.Equal("Walk 140 steps", Text("WalkButton"));
		Do("click WalkButton", "walk 140", "wait 0.5");
		Vector3 icon = Host.Find("PlayerIcon").transform.position; // first east along Police's street (y 62.5)
		Assert.Equal(62.5f, icon.y, 3);
		Assert.InRange(icon.x, -87f, -1f);
		Do("wait 3");
		Assert.Equal("NewspaperBoy", Map.CurrentLocation.name);
	}

	[Fact]
	public void CancellingAWalkAsksFirst()
	{
		StartCase();
		Do("tap NewspaperBoy", "click WalkButton", "walk 40", "click StartStopButton");
		Assert.Equal("Cancel walk", Dialog);
		Do("answer No", "walk 10");
		Assert.Equal("50", Text("StepCounterText"));
		Do("click StartStopButton", "answer Yes");
		Assert.False(PedometerPlugin.IsCounting);
		Assert.Equal(0, Map.AvailableSteps);
		Assert.NotNull(Event("PathCancel"));
		Assert.Equal("Walk 100 steps", Text("WalkButton"));
	}

	// ---- job 9: waiting and timed paths ----

	[Fact]
	public void WaitingTravelsByTime()
	{
		StartCase();
		Do("click ProfileButton");
		for (int i = 0; i < 6; i++)
			Do("click PedometerModeButton");
		Assert.Equal("Debug Mode: 3", Text("PedometerModeText")); // time runs 50 times faster: 100 steps a second
		Do("key escape", "tap NewspaperBoy", "click WaitButton");
		Assert.Equal("1", Text("StepCounterText")); // minutes
		Assert.True(Logged("[Notification] Schedule Notification: You have reached NEWSPAPER BOY."));
		Host.RealTime = true;
		Do("wait 1.3");
		Host.RealTime = false;
		Do("wait 2");
		Assert.Equal("NewspaperBoy", Map.CurrentLocation.name);
		Assert.NotNull(Event("OnEventWait"));
	}

	[Fact]
	public void ATimeLimitedPathTimesOutAndStartsOver()
	{
		StartCase();
		DialogueLua.SetVariable("time_of_START_NewspaperBoy", 2); // seconds
		Do("tap NewspaperBoy");
		Assert.False(Host.Find("WaitButton").GetComponent<Button>().interactable);
		Do("click WalkButton", "walk 30");
		Host.RealTime = true;
		Do("wait 2.3");
		Assert.Equal("Time out", Dialog);
		Assert.Equal(0, Map.AvailableSteps);
		Assert.False(PedometerPlugin.IsCounting);
		Assert.NotNull(Event("PathTimeout"));
	}

	[Fact]
	public void ATimedWalkInTheBackgroundNotifiesAsTimeRunsOut()
	{
		StartCase();
		DialogueLua.SetVariable("time_of_START_NewspaperBoy", 4);
		Do("tap NewspaperBoy", "click WalkButton", "focus off", "walk 10");
		Host.RealTime = true;
		Do("wait 2.4"); // half the time gone
		Assert.Contains("TriggerNotification: Hurry up | 1 minutes left to reach NEWSPAPER BOY.", NotificationPlugin.Calls);
	}

	// ---- job 10: encounters ----

	[Fact]
	public void AnEncounterStopsTheWalkAtItsStepAndItsConversationLeadsBackToTheWalk()
	{
		StartCase();
		MeetNewspaperBoy();
		Do("tap Police");
		Assert.Equal("Walk 140 steps", Text("WalkButton"));
		Do("click WalkButton", "walk 55");
		Assert.Equal("85", Text("StepCounterText"));
		Do("walk 5");
		Assert.Equal("Encounter", Text("MessageText"));
		Assert.Equal(31, Event("OnPathEvent").parameters["encounterConvId"]);
		Do("click GoButton");
		Assert.Contains("THE BUTCHER KNOWS", Commands.Show());
		Do("click Continue", "wait 1");
		Assert.False(DialogueLua.GetVariable("encounter_Graffity").AsBool);
		Assert.Equal("80", Text("StepCounterText"));
		Do("walk 80", "wait 3");
		Assert.Equal("Police", Map.CurrentLocation.name);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AnEncounterCanSendThePlayerOnATimedDetour(bool inTime)
	{
		StartCase();
		MeetNewspaperBoy();
		// Gray sends the player to the morgue (Police_Morgue, 260 steps); at step 156 the butcher is seen and followed
		// by the back streets, within the detour's time.
		Do("tap Police", "click WalkButton", "walk 60", "click GoButton", "click Continue", "wait 1", "walk 80", "wait 3",
			"click EnterButton", "click Continue", "click Continue", "wait 1");
		MapPath detour = Map.GetComponentsInChildren<MapPath>(true).First(p => p.name == Scenes.Detour);
		detour.timeLimit = inTime ? 4 : 2; // seconds
		Do("tap Morgue", "click WalkButton", "walk 156", "click GoButton", "click Continue", "wait 0.5");
		Assert.Equal(detour, Map.CurrentPath);
		Assert.Equal("1 minutes left", Text("SubMessageText"));
		if (inTime)
		{
			Do("walk 30", "focus off"); // then in the background past the timed callbacks at 50 and 75 %
			Host.RealTime = true;
			Do("wait 3.2");
			Host.RealTime = false;
			Assert.Contains("TriggerNotification: Hurry up | Only 1 minutes left to reach MORGUE!", NotificationPlugin.Calls);
			Do("walk 74", "focus on", "wait 5"); // the icon goes the 260 steps in 4 s
			Assert.Equal(1, Var("Hale_Favour"));
			Assert.Equal("Morgue", Map.CurrentLocation.name);
			return;
		}
		Host.RealTime = true;
		Do("wait 2");
		Assert.Equal("Time out", Dialog);
		Assert.Equal("Police_Morgue", Map.CurrentPath.name);
		Assert.Equal(156, Map.AvailableSteps); // the detour's failure keeps the way walked
	}

	// ---- rules ----

	[Theory]
	[InlineData("START_Police", "Walk 120 steps", false)] // Lua path_for_ names another path
	[InlineData("Nowhere", "Walk 100 steps", true)] // a missing path is made from the reversed one
	public void LuaCanRedirectAPairOfPlaces(string path, string walk, bool made)
	{
		StartCase();
		DialogueLua.SetVariable("path_for_START_NewspaperBoy", path);
		Do("tap NewspaperBoy");
		Assert.Equal(walk, Text("WalkButton"));
		Assert.Equal(made, Logged("[MapController] Required path was not found! Creating one."));
	}

	[Fact]
	public void TappingTheCurrentPlaceEntersItsConversationIfItHasOne()
	{
		StartCase();
		Do("tap NewspaperBoy", "click WalkButton", "walk 100", "wait 3", "click ClosePanelButton", "tap NewspaperBoy");
		Assert.Equal("Reached", Text("StepsMessageText"));
		Do("click EnterButton", "click Here's a penny for your trouble.", "click Continue", "wait 1", "tap NewspaperBoy");
		Assert.Null(Map.DestinationLocation); // conversation_for_NewspaperBoy is 0 now
		Assert.Null(Host.Find("StepCounterPanel"));
	}
}
