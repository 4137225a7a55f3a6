/*
 * Lists the cases as buttons and shows a detail panel for the pressed one, from which the player
 * either opens a store page for another case or starts this build's case. LoadConfiguration reads
 * an XML text asset that names this build's case and each case's app id; visibility, titles and
 * images come from Lua variables and localization terms. OnCaseButtonPressed stores the selected
 * case number, which OnCaseSelectedStartBuyButtonPressed, OnDialogReturn and
 * OnBackButtonFromCaseSelectedPressed later parse, so a case must be selected before those run.
 * Start builds or reuses the buttons, and OnEnable reruns it when the language has changed.
 */
using I2.Loc;
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class CaseSelection : MonoBehaviour
{
    [SerializeField]
    private Button _caseButtonTemplate;
    [SerializeField]
    private GameObject _caseSelectedScreen;
    [SerializeField]
    private Text _caseSelectedNumberText;
    [SerializeField]
    private Text _caseSelectedTitleText;
    [SerializeField]
    private Image _caseSelectedImageParallax;
    [SerializeField]
    private Image _caseSelectedImage;
    [SerializeField]
    private Text _caseSelectedPriceText;
    [SerializeField]
    private Text _caseSelectedDescriptionText;
    [SerializeField]
    private Button _caseSelectedBuyStartButton;

    /// <summary>
    /// Case number of this build as text, e.g. "2". It stays empty until LoadConfiguration has run.
    /// </summary>
    private string _thisBuildCase = string.Empty;
    /// <summary>
    /// Maps case numbers "1" to "4" to the app ids read from the configuration.
    /// </summary>
    private readonly Dictionary<string, string> _caseAppIds = new Dictionary<string, string>();

    /// <summary>
    /// Set only by OnCaseButtonPressed and parsed with int.Parse by the buy, dialog and back
    /// handlers.
    /// </summary>
    private string _selectedCaseIndexStr;
    /// <summary>
    /// Language in use when the buttons were last built; null until Start has run.
    /// </summary>
    private string _curLanguageCode;
    /// <summary>
    /// Case numbers in button order; each value forms the "case&lt;n&gt;" prefix and the button
    /// name.
    /// </summary>
    private int[] caseDisplayOrder = new int[NUM_OF_CASES] { 2, 1, 3, 4 };

    public static string Analytics_screenBeforeCaseSelection;
    /// <summary>
    /// Set when the detail panel opens and read by the back button to compute the seconds spent on
    /// screen.
    /// </summary>
    public static long   Analytics_CaseSelectedDateTimeTicks;

    /// <summary>
    /// Buttons in the order they were first used, with the template itself first.
    /// </summary>
    private List<Button> spawnedButtons = new List<Button>();

    const int NUM_OF_CASES = 4;

    public void OnCaseSelectedStartBuyButtonPressed()
    {
        // Buy case
        if (_selectedCaseIndexStr != _thisBuildCase)
        {
            // A case with no id entry, or an empty one, gets a not-available message and an
            // analytics event instead of a store page.
            if (!_caseAppIds.ContainsKey(_selectedCaseIndexStr) || string.IsNullOrEmpty(_caseAppIds[_selectedCaseIndexStr]))
            {
                Debug.Log(@"[CaseSelection] Case selected buy attempt for not available case: " + _selectedCaseIndexStr);

                NativeDialog.Instance.ShowMessage(ScriptLocalization.CaseNotAvailableTitle, ScriptLocalization.CaseNotAvailableText, string.Empty, string.Empty);

                AnalyticsController.Instance.CustomEvent(AnalyticsEvent.CaseNotAvailable,
                    new Dictionary<string, object>
                    {
                        {"caseId", int.Parse(_selectedCaseIndexStr) }
                    });
            }
            else
            {
                //Open the specific case App bag store page
                Debug.Log(@"[Case Selection] Opening app store.");

                // The event is picked by offset from OpenAppStorePage1; e.g. case "3" gives
                // OpenAppStorePage1 + 2.
                AnalyticsController.Instance.CustomEvent((AnalyticsEvent)((int)AnalyticsEvent.OpenAppStorePage1 + int.Parse(_selectedCaseIndexStr) - 1), new Dictionary<string, object>());

                // The store page address ends with the selected case's app id.
                Application.OpenURL(@"https://itunes.apple.com/app/id" + _caseAppIds[_selectedCaseIndexStr]);
            }

            // Only the case of this build can be started
            return;
        }

        // Check if we should confirm new game
        if (GameController.HasSavedData())
        {
            // Confirm new game
            NativeDialog.Content content = new NativeDialog.Content
            {
                title = ScriptLocalization.LeaveCaseTitle,
                message = ScriptLocalization.LeaveCaseText,
                buttonTitle = ScriptLocalization.YesWord,
                cancelButtonTitle = ScriptLocalization.NoWord
            };

            // A confirmation is asked for only when saved data exists. Without saved data, the
            // else branch calls OnDialogReturn with YesWord directly, so a new game starts at
            // once.
            NativeDialog.Instance.Show(content, this.gameObject.name);
        }
        else
        {
            // Continue new game
            this.OnDialogReturn(ScriptLocalization.YesWord);
        }
    }

    /// <summary>
    /// Any answer other than NoWord starts a new game of the selected case. Because the comparison
    /// uses localized words, the answer must match the current language's text.
    /// </summary>
    public void OnDialogReturn(string buttonTitle)
    {
        // If the player doesn't want to override the game then stop the operation here
        if (buttonTitle == ScriptLocalization.NoWord)
            return; // User pressed no

        // Disable StartScreen so that continue button is disabled
        StartScreen.Instance.gameObject.SetActive(false);

        // Closes the detail panel before GameController.NewGame runs.
        _caseSelectedScreen.gameObject.SetActive(false);
        Debug.LogError("case selected screen disabled");

        // Start new game
        GameController.Instance.NewGame(int.Parse(_selectedCaseIndexStr));
    }


    public void OnCaseButtonPressed(GameObject pressedButton)
    {
        // Loads the configuration on the first press if needed, so _thisBuildCase is known for the
        // buy-or-start choice below.
        if (string.IsNullOrEmpty(_thisBuildCase))
        {
            LoadConfiguration();
        }

        // Parse case number from button name
        string caseNumberStr = pressedButton.name.Substring(11);

        // The case number is the button name after its first 11 characters, the length of the
        // "CaseButton_" prefix set in Start; e.g. "CaseButton_3" gives "3".
        Debug.Log(@"[CaseSelection] Selected case: " + caseNumberStr);

        string casePrefix = @"case" + caseNumberStr;

        // Sprite for selected case
        string caseReportImageName = DialogueLua.GetVariable(casePrefix + @"Image").AsString;

        // Both "nil" and an empty name mean the case has no image set, and the panel is not
        // opened.
        if (caseReportImageName == "nil" || caseReportImageName == string.Empty)
        {
            Debug.Log(@"[CaseSelection] Case selected screen info not available for case: " + caseNumberStr);

            NativeDialog.Instance.ShowMessage(ScriptLocalization.CaseNotAvailableTitle, ScriptLocalization.CaseNotAvailableText, string.Empty, string.Empty);

            AnalyticsController.Instance.CustomEvent(AnalyticsEvent.CaseNotAvailable,
                new Dictionary<string, object>
                {
                    {"caseId", int.Parse(caseNumberStr) }
                });

            return;
        }

        // The parallax layer is hidden first and turned on only when the new image has one, so a
        // previous case's layer does not remain.
        _caseSelectedImageParallax.gameObject.SetActive(false);

        Sprite backgroundSprite, parallaxSprite;
        SceneController.Instance.LoadAndCreateSceneImageSprites(caseReportImageName, out backgroundSprite, out parallaxSprite, true);

        // Background is fullscreen image, high resolution
        if (backgroundSprite != null)
        {
            _caseSelectedImage.sprite = backgroundSprite;

            // Parallax is splash of colour behind complete image
            if (parallaxSprite != null)
            {
                _caseSelectedImageParallax.sprite = parallaxSprite;
                _caseSelectedImageParallax.gameObject.SetActive(true);
            }
        }
        else
        {
            // Clears the sprite so the previous case's image is not shown.
            _caseSelectedImage.sprite = null;
            Debug.LogError("[CaseSelection] Could not find case selected image: " + caseReportImageName);
        }
        
        // Case number label
        string chapterString = ScriptLocalization.Get(casePrefix + "ChapterText");
        _caseSelectedNumberText.text = chapterString;

        // Case title label
        string caseTitle = ScriptLocalization.Get(casePrefix + "Title");
        _caseSelectedTitleText.text = caseTitle;

        // Case description label
        string caseDescription = ScriptLocalization.Get(casePrefix + "Description");
        _caseSelectedDescriptionText.text = caseDescription;
        
        // Another case gets a buy button and a price; this build's case gets a start button and no
        // price. Both stay interactable, and the press handler repeats the same comparison to
        // choose what happens.
        if (caseNumberStr != this._thisBuildCase)
        {
            // Load buy button

            string selectedCaseBuyButtonImage = ScriptLocalization.IMG_BuyCaseButton;
            // The localized value holds a resource path before a "[" and must contain one, because
            // IndexOf returns -1 otherwise and Remove then throws.
            selectedCaseBuyButtonImage = selectedCaseBuyButtonImage.Remove(selectedCaseBuyButtonImage.IndexOf("["));
            Sprite buyButtonSprite = Resources.Load<Sprite>(selectedCaseBuyButtonImage);
            if (buyButtonSprite != null)
            {
                _caseSelectedBuyStartButton.GetComponent<Image>().sprite = buyButtonSprite;
            }

            _caseSelectedBuyStartButton.interactable = true;

            _caseSelectedPriceText.text = @"€ 3.99";
        }
        else
        {
            _caseSelectedBuyStartButton.interactable = true;

            // Load start button

            string selectedCaseStartButtonImage = ScriptLocalization.IMG_StartCaseButton;
            selectedCaseStartButtonImage = selectedCaseStartButtonImage.Remove(selectedCaseStartButtonImage.IndexOf("["));
            Sprite startButtonSprite = Resources.Load<Sprite>(selectedCaseStartButtonImage);
            if (startButtonSprite != null)
            {
                _caseSelectedBuyStartButton.GetComponent<Image>().sprite = startButtonSprite;
            }
            else
            {
                Debug.LogError("Couldn't load start case button at: " + selectedCaseStartButtonImage);
            }

            _caseSelectedPriceText.text = string.Empty;
        }

        // Stored only after the panel is filled; the later handlers read it.
        _selectedCaseIndexStr = caseNumberStr;
        
        _caseSelectedScreen.gameObject.SetActive(true);
        Debug.LogError("case selected screen enabled");

        // Tick count of the moment the panel opened, read by the back button.
        Analytics_CaseSelectedDateTimeTicks = System.DateTime.Now.Ticks;
    }


    public void OnBackButtonFromCaseSelectedPressed()
    {
        _caseSelectedScreen.gameObject.SetActive(false);
        Debug.LogError("case selected screen disabled");

        // For example, pressing back 12.5 seconds after the panel opened reports 12.5.
        AnalyticsController.Instance.CustomEvent(AnalyticsEvent.CaseSelectionStayTime,
            new Dictionary<string, object>
            {
                {"caseId", int.Parse(_selectedCaseIndexStr) },
                { "secsOnScreen", (System.DateTime.Now - new System.DateTime(Analytics_CaseSelectedDateTimeTicks)).TotalSeconds }
            });
    }

    /// <summary>
    /// Reads the "Configuration" text asset from Resources. The thisChapter tag and the
    /// appdIdChapter1 to appdIdChapter4 tags must each be present, because [0] on an empty node
    /// list gives null and reading InnerText then throws. Existing keys are overwritten, so
    /// repeated calls keep one id per case.
    /// </summary>
    private void LoadConfiguration()
    {
        Debug.LogError("  loading conf");
        TextAsset xmlAsset = Resources.Load<TextAsset>(@"Configuration");

        // Set up the XmlReader
        StringReader sr = new StringReader(xmlAsset.text);

        // Load the xml
        XmlDocument doc = new XmlDocument();
        // A null XmlResolver stops the document from resolving external resources, such as DTDs,
        // while loading.
        doc.XmlResolver = null;
        doc.Load(sr);

        XmlNodeList thisBuildCase = doc.GetElementsByTagName(@"thisChapter");
        this._thisBuildCase = thisBuildCase[0].InnerText;

        for (int i = 0; i < NUM_OF_CASES; ++i)
        {
            string caseNum = (i + 1).ToString();

            if (_caseAppIds.ContainsKey(caseNum))
            {
                _caseAppIds[caseNum] = doc.GetElementsByTagName(@"appdIdChapter" + caseNum)[0].InnerText;
            }
            else
            {
                _caseAppIds.Add(caseNum, doc.GetElementsByTagName(@"appdIdChapter" + caseNum)[0].InnerText);
            }
        }

        sr.Dispose();
    }


    private bool buttonsSpawned = false;

    private void Start()
    {
        // The installed marker below needs this build's case.
        if (string.IsNullOrEmpty(_thisBuildCase))
        {
            LoadConfiguration();
        }

        // Always inactive
        _caseButtonTemplate.gameObject.SetActive(false);

        // Counts the visible buttons and also serves as the index of the next reusable button.
        int shownButtons = 0;
        for (int i = 0; i < NUM_OF_CASES; ++i)
        {
            string casePrefix = @"case" + caseDisplayOrder[i];

            string casePurchaseStateVarName = casePrefix + "PurchaseState";
            if (!DialogueLua.DoesVariableExist(casePurchaseStateVarName))
            {
                // The first case in display order whose purchase-state variable does not exist
                // ends the listing, so cases after it are not listed even if their variables
                // exist.
                break;
            }

            // State 0 is hidden
            int havePurchased = DialogueLua.GetVariable(casePurchaseStateVarName).AsInt;
            if (havePurchased == 0)
            {
                continue;
            }

            Button caseButtonInstance = _caseButtonTemplate;

            // On the first build, or when more cases are shown than buttons exist, a button is
            // added. The inactive template is used first; once it is active, each further case
            // clones it under the same parent.
            if (!buttonsSpawned || shownButtons >= spawnedButtons.Count)
            {
                if (! caseButtonInstance.gameObject.activeInHierarchy)
                {
                    caseButtonInstance.gameObject.SetActive(true);
                }
                else
                {
                    caseButtonInstance = Object.Instantiate(_caseButtonTemplate);
                    caseButtonInstance.transform.SetParent(_caseButtonTemplate.transform.parent);
                    caseButtonInstance.transform.localScale = new Vector3(1, 1, 1);
                }

                spawnedButtons.Add(caseButtonInstance);
            }
            else
            {
                // Reused buttons are taken in the order of the shown cases, as the list only holds
                // buttons that were created.
                caseButtonInstance = spawnedButtons[shownButtons];
                caseButtonInstance.gameObject.SetActive(true);
            }
            // Counted after either branch, so the next reuse takes the following button.
            shownButtons++;
                            
            // Set name of instantiated button gameobject
            caseButtonInstance.name = @"CaseButton_" + caseDisplayOrder[i];

            // Caption
            string caseTitle = ScriptLocalization.Get(casePrefix + "Title");
            // Find without a path searches direct children only, so the title Text must be a
            // direct child named exactly "CaseButtonTitleText".
            Transform buttonTextTransform = caseButtonInstance.transform.Find("CaseButtonTitleText");
            if (buttonTextTransform != null)
            {
                buttonTextTransform.GetComponent<Text>().text = caseTitle;
            }
            else
            {
                Debug.LogError(@"[CaseSelection] CaseButtonTitleText object not found inside CaseButtonTemplate");
            }

            buttonTextTransform = caseButtonInstance.transform.Find("Installed");
            if (buttonTextTransform != null)
            {
                // The marker shows only on the button whose case number equals this build's case.
                buttonTextTransform.gameObject.SetActive(caseDisplayOrder[i].ToString() == this._thisBuildCase);
            }
            else
            {
                Debug.LogError(@"[CaseSelection] Installed object not found inside CaseButtonTemplate");
            }

            // Button bg image
            string buttonImageName = DialogueLua.GetVariable(casePrefix + "ButtonImage").AsString;
            // The "as" cast gives null both for a missing asset and for one that is not a
            // Texture2D.
            Texture2D caseButtonBgTexture = Resources.Load(buttonImageName) as Texture2D;
            if (caseButtonBgTexture != null)
            {
                // Builds a sprite over the whole texture with its pivot at the bottom-left corner.
                // GetComponentInChildren returns the first Image found, checking the button's own
                // object first.
                caseButtonInstance.GetComponentInChildren<Image>().sprite = Sprite.Create(caseButtonBgTexture, new Rect(0, 0, caseButtonBgTexture.width, caseButtonBgTexture.height), Vector2.zero);
            }
            else
            {
                Debug.LogError("[CaseSelection] Not found button image for case " + caseDisplayOrder[i]);
            }
        }

        // Buttons left over from cases that are hidden now
        for (int i = shownButtons; i < spawnedButtons.Count; ++i)
        {
            spawnedButtons[i].gameObject.SetActive(false);
        }

        // Stored so OnEnable can tell when the language has changed.
        this._curLanguageCode = StartScreen.Instance.CurrentLanguageCode;
        // From here on, later runs of Start reuse the buttons by position.
        buttonsSpawned = true;

        // Reloads the configuration after building; the id map is overwritten in place.
        LoadConfiguration();

    }

    void OnEnable()
    {
        // Every enable starts with the detail panel closed.
        _caseSelectedScreen.gameObject.SetActive(false);
        Debug.LogError("case selected screen disabled");

        // If selection language is different, restart object manually because the available case list might have changed
        if (_curLanguageCode != null && _curLanguageCode != StartScreen.Instance.CurrentLanguageCode)
        {
            Start();
        }
    }
}
