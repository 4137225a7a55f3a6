// Tests of jobs 1-5, 20 and 23: start screen, loading the main scene, case selection, name screen, dialogue scenes,
// language and the back button, with the rules and branches they rest on.
using System;
using System.Linq;
using com.jallelio.androidplugins;
using I2.Loc;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public abstract class StoryTest : GameTest
{
	protected StoryTest(bool realTime = false) : base(realTime) { }
	protected static string Texts() { return string.Join(" | ", Host.ActiveTexts()); }
	protected static ScreenID Screen() { return GUIController.Instance.CurrentScreenID; }
	protected static bool Sent(string ev) { return Analytics.SentEvents.Any(e => e.name == ev); }

	// New case from the start screen, through case 1's details, up to the name screen.
	protected static void ToNameScreen() { Do("click NewCaseButton", "wait 1", "click BuyStartButton"); }

	protected static void NewCase(string name = "Anna") { ToNameScreen(); Do("type NameInputField " + name, "click NextButton"); }

	// A new case that goes straight to one conversation (as entering a place starts it).
	protected static void Conversation(int id, string lua = null)
	{
		NewCase();
		if (lua != null) Lua.Run(lua);
		GameController.Instance.GoToConversation(id, -1f);
		Do("wait 1");
	}

	// Taps a UI object as the player's finger does.
	protected static void Tap(Component c)
	{
		ExecuteEvents.Execute(c.gameObject, new PointerEventData(EventSystem.current) { clickCount = 1 }, ExecuteEvents.pointerClickHandler);
		Host.Step(3);
	}
}

public class StartAndDialogueTests : StoryTest
{
	[Fact]
	public void StartScreenShowsVersionMusicAndSampleButtons()
	{
		Assert.Contains("build #1.0", Texts());
		AudioSource theme = StartScreen.Instance.GetComponent<AudioSource>();
		Assert.True(theme.isPlaying);
		Assert.Equal("MainTheme", theme.clip.name);
		Assert.True(Up("StartGUI_Phone(Clone)") && Up("Background") && !Up("Background_iPad"));
		Assert.False(Up("ContinueButton"));
		Assert.False(Up("LanguageButton")); // the case 1 build has no language choice
		Assert.Equal("Play sample", Text("NewCaseButton"));
		Assert.True(Up("UnlockFullGameButton"));
	}

	[Fact]
	public void TabletGetsTabletGuiInLandscape()
	{
		Restart(() => UnityEngine.Screen.dpi = 160f); // 1080 x 1920 px at 160 dpi: 13.8 inches
		Assert.True(Up("StartGUI_Tablet(Clone)") && Up("Background_iPad") && !Up("Background"));
		Assert.Equal(ScreenOrientation.LandscapeLeft, UnityEngine.Screen.orientation);
		Assert.Equal("Play sample", Text("NewCaseButton"));
	}

	[Theory]
	[InlineData(SystemLanguage.German, null, "Probe spielen")]
	[InlineData(SystemLanguage.German, "en", "Play sample")]   // the saved choice wins
	[InlineData(SystemLanguage.German, "xx", "Probe spielen")] // an unknown saved code keeps the system's
	[InlineData(SystemLanguage.French, null, "Play sample")]   // unsupported: the first language
	public void StartLanguageFromSystemOrSavedChoice(SystemLanguage system, string saved, string label)
	{
		try
		{
			if (saved != null) PlayerPrefs.SetString("customLanguage", saved);
			Restart(() => Application.systemLanguage = system);
			Assert.Equal(label, Text("NewCaseButton"));
			Assert.Equal(saved == "xx", Logged("Invalid custom language"));
		}
		finally { Application.systemLanguage = SystemLanguage.English; }
	}

	[Fact]
	public void StartButtonsFollowSavedGame()
	{
		NewCase();
		Do("click SkipIntroButton", "click ContinueButton"); // the intro ends on the map, which saves
		Assert.Equal(ScreenID.Map, Screen());
		Restart();
		Assert.Equal("Continue sample", Text("ContinueButton"));
		Assert.Equal("Restart sample", Text("NewCaseButton"));
	}

	[Fact]
	public void StartButtonLoadsMainSceneThenActs()
	{
		Host.Click("CreditsButton");
		Assert.True(Up("LoadingScreen") && !Up("ButtonsPanel"));
		Assert.True(GameController.Instance == null);
		Do("wait 1");
		Assert.NotNull(GameController.Instance);
		Assert.True(Up("CreditsScreen") && Up("ButtonsPanel") && !Up("LoadingScreen"));
	}

	[Fact]
	public void CaseSelectionListsCasesByPurchaseState()
	{
		Do("click CreditsButton", "wait 1", "click CreditsBackButton", "wait 1");
		DialogueLua.SetVariable("case3PurchaseState", 0);
		Do("click NewCaseButton", "wait 1");
		Assert.True(Up("CaseSelectedScreen")); // this build's case is shown at once
		Assert.Contains("Death at the Docks", Text("CaseTitleText"));
		Assert.Equal("", Text("CasePriceText"));
		Do("click CaseSelectedBackButton");
		Assert.True(Up("CaseButton_1") && Up("CaseButton_2") && Up("CaseButton_4") && !Up("CaseButton_3"));
		Transform list = Host.Find("CaseButtons").transform;
		Assert.True(list.Find("CaseButton_1/Installed").gameObject.activeSelf);
		Assert.False(list.Find("CaseButton_2/Installed").gameObject.activeSelf);
		Do("click CaseButton_2");
		Assert.Equal("The Harbour", Text("CaseTitleText"));
		Assert.Equal("€ 3.99", Text("CasePriceText"));
	}

	[Fact]
	public void OtherCasesOpenStoreOrSayNotAvailable()
	{
		Do("click NewCaseButton", "wait 1", "click CaseSelectedBackButton", "click CaseButton_2", "click BuyStartButton");
		Assert.Equal("https://itunes.apple.com/app/id1000000002", Host.LastOpenedURL);
		Assert.True(Sent("OpenAppStorePage2"));
		Do("click CaseSelectedBackButton", "click CaseButton_3", "click BuyStartButton"); // no app id in the configuration
		Assert.Equal("Not available", NativeDialogPlugin.Open.title);
		Assert.True(Sent("CaseNotAvailable"));
		NativeDialogPlugin.Answer(NativeDialogPlugin.Open.okButton);
		DialogueLua.SetVariable("case4Image", "nil"); // no details for the case
		Do("click CaseSelectedBackButton", "click CaseButton_4");
		Assert.False(Up("CaseSelectedScreen"));
		Assert.Equal("Not available", NativeDialogPlugin.Open.title);
	}

	[Fact]
	public void StartingOverSavedGameAsksFirst()
	{
		NewCase();
		Do("click SkipIntroButton", "click ContinueButton");
		Restart();
		Do("click NewCaseButton", "wait 1", "click BuyStartButton");
		Assert.Equal("[Leave case] Leave this case? Your progress in it is lost. <Yes> <No>", NativeDialogPlugin.Open.ToString());
		Do("answer No");
		Assert.True(Up("CaseSelectedScreen"));
		Assert.True(GameController.HasSavedData());
		Do("click BuyStartButton", "answer Yes");
		Assert.Equal(ScreenID.PlayerName, Screen());
		Assert.False(GameController.HasSavedData());
	}

	[Fact]
	public void NameScreenTakesLettersOnlyAndNeedsAName()
	{
		ToNameScreen();
		Assert.Equal(ScreenID.PlayerName, Screen());
		Assert.Contains("disabled", Do("click NextButton"));
		Do("type NameInputField 42 7!");
		Assert.Equal("", Host.Find("NameInputField").GetComponent<InputField>().text);
		Assert.False(Host.Find("NextButton").GetComponent<Button>().interactable);
		Do("type NameInputField Zoë 2nd");
		Assert.Equal("Zoënd", Host.Find("NameInputField").GetComponent<InputField>().text);
		Do("click NextButton", "click ContinueButton");
		Assert.Equal("Zoënd", DialogueLua.GetVariable("playerName").AsString);
		Assert.Contains("You are Zoënd, a private detective", Texts());
	}

	[Fact]
	public void DialogueScenesPickSkinImageAndScrollHistory()
	{
		NewCase();
		SceneController sc = SceneController.Instance;
		Assert.True(sc.parallaxImage.gameObject.activeSelf); // intro has a parallax layer
		Assert.True(Up("SkipIntroButton"));
		Assert.Equal("intro", sc.GetComponent<AudioSource>().clip.name);
		Do("click ContinueButton", "click ContinueButton");
		Assert.True(sc.backImage.gameObject.activeSelf && sc.backImage.sprite != null);
		Do("click Glad to help, Inspector.", "wait 1");
		Assert.Equal(1, Var("Gray_Favour"));
		float y = Host.Find("RegularSkin").transform.position.y;
		string history = Text("PrevDialogueText");
		Assert.Contains("A man was found dead at the docks", history);
		Assert.Contains(">Glad to help, Inspector.</color>", history);
		Assert.Contains("The newspaper boy on Fleet Street saw something", Texts());
		GameController.Instance.GoToConversation(11, -1f); // Gray again: his face shows the favour
		Do("wait 1");
		Assert.True(sc.backExpression.gameObject.activeSelf);
		Assert.Equal(y, Host.Find("RegularSkin").transform.position.y); // the skin scrolls into place and stays there
		DialogueLua.SetVariable("Gray_Favour", 0);
		sc.UpdateNPCStatusForActor("Gray");
		Assert.False(sc.backExpression.gameObject.activeSelf);
		DialogueLua.SetVariable("Gray_Favour", 1);
		sc.UpdateNPCStatusForActor("Gray"); // the same face again after a neutral one
		Assert.True(sc.backExpression.gameObject.activeSelf);
	}

	[Fact]
	public void SceneSoundAfterASilentSceneAndAfterAPause()
	{
		NewCase();
		SceneController sc = SceneController.Instance;
		AudioSource sound = sc.GetComponent<AudioSource>();
		sc.SetupSceneSound(null); // a scene without sound, then one with the sound from before
		sc.SetupSceneSound("intro");
		Do("wait 1");
		Assert.Equal("intro", sound.clip.name);
		sc.PauseSound(); // the start screen, and back within the pause's fade
		Do("wait 0.5");
		sc.Show();
		Do("wait 3");
		Assert.True(sc.IsSceneSoundPlaying);
	}

	[Fact]
	public void FavourBarShowsAfterChoiceInChat()
	{
		NewCase();
		GameController.Instance.GoToConversation(10, -1f);
		Do("wait 1");
		Assert.False(Up("NPCStatusBar"));
		Do("click Here's a penny for your trouble.", "wait 1");
		Assert.Equal(1, Var("Billy_Favour"));
		Assert.True(Up("NPCStatusBar"));
		Assert.Equal(new Color(174f / 255, 213f / 255, 129f / 255, 1f), Host.Find("NPCStatusBar").GetComponent<RawImage>().color);
	}

	[Theory]
	[InlineData(1, "ImageNarrativeSkin")] // narrative over its image ("_intro")
	[InlineData(2, "NarrativeSkin")]      // narrative without an image
	[InlineData(3, "RegularSkin")]
	[InlineData(31, "ImageNarrativeSkin")] // "inspect" keeps the skin it finds (the intro's)
	public void SkinFollowsConversationType(int conversation, string skin)
	{
		Conversation(conversation);
		foreach (string s in new[] { "ImageNarrativeSkin", "NarrativeSkin", "RegularSkin" })
			Assert.Equal(s == skin, Up(s));
	}

	[Fact]
	public void SkipIntroJumpsToShortIntro()
	{
		NewCase();
		Do("click NotesButton", "click NotebookCloseButton"); // back from the notebook, the intro keeps its button
		Do("click SkipIntroButton");
		Assert.Contains("Inspector Gray asked you to look into a death", Texts());
		Assert.False(Up("SkipIntroButton"));
		Assert.True(DialogueLua.GetVariable("available_NewspaperBoy").AsBool);
		Do("click ContinueButton");
		Assert.Equal(ScreenID.Map, Screen());
	}

	[Fact]
	public void ChoosingLanguageChangesTextsAndDialogue()
	{
		TermData line = LocalizationManager.Sources[0].GetTermData("case1_D-E_1_1");
		line.Languages[1] = "London, Herbst 1888. Nebel."; // a translator's new line reaches the case database
		StartScreen.Instance.OnLanguageSettingsPressed();
		Do("wait 1", "click de");
		Assert.False(Host.Find("de").GetComponent<Button>().interactable);
		Assert.Equal("de", PlayerPrefs.GetString("customLanguage"));
		Assert.Equal("German", PixelCrushers.DialogueSystem.Localization.Language);
		Do("click LanguageBackButton");
		Assert.Equal("Probe spielen", Text("NewCaseButton"));
		NewCase();
		Assert.Contains("London, Herbst 1888. Nebel.", Texts());
	}
}

// The back button spaces presses by the clock, so these run in real time.
public class BackButtonTests : StoryTest
{
	public BackButtonTests() : base(realTime: true) { }

	[Fact]
	public void EscapePressesOnlyFrontmostBackButton()
	{
		Do("click NewCaseButton", "wait 1");
		Assert.True(Up("CaseSelectedScreen"));
		Do("key escape");
		Assert.False(Up("CaseSelectedScreen"));
		Assert.True(Up("CaseSelectionScreen"));
		Assert.True(Sent("CaseSelectionStayTime"));
		Do("key escape");
		Assert.False(Up("CaseSelectionScreen") || Host.QuitRequested);
		Do("key escape"); // on the start screen
		Assert.True(Host.QuitRequested);
	}
}
