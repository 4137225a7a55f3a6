// Tests of jobs 6 and 7: tasks from the dialogue with their in-game notifications, the notebook and the interrogation.
using System.Linq;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class NotebookTests : StoryTest
{
	/// <summary>
	/// Lua passed to Conversation to set up the interrogation tests: it makes entries 1 and 2 of
	/// the case1evidence quest active, and those tests then pick evidence items 1 and 2 in the
	/// notebook.
	/// </summary>
	const string Evidence12 = "Quest[\"case1evidence\"].Entry_1_State = \"active\"; Quest[\"case1evidence\"].Entry_2_State = \"active\"";

	/// <summary>
	/// Finds the notebook entry on screen with this type and id. First throws when nothing matches,
	/// so a missing entry fails the test at this call.
	/// </summary>
	static NotebookScreenItem Item(NotebookItemTypes type, int id)
	{
		return Object.FindObjectsOfType<NotebookScreenItem>().First(i => i.type == type && i.id == id);
	}

	/// <summary>
	/// Taps the entry, presses its use button, then waits a second for the result.
	/// </summary>
	static void Use(NotebookItemTypes type, int id) { Tap(Item(type, id)); Do("click UseButton", "wait 1"); }

	/// <summary>
	/// The current page is the one of the three dots that shows the DotActive texture. Single
	/// throws unless exactly one dot does.
	/// </summary>
	static int Page() { return Enumerable.Range(0, 3).Single(i => Host.Find("Dot" + i).GetComponent<Image>().sprite.texture.name == "DotActive"); }

	/// <summary>
	/// A negative dx moves to the next page; the tests go from page 0 to page 1 with -300. The wait
	/// lets the scroll settle on a page.
	/// </summary>
	static void Swipe(float dx) { Host.Drag(Host.Find("NotebookScroll"), new Vector2(dx, 0)); Do("wait 1.2"); }

	/// <summary>
	/// Null when no notification is up, so a test can check that none is left.
	/// </summary>
	static string Notification() { return Up("InGameNotification") ? Text("NotificationText") : null; }

	[Fact]
	public void TasksShowQueuedNotificationsAndOpenNotebook()
	{
		Conversation(10, "SetToDoItemAsActive(1)");
		Assert.Equal("Ask the newspaper boy on Fleet Street what he saw.", Notification());
		Assert.False(Up("CheckedMark"));
		Do("wait 5", "click Here's a penny for your trouble.", "wait 1");
		Assert.Equal("success", QuestLog.GetQuestEntryState("case1todo", 1).ToString().ToLower());
		// Completing task 1 shows its notice again, this time with the check mark.
		Assert.Equal("Ask the newspaper boy on Fleet Street what he saw.", Notification());
		Assert.True(Up("CheckedMark")); // done
		Do("wait 4.6");
		Assert.Equal("Report to Inspector Gray at the police station.", Notification()); // queued behind it
		Assert.False(Up("CheckedMark"));
		Do("click InGameNotification");
		// Tapping the notification opens the notebook on the first page, with the task's icon
		// showing.
		Assert.Equal(ScreenID.Notebook, Screen());
		Assert.Equal(0, Page());
		Assert.True(Item(NotebookItemTypes.TODO, 1).iconItem.gameObject.activeSelf);
	}

	[Fact]
	public void RepeatedTaskIsNotRenotifiedAndSideQuestOpensProfile()
	{
		NewCase();
		Lua.Run("SetToDoItemAsActive(1); SetToDoItemAsActive(1); SetSideQuestAsDone(1)");
		// The second activation of the same task is only logged and never queued.
		Assert.True(Logged("Duplicated activation of To Do item: 1"));
		Do("wait 4.6");
		Assert.Equal("Read the writing on the wall.", Notification()); // the title before "_" is cut
		Assert.True(Up("CheckedMark"));
		Do("click InGameNotification");
		// A side-quest notice opens the profile screen instead of the notebook.
		Assert.Equal(ScreenID.Profile, Screen());
		Do("wait 5");
		// Nothing is left at this point, so task 1 was notified only once.
		Assert.Null(Notification());
	}

	[Fact]
	public void NotebookPagesSnapWithDotsAndShowDetails()
	{
		NewCase();
		Do("click SkipIntroButton", "click NotesButton");
		Assert.Equal(ScreenID.Notebook, Screen());
		Assert.Equal(0, Page());
		Tap(Item(NotebookItemTypes.TODO, 1));
		Assert.Equal("Ask the newspaper boy on Fleet Street what he saw.", Text("DetailsTitle"));
		Do("click DetailsCloseButton");
		Swipe(-300);
		Assert.Equal(1, Page());
		Swipe(-300);
		Swipe(-300); // no page past the last
		Assert.Equal(2, Page());
		// On the last page the scroll sits exactly at its right end.
		Assert.Equal(1f, Host.Find("NotebookScroll").GetComponent<ScrollRect>().horizontalNormalizedPosition);
		Swipe(20); // too short: snaps back
		Assert.Equal(2, Page());
		Tap(Item(NotebookItemTypes.PROFILE, 3));
		Assert.Equal("Inspector Gray", Text("DetailsTitle"));
		Assert.True(Item(NotebookItemTypes.PROFILE, 3).iconItem.gameObject.activeInHierarchy); // his picture shows in the list
		Assert.StartsWith("A tired inspector", Text("DetailsProfileText"));
		Assert.True(Up("ProfileImage") && !Up("EvidenceImage"));
		Do("click DetailsCloseButton", "click NotebookCloseButton");
		Assert.Equal(ScreenID.DialogueScene, Screen()); // back where it was opened
	}

	[Fact]
	public void InterrogationSendsChosenItemsBackToDialogue()
	{
		Conversation(14, Evidence12);
		Do("click Show him a piece of evidence.", "wait 1");
		Assert.Equal(ScreenID.Notebook, Screen());
		// Asking for evidence opens the notebook on page 1, where the items are. Asking who lied
		// opens page 2, where the profiles are.
		Assert.Equal(1, Page());
		Use(NotebookItemTypes.ITEM, 2);
		// The chosen item's id lands in the chooseEvidence variable, and the dialogue goes on.
		Assert.Equal(2, Var("chooseEvidence"));
		Assert.Equal(ScreenID.DialogueScene, Screen());
		Assert.Contains("My receipt... Yes, I sold him meat that night.", Texts());
		Do("click Point out who lied to you.", "wait 1");
		Assert.Equal(2, Page());
		Use(NotebookItemTypes.PROFILE, 6);
		Assert.Equal(6, Var("chooseEvidence"));
		Assert.Contains("Alright... it was me.", Texts());
		// Naming the right profile completes task 4.
		Assert.Equal("success", QuestLog.GetQuestEntryState("case1todo", 4).ToString().ToLower());
	}

	[Fact]
	public void NotebookButtonInInterrogationOffersTheChoice()
	{
		Conversation(14, Evidence12);
		Do("click NotesButton", "wait 1");
		Use(NotebookItemTypes.ITEM, 2);
		Assert.Equal(2, Var("chooseEvidence"));
		Assert.Contains("My receipt... Yes, I sold him meat that night.", Texts());
	}

	[Fact]
	public void WrongKindOfItemShowsMessageAndKeepsChoosing()
	{
		Conversation(14, Evidence12 + "; Actor[\"Inspector_Gray\"].known = true");
		Do("click Show him a piece of evidence.", "wait 1");
		Swipe(-300);
		// Page 2 holds the profiles. Offering a profile when evidence is asked for shows a
		// message, keeps the notebook open and leaves chooseEvidence at 0.
		Use(NotebookItemTypes.PROFILE, 3);
		Assert.Equal("You can't use this here.", Text("MessageText"));
		Assert.Equal(ScreenID.Notebook, Screen());
		Assert.Equal(0, Var("chooseEvidence"));
		Do("click MessageOkButton");
		Swipe(300);
		Use(NotebookItemTypes.ITEM, 1);
		Assert.Equal(1, Var("chooseEvidence"));
		Assert.Contains("That proves nothing, detective.", Texts());
	}

	[Theory]
	[InlineData(false, "Nothing to show? Then let me go home.")]
	[InlineData(true, "Can't make up your mind? Take your time.")]
	public void ClosingNotebookInInterrogationSendsMinus10(bool profile, string reply)
	{
		Conversation(14, Evidence12);
		Do("click Show him a piece of evidence.", "wait 1");
		if (profile)
		{
			Use(NotebookItemTypes.ITEM, 2);
			Do("click Point out who lied to you.", "wait 1");
		}
		Do("click NotebookCloseButton", "wait 1");
		// Closing without a choice sends -10 in both modes; only the reply differs.
		Assert.Equal(-10, Var("chooseEvidence"));
		Assert.Equal(ScreenID.DialogueScene, Screen());
		Assert.Contains(reply, Texts());
	}
}
