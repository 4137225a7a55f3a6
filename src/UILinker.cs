/*
 * Holds scene UI references and exposes public methods that forward calls to the GameController
 * and StartScreen singletons.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILinker : MonoBehaviour
{

    /// <summary>
    /// Header only groups the fields that follow in the Inspector.
    /// </summary>
    [Header("Main scene references")]

    public GameObject clouds;

    [Header("Start scene references")]

    public Text versionTxt;

    public GameObject buttonPanel;

    public Button continueButton;
    public Button newCaseButton;
    public Button unlockFullGameButton;

    public InputField consoleInput;

    public Button languageButton;

    /// <summary>
    /// Each method reads Instance when it is called, so GameController for the GC_ methods, or
    /// StartScreen for the SS_ methods, must already exist at that moment.
    /// </summary>
    public void GC_SkipIntro()
    {
        GameController.Instance.SkipIntro();
    }

    public void GC_OnPlayerFinishedNameInput()
    {
        GameController.Instance.OnPlayerFinishedNameInput();
    }

    /// <summary>
    /// langCode is passed through unchanged.
    /// </summary>
    public void GC_SetLanguage( string langCode )
    {
        GameController.Instance.SetLanguage( langCode );
    }

    public void SS_Continue()
    {
        StartScreen.Instance.OnContinuePressed();
    }

    public void SS_NewCase()
    {
        StartScreen.Instance.OnNewCasePressed();
    }

    public void SS_Credits()
    {
        StartScreen.Instance.OnCreditsPressed();
    }

    public void SS_LanguageSettings()
    {
        StartScreen.Instance.OnLanguageSettingsPressed();
    }

    public void SS_BuyFullGame()
    {
        StartScreen.Instance.OpenFullGamePurchasePopup();
    }
}
