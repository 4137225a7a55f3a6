/*
 * Fills the end-of-case report each time the screen is enabled, using Dialogue System Lua
 * variables, quest-log entries and GameController values. OnEnable reloads the title and images
 * only when the case differs from the last one loaded. It then destroys the quest rows built on
 * the previous enable, sets the step and rank counters, and calls FillOptionalQuestData and
 * FillMainQuestData to rebuild the rows. Rows are cloned from template Text objects under the
 * template's parent, and each template also serves as the first row, so templates are kept across
 * reloads. UpdateBar turns a ratio into the width of a child bar inside its parent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using PixelCrushers;
using PixelCrushers.DialogueSystem;

public class CaseReportScreen : MonoBehaviour
{
    [SerializeField]
    private Text _titleWithCaseNumParamText;
    
    [SerializeField]
    public Image _caseReportImageParallax;
    [SerializeField]
    public Image _caseReportImage;
    
    [SerializeField]
    private Text _caseStepCounterText;
    
    [SerializeField]
    private Text _optQuestsCounterText;
    [SerializeField]
    private RawImage _optQuestsChildBar;

    [SerializeField]
    private Text _totalStepsRankCounterText;
    [SerializeField]
    private RawImage _totalStepsRankChildBar;
    
    [SerializeField]
    private Text _rankLabelText;
    [SerializeField]
    private GameObject _rankStarsParent;
    
    [SerializeField]
    private Text _optQuestsCounterText2;
    [SerializeField]
    private RawImage _optQuestsChildBar2;

    [SerializeField]
    private Text _optQuestItemTitleTemplateText;
    [SerializeField]
    private Text _optQuestItemDescTemplateText;
    
    [SerializeField]
    private Text _mainQuestItemTemplateText;
    
    [SerializeField]
    private Color _unfinishedQuestColor;
    
    /// <summary>
    /// The authored title with its "$P0" placeholder. It is kept here because the Text itself loses
    /// the placeholder after the first replacement, and a second replacement would find nothing to
    /// replace.
    /// </summary>
    private string _screenTitleWithCaseNumParam;
    
    /// <summary>
    /// Star images under _rankStarsParent, collected on the first enable and reused afterwards.
    /// </summary>
    private Image[] _rankStarImages;
    
    /// <summary>
    /// Optional rows stored in pairs: for the k-th listed entry, the title is at index 2k-2 and the
    /// description at 2k-1, so the third entry uses indices 4 and 5. Indices 0 and 1 are the
    /// templates. Null means the rows must be created.
    /// </summary>
    private List<Text> _optQuestItemTextList = null;
    
    /// <summary>
    /// Main quest rows, one per listed entry in listing order, with the template at index 0.
    /// </summary>
    private List<Text> _mainQuestItemTextList = null;


    /// <summary>
    /// -1 matches no case id, so the first enable always loads the title and images.
    /// </summary>
    private int _curLoadedCaseId = -1;


    /// <summary>
    /// Number of optional entries in success state at the last fill. It is set at the end of
    /// FillOptionalQuestData.
    /// </summary>
    public static int Analytics_TotalOptQuestsDone { get; private set; }


    void OnEnable()
    {
        string prefix = GameController.Instance.CasePrefix;

        // Title and images are reset only when a different case is shown than at the last load.
        if (_curLoadedCaseId != GameController.Instance.CaseId)
        {
            // On first load remember the pattern for the screen title
            if (_screenTitleWithCaseNumParam == null)
            {
                _screenTitleWithCaseNumParam = _titleWithCaseNumParamText.text;
            }

            string caseNumberLabel = DialogueLua.GetVariable(prefix + "caseNumberLabel").AsString;
            // For example, a pattern "Case $P0" with label "3" becomes "Case 3".
            _titleWithCaseNumParamText.text = _screenTitleWithCaseNumParam.Replace("$P0", caseNumberLabel);

            // Sprite for background image
            string caseReportImageName = DialogueLua.GetVariable(prefix + "caseReportImage").AsString;
            // The text "nil" is treated the same as a null or empty image name.
            if (caseReportImageName != null && caseReportImageName.Length > 0 && caseReportImageName != "nil")
            {
                Sprite backgroundSprite, parallaxSprite;
                SceneController.Instance.LoadAndCreateSceneImageSprites(caseReportImageName, out backgroundSprite,
                    out parallaxSprite, false);

                // Background is fullscreen image, high resolution
                if (backgroundSprite != null)
                {
                    _caseReportImage.sprite = backgroundSprite;
                }
                else
                {
                    Debug.LogError("[CaseReportScreen] Could not find case report screen image: " +
                                   caseReportImageName);
                }

                // Parallax is splash of colour behind complete image
                if (parallaxSprite != null)
                {
                    _caseReportImageParallax.sprite = parallaxSprite;
                    _caseReportImageParallax.gameObject.SetActive(true);
                }
                else
                {
                    // Hides the parallax layer when the new image has none, so a previous case's
                    // layer does not show through.
                    _caseReportImageParallax.gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.LogError("[CaseReportScreen] Case Report Image was not set for case: " +
                               GameController.Instance.CaseId);
            }

            // Recorded only after a change, so a later enable for the same case skips the image
            // loading above.
            _curLoadedCaseId = GameController.Instance.CaseId;
        }

        // Destroy optional quest description texts that were created from a previous load, as the
        // case or its listed entries may have changed since
        if (_optQuestItemTextList != null)
        {
            foreach (Text optQuestItemText in _optQuestItemTextList)
            {
                // The templates are the first pair in the list; destroying them would leave
                // nothing to clone from on the next enable.
                if (optQuestItemText != _optQuestItemTitleTemplateText &&
                    optQuestItemText != _optQuestItemDescTemplateText)
                {
                    Destroy(optQuestItemText.gameObject);
                }
            }
            _optQuestItemTextList = null;
        }

        // The same for the main quest rows; the template is the first row
        if (_mainQuestItemTextList != null)
        {
            foreach (Text mainQuestItemText in _mainQuestItemTextList)
            {
                if (mainQuestItemText != _mainQuestItemTemplateText)
                {
                    Destroy(mainQuestItemText.gameObject);
                }
            }
            _mainQuestItemTextList = null;
        }

        // Templates start hidden, and the fill activates each row it uses, so with no listed
        // entries both stay hidden.
        _optQuestItemTitleTemplateText.gameObject.SetActive(false);
        _optQuestItemDescTemplateText.gameObject.SetActive(false);

        // "n0" formats a whole number with the current culture's group separator, e.g. 12345 as
        // "12,345" in English.
        _caseStepCounterText.text = string.Format("{0:n0}", GameController.Instance.TotalCaseSteps);

        if (_rankStarImages == null)
        {
            // GetComponentsInChildren also returns an Image on the parent object itself, if it has
            // one.
            _rankStarImages = _rankStarsParent.GetComponentsInChildren<Image>();
        }

        int rank = 0;
        if (_rankStarImages.Length > 0)
        {
            // rank stays 0 when no star images are found, because the rank is only obtained
            // through the star update.
            rank = ProfileScreen.UpdateRankLabelAndStars(_rankLabelText, _rankStarImages);
        }

        int stepsPerRankStar = DialogueLua.GetVariable("nOfStepsPerRankStar").AsInt;

        // Safeguard if some how the variable is not yet initialized.
        if (stepsPerRankStar == 0)
        {
            stepsPerRankStar = 10000;
        }

        // For example, rank 3 with 10000 steps per star gives a target of 30,000. With 12,345
        // total steps, the counter shows "12,345/30,000" and the bar fills to about 0.41.
        int totalStepsForNextRankStep = rank * stepsPerRankStar;
        _totalStepsRankCounterText.text = string.Format("{0:n0}", GameController.Instance.TotalGameSteps) + "/" + string.Format("{0:n0}", totalStepsForNextRankStep);

        UpdateBar(_totalStepsRankChildBar, (float) GameController.Instance.TotalGameSteps / totalStepsForNextRankStep);

        FillOptionalQuestData();

        if (_mainQuestItemTemplateText != null)
        {
            FillMainQuestData();
        }

        // Names this screen as the one shown before case selection, for CaseSelection's analytics.
        CaseSelection.Analytics_screenBeforeCaseSelection = "CaseReportScreen";
    }


    /// <summary>
    /// Sets the child bar's width to fillingFactor times the parent's width and keeps its height;
    /// e.g. a factor of 0.25 under a 400-wide parent gives 100. Factors above 1 are cut to 1 so the
    /// bar stays within the parent; factors below 0 are not clamped.
    /// </summary>
    private void UpdateBar(RawImage childBar, float fillingFactor)
    {
        // fillingFactor 0...1
        if (fillingFactor > 1)
        {
            fillingFactor = 1;
        }
        RectTransform parentBarTransform = childBar.transform.parent.GetComponent<RectTransform>();
        RectTransform childBarTransform = childBar.GetComponent<RectTransform>();
        childBarTransform.sizeDelta = new Vector2(fillingFactor * parentBarTransform.sizeDelta.x, childBarTransform.sizeDelta.y);
    }


    /// <summary>
    /// Lists optional quest entries as title/description pairs and updates both optional counters
    /// and bars. Rows are created while the list is null, which OnEnable makes it on each enable.
    /// </summary>
    private void FillOptionalQuestData()
    {
        int todosCount = 0;
        int totalOptQuestsDone = 0;

        // OnEnable drops the rows of the last enable, so the rows match the entries listed now.
        bool createAll = (_optQuestItemTextList == null);

        if (createAll)
        {
            _optQuestItemTextList = new List<Text>();
        }

        // Quest-log entry indices start at 1, hence the loop from 1 to the count.
        int totalTodosCount = QuestLog.GetQuestEntryCount(GameController.Instance.CasePrefix + "todo_opt");

        for (int i = 1; i <= totalTodosCount; ++i)
        {
            QuestState qstate = QuestLog.GetQuestEntryState(GameController.Instance.CasePrefix + "todo_opt", i);
            string todoItemState = qstate.ToString().ToLower();
            bool isFinished = false;

            if (todoItemState == "active")
            {
                todosCount++;
            }
            else if (todoItemState == "success")
            {
                isFinished = true;

                todosCount++;
                totalOptQuestsDone++;
            }
            else
            {
                continue;
            }

            if (!createAll)
            {
                _optQuestItemTextList[2 * todosCount - 2].color = (isFinished) ? Color.white : _unfinishedQuestColor;
                _optQuestItemTextList[2 * todosCount - 1].color = (isFinished) ? Color.white : _unfinishedQuestColor;
                _optQuestItemTextList[2 * todosCount - 2].gameObject.SetActive(true); // _optQuestItemTitleTemplateText
                _optQuestItemTextList[2 * todosCount - 1].gameObject.SetActive(true); // _optQuestItemDescTemplateText
            }
            else
            {
                Text currentOptQuestItemTitleTemplateText = _optQuestItemTitleTemplateText;
                Text currentOptQuestItemDescTemplateText = _optQuestItemDescTemplateText;

                // The first listed entry fills the templates themselves, and each later entry
                // clones both templates under the same parent. Resetting localScale after
                // SetParent undoes any scale kept from world space by the reparenting.
                if (todosCount > 1)
                {
                    currentOptQuestItemTitleTemplateText = Object.Instantiate(_optQuestItemTitleTemplateText);
                    currentOptQuestItemTitleTemplateText.transform.SetParent(_optQuestItemTitleTemplateText.transform.parent);
                    currentOptQuestItemTitleTemplateText.transform.localScale = new Vector3(1, 1, 1);

                    currentOptQuestItemDescTemplateText = Object.Instantiate(_optQuestItemDescTemplateText);
                    currentOptQuestItemDescTemplateText.transform.SetParent(_optQuestItemDescTemplateText.transform.parent);
                    currentOptQuestItemDescTemplateText.transform.localScale = new Vector3(1, 1, 1);
                }

                // Split to "title_description"
                string[] splittedTodoList = QuestLog.GetQuestEntry(GameController.Instance.CasePrefix + "todo_opt", i).Split('_');
                currentOptQuestItemTitleTemplateText.text = splittedTodoList[0];
                currentOptQuestItemTitleTemplateText.gameObject.SetActive(true);
                if (splittedTodoList.Length > 1)
                {
                    currentOptQuestItemDescTemplateText.text = splittedTodoList[1];
                }
                else
                {
                    currentOptQuestItemDescTemplateText.text = string.Empty;
                }
                currentOptQuestItemDescTemplateText.gameObject.SetActive(true);

                currentOptQuestItemTitleTemplateText.color = (isFinished) ? Color.white : _unfinishedQuestColor;
                currentOptQuestItemDescTemplateText.color = (isFinished) ? Color.white : _unfinishedQuestColor;
                
                _optQuestItemTextList.Add(currentOptQuestItemTitleTemplateText);
                _optQuestItemTextList.Add(currentOptQuestItemDescTemplateText);
            }
        }

        Analytics_TotalOptQuestsDone = totalOptQuestsDone;

        string optQuestCountStr = totalOptQuestsDone.ToString() + @"/" + todosCount;
        _optQuestsCounterText.text = optQuestCountStr;
        _optQuestsCounterText2.text = optQuestCountStr;

        // With no listed entries, both bars fill completely instead of dividing by zero. With 2
        // done of 5 listed, the counters read "2/5" and the bars fill to 0.4.
        float fillingFactor = (todosCount == 0) ? 1.0f : (float)totalOptQuestsDone / (float)todosCount;

        UpdateBar(_optQuestsChildBar, fillingFactor);
        UpdateBar(_optQuestsChildBar2, fillingFactor);
    }

    /// <summary>
    /// Lists main quest entries, showing only the finished ones. Rows are created while the list is
    /// null, as for the optional ones.
    /// </summary>
    private void FillMainQuestData()
    {
        int todosCount = 0;
        int totalMainQuestsDone = 0;

        bool createAll = (_mainQuestItemTextList == null);

        if (createAll)
        {
            _mainQuestItemTextList = new List<Text>();
        }

        int totalOptTodoCount = QuestLog.GetQuestEntryCount(GameController.Instance.CasePrefix + "todo_opt");
        int totalTodosCount = QuestLog.GetQuestEntryCount(GameController.Instance.CasePrefix + "todo") - totalOptTodoCount;

        for (int i = 1; i <= totalTodosCount; ++i)
        {
            QuestState qstate = QuestLog.GetQuestEntryState(GameController.Instance.CasePrefix + "todo", i);
            string todoItemState = qstate.ToString().ToLower();
            bool isFinished = false;

            if (todoItemState == "active")
            {
                todosCount++;
            }
            else if (todoItemState == "success")
            {
                isFinished = true;

                todosCount++;
                totalMainQuestsDone++;
            }
            else
            {
                continue;
            }

            if (!createAll)
            {
                // Active entries keep a row but it is hidden; only rows for entries in success
                // state are visible.
                _mainQuestItemTextList[todosCount - 1].gameObject.SetActive(isFinished); //_mainQuestItemTemplateText
            }
            else
            {
                // As with the optional rows, the template is the first row and later rows are
                // clones.
                Text currentMainQuestItemTemplateText = _mainQuestItemTemplateText;

                if (todosCount > 1)
                {
                    currentMainQuestItemTemplateText = Object.Instantiate(_mainQuestItemTemplateText);
                    currentMainQuestItemTemplateText.transform.SetParent(_mainQuestItemTemplateText.transform.parent);
                    currentMainQuestItemTemplateText.transform.localScale = new Vector3(1, 1, 1);
                }

                string todoListItemText = QuestLog.GetQuestEntry(GameController.Instance.CasePrefix + "todo", i);
                currentMainQuestItemTemplateText.text = todoListItemText;
                currentMainQuestItemTemplateText.gameObject.SetActive(isFinished);

                _mainQuestItemTextList.Add(currentMainQuestItemTemplateText);
            }
        }

        float fillingFactor = (todosCount == 0) ? 1.0f : (float)totalMainQuestsDone / (float)todosCount;
    }
}
