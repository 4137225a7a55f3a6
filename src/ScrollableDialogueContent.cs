/*
 * Keeps a scrolling log of regular dialogue. When a response is chosen, decoy texts copy the
 * current line and the response and glide upward, and the pair is appended to a history text that
 * keeps only the last nOfPrevDialoguesToKeep entries. The order is OnResponseSelected, then
 * FinishContentUpdate 0.1 seconds later, which updates the history, runs the response button's own
 * OnClick and calls ScheduleScrollableContentAdjust. That starts the decoy animation and a chain
 * of delayed AdjustScrollableContentHeight passes sizing the content and scrolling its end under
 * the top marker. A cover image hides new text and fades once layout settles.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using PixelCrushers.DialogueSystem;
using System.Collections;

public class ScrollableDialogueContent : MonoBehaviour 
{
    // Scrolling configuration

    [SerializeField]
    private RectTransform _dialoguePanel;
    [SerializeField]
    private RectTransform _referencePosObject;
    [SerializeField]
    private RectTransform _referenceTopObject;

    [SerializeField]
    private Text _currentDialogueText;
    [SerializeField]
    private Text _prevDialogueText;

    /// <summary>
    /// The offset ring has one slot fewer than this value, which keeps this many entries in the
    /// history text.
    /// </summary>
    public int nOfPrevDialoguesToKeep = 3;
    /// <summary>
    /// Hex color placed in the rich-text color tag around old responses.
    /// </summary>
    public string oldResponseColorHexStr = "8E8A56FF";

    [SerializeField]
    private Text _currentDialogueTextDecoy;
    [SerializeField]
    private Text _responseTextDecoy;

    [SerializeField]
    private GameObject _touchBlocker;

    [SerializeField]
    private RawImage _textCover;

    [SerializeField]
    private ScrollRect _rootScrollRect;

    /// <summary>
    /// The decoy glide takes 5 steps per unit of animDurationMultiplier and the cover fade 2 steps
    /// per unit of textFadeInDurationMultipler.
    /// </summary>
    public int animDurationMultiplier = 3;
    public int textFadeInDurationMultipler = 3;
    /// <summary>
    /// Start and end heights of the decoys, filled by AnimStart before AnimDecoyStuff reads them.
    /// </summary>
    private float   _currentDialogueTextDecoyTargetY = -1;
    private float   _responseDecoyTargetY = -1;
    private float _currentDialogueTextDecoyInitialY = -1;
    private float _responseDecoyInitialY = -1;

    private GameObject _curResponseButtonGameObject;
    private Text       _curResponseText;

    /// <summary>
    /// Character offsets into the history text, one per kept entry except the newest;
    /// _lastLogStrIdx is the slot written last, -1 before any entry.
    /// </summary>
    private int[]   _prevLogsStrIndexes;
    private int     _lastLogStrIdx = -1;
    /// <summary>
    /// Passes left in the AdjustScrollableContentHeight chain; zero means no chain is running.
    /// </summary>
    private int     timesToCallAdjust;

    /// <summary>
    /// Clears history, current text and offsets, then runs an adjust chain without animation so the
    /// empty content is resized and placed.
    /// </summary>
    public void ResetPrevDialogueText()
    {
        for( int i = 0; i < _prevLogsStrIndexes.Length; ++i )
        {
            _prevLogsStrIndexes[i] = 0;
        }
        
        // -1 makes the next entry start again at slot 0.
        _lastLogStrIdx = -1;

        _prevDialogueText.text = string.Empty;

        // - Also reset response related logic
        _currentDialogueText.text = string.Empty;
        _prevBottomPosYOfSelectedResponse = -1;

        ScheduleScrollableContentAdjust();
    }

    /// <summary>
    /// Bottom edge of the chosen response button: its center minus half the label height; -1 when
    /// unset.
    /// </summary>
    private float _prevBottomPosYOfSelectedResponse = -1;

    private RectTransform _rectTransform;
    private ScrollRect _scrollRect;

    public void OnResponseSelected( GameObject responseButtonGameObject )
    {
        _curResponseButtonGameObject = responseButtonGameObject;
        // Expects a child named "Label" holding a Text.
        _curResponseText             = responseButtonGameObject.transform.Find("Label").GetComponent<Text>();

        // Touch Blocker
        _touchBlocker.transform.parent.gameObject.SetActive(true);                      

        // The touch blocker's parent is now active, stopping input until the decoy animation ends.
        // Each decoy takes its original's text, size and world position so it covers it exactly
        // before moving.
        _currentDialogueTextDecoy.text = _currentDialogueText.text;
        _currentDialogueTextDecoy.rectTransform.sizeDelta = _currentDialogueText.rectTransform.sizeDelta;
        _currentDialogueTextDecoy.rectTransform.position  = _currentDialogueText.rectTransform.position;

        _responseTextDecoy.text = _curResponseText.text;
        _responseTextDecoy.rectTransform.sizeDelta = _curResponseText.rectTransform.sizeDelta;
        _responseTextDecoy.rectTransform.position  = _curResponseText.rectTransform.position;

        // FinishContentUpdate runs 0.1 seconds later, after the decoys are in place.
        Invoke("FinishContentUpdate", 0.1f);
    }

    private void Awake() 
    {
        if( _prevLogsStrIndexes == null )
        {
            // A value of 3 gives two slots.
            _prevLogsStrIndexes = new int[nOfPrevDialoguesToKeep-1]; 
            for( int i = 0; i < _prevLogsStrIndexes.Length; ++i )
            {
                _prevLogsStrIndexes[i] = 0;
            }
        }
    }

    private void Start()
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();

        _scrollRect = gameObject.GetComponent<ScrollRect>();
    }

    private void OnDisable()
    {
        // Deactivating the object stops AnimDecoyStuff before it can unblock input, so the blocker
        // is hidden here.
        _touchBlocker.transform.parent.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Each time the content is shown, the cover starts opaque and fades out later.
        HideAndFadeDialogueIn();
    }

    private void FinishContentUpdate()
    {
        // -- If we are at a conversation that is using regular dialogue skin and since we are
        // overriding the logic for UnityUIDialogueUI => UnityUIResponseButton.cs
        // we'll do a copy of the removed code from there to run here...
        RectTransform rectTransform = _curResponseButtonGameObject.gameObject.GetComponent<RectTransform>();
        RectTransform childrectTransform= _curResponseButtonGameObject.transform.Find("Label").GetComponent<RectTransform>();
        _prevBottomPosYOfSelectedResponse = rectTransform.position.y - childrectTransform.sizeDelta.y / 2.0f;

        // -- Prev dialogue management
        ++_lastLogStrIdx;
        // The reused slot holds the start of the entry written that many selections ago; cutting
        // up to it drops all older entries, and the new entry brings the count to
        // nOfPrevDialoguesToKeep.
        if( _lastLogStrIdx >= _prevLogsStrIndexes.Length )
        {
            _lastLogStrIdx = 0;
        }

        // Refresh prev dialogue content
        int toTrim = _prevLogsStrIndexes[_lastLogStrIdx];
        _prevDialogueText.text = _prevDialogueText.text.Substring(toTrim);

        // Offsets at or past the cut move down by its length so they still mark the starts of
        // their entries.
        for( int i = 0; i < _prevLogsStrIndexes.Length; ++i )
        {
            if( _prevLogsStrIndexes[i] >= toTrim )
            {
                _prevLogsStrIndexes[i] -= toTrim;
            }
        }

        // Example with two slots and 10-character entries: selections one to three store offsets
        // 0, 10 and 20 and cut nothing, since slot 0 still holds 0. The fourth reuses slot 1, cuts
        // 10 characters (the first entry), shifts slot 0 to 10, stores 20 and appends, leaving
        // three entries.
        _prevLogsStrIndexes[_lastLogStrIdx] = _prevDialogueText.text.Length;
        // Each entry is the current line, a blank line, then the indented, bold, colored response.
        _prevDialogueText.text += "\n" + _currentDialogueText.text + "\n\n" +
            "    <b><color=#" + oldResponseColorHexStr + ">" + _curResponseText.text + "</color></b>\n";

        UnityUIResponseButton responseButton = _curResponseButtonGameObject.gameObject.GetComponent<UnityUIResponseButton>();

        // Invoke to let DialogueUnit do their custom logic before actual response selection handling that might close the UI
        responseButton.OnClick();

        if (GameController.Instance.CurConversationData.type == "chat") // should not update for neutral or mixed
        {
            if (GameController.Instance.CurConversationData.actorKey != null)
            {
                // Favour is read 0.2 seconds later, after responseButton.OnClick has run;
                // UpdateNPCStatus repeats both tests when it fires.
                Invoke("UpdateNPCStatus", 0.2f);
            }
        }
        
        // isReady starts the decoy animation alongside the height passes.
        ScheduleScrollableContentAdjust(true);
    }

    private void UpdateNPCStatus()
    {
        if (GameController.Instance.CurConversationData.type == "chat") // should not update for neutral or mixed
        {
            if (GameController.Instance.CurConversationData.actorKey != null)
            {
                SceneController.Instance.UpdateNPCStatusForActor(GameController.Instance.CurConversationData.actorKey, true);
            }
        }
    }

    /// <summary>
    /// Starts a chain of four delayed AdjustScrollableContentHeight passes, restarting the count if
    /// one is already running.
    /// </summary>
    private void ScheduleScrollableContentAdjust( bool isReady = false  )
    {
        // Halt scrolling (e.g. in case of fast appending strings)
        if( _scrollRect != null )
        {
            _scrollRect.velocity = new Vector2(0, 0);
        }

        // Resize the content to prevent the clipping to default dialog height
        if( timesToCallAdjust == 0 )
        {
            // Only a fresh chain inflates the height to 3000 so text is not clipped while layout
            // settles; a running chain keeps its height.
            _rectTransform.sizeDelta = new Vector2( _rectTransform.sizeDelta.x, 3000.0f );
        }

        timesToCallAdjust = 4;

        if (isReady)
            AnimStart();

        // A chain still pending is replaced, so the count is spent by one chain only.
        CancelInvoke("AdjustScrollableContentHeight");
        Invoke("AdjustScrollableContentHeight", 0.1f );
    }

    private void AdjustScrollableContentHeight()
    {
        // With a count of 4 the passes run at 3, 2, 1 and 0.
        --timesToCallAdjust;

        // From the third pass on, content already at the panel height is left alone.
        if( timesToCallAdjust <= 2 && _rectTransform.sizeDelta.y == _dialoguePanel.sizeDelta.y )
        {
            // Do nothing...
        }
        else
        {
            // Shorter content grows to the panel height; taller content, such as a fresh chain's
            // 3000, snaps to it only on the last pass. The move that follows places the end marker
            // at the top marker's bottom edge: marker y 100, top y 400, top height 200 gives 100 -
            // 300 = -200, so the content moves up 200.
            if( _rectTransform.sizeDelta.y < _dialoguePanel.sizeDelta.y ||
                (timesToCallAdjust == 0 && _rectTransform.sizeDelta.y != _dialoguePanel.sizeDelta.y ) )
            {
                _rectTransform.sizeDelta = new Vector2( _rectTransform.sizeDelta.x, _dialoguePanel.sizeDelta.y );
            }

            // This position calculation is tricky! We'll calculate the delta between the
            // object referencing the end of the content (_referencePosObject) and the top delimiting object (_referenceTopObject
            // that is supposed to be at the center/center-top where the contend should scroll and stick)
            // Also: moving object's scale (1,-1,1) causes position to be inverted...
            // bottomPart would be 0 or less, if 0... all is fine, if not, we need to move the dialogue content object up
            // the difference that the last calculation gave us.
            _rectTransform.position = new Vector2( _rectTransform.position.x,
                                                _rectTransform.position.y - ( _referencePosObject.position.y -
                                                                            (_referenceTopObject.position.y - _referenceTopObject.sizeDelta.y/2.0f  )
                                                                            )
                                                );
        }

        // Red of at least 0.96 means the cover fade has not started, since FadeOutTextCover sets
        // 0.95; the fade starts once the current line has more than two characters.
        if (_textCover.color.r >= 0.96f && _currentDialogueText.text.Length > 2 && this.gameObject.activeInHierarchy) 
        {
            StartCoroutine(FadeOutTextCover());
        }

        // While passes remain the root scroll rect is off so the user cannot drag mid-adjust; an
        // almost empty history waits 0.5 seconds between passes instead of 0.1.
        if( timesToCallAdjust > 0 )
        {
            _rootScrollRect.enabled = false;
            Invoke("AdjustScrollableContentHeight", _prevDialogueText.text.Length < 3 ? 0.5f : 0.1f);
        }
        else
        {
            _rootScrollRect.enabled = true;
        }
    }

    private void AnimStart()
    {
        _responseDecoyInitialY = _responseTextDecoy.rectTransform.position.y;
        _currentDialogueTextDecoyInitialY = _currentDialogueTextDecoy.rectTransform.position.y;

        // Targets sit above the top marker's bottom edge: the response decoy one response height
        // above it, the dialogue decoy two, so the line rests above its answer.
        _responseDecoyTargetY = _referenceTopObject.position.y - _referenceTopObject.sizeDelta.y/2.0f + _responseTextDecoy.rectTransform.sizeDelta.y;
        _currentDialogueTextDecoyTargetY = _referenceTopObject.position.y - _referenceTopObject.sizeDelta.y/2.0f + 2 * _responseTextDecoy.rectTransform.sizeDelta.y;

        // An inactive object cannot start coroutines, so input is unblocked here instead of after
        // the animation.
        if (this.gameObject.activeInHierarchy)
        {
            StartCoroutine(AnimDecoyStuff());
        }
        else
        {
            _touchBlocker.transform.parent.gameObject.SetActive(false);
        }
    }

    private IEnumerator AnimDecoyStuff()
    {
        float curStep = 0;
        // With animDurationMultiplier 3 there are 15 steps of at least 0.02 seconds; animPos rises
        // linearly from 0 to 14/15, and the lines after the loop set both decoys exactly on their
        // targets.
        float totalSteps = 5 * animDurationMultiplier;

        while( curStep < totalSteps )
        {
            float animPos = curStep / totalSteps;

            // -
            float posY = animPos * _responseDecoyTargetY + (1.0f - animPos) * _responseDecoyInitialY;
            Vector3 pos = _responseTextDecoy.rectTransform.position;
            _responseTextDecoy.rectTransform.position = new Vector3(pos.x, posY, pos.z);

            // -
            posY = animPos * _currentDialogueTextDecoyTargetY + (1.0f - animPos) * _currentDialogueTextDecoyInitialY;
            pos = _currentDialogueTextDecoy.rectTransform.position;
            _currentDialogueTextDecoy.rectTransform.position = new Vector3(pos.x, posY, pos.z);

            yield return new WaitForSeconds(0.02f);

            ++curStep;
        }

        Vector3 finalPos = _responseTextDecoy.rectTransform.position;
        _responseTextDecoy.rectTransform.position = new Vector3(finalPos.x, _responseDecoyTargetY, finalPos.z);

        finalPos = _currentDialogueTextDecoy.rectTransform.position;
        _currentDialogueTextDecoy.rectTransform.position = new Vector3(finalPos.x, _currentDialogueTextDecoyTargetY, finalPos.z);

        _touchBlocker.transform.parent.gameObject.SetActive(false);
        // Input is unblocked and the cover hides the rebuilt content before fading out.
        HideAndFadeDialogueIn();
    }

    public void HideAndFadeDialogueIn()
    {
        // Opaque white with red 1 marks the cover as waiting; CheckTextCoverFadeOut runs 0.7
        // seconds later.
        _textCover.color = new Color(1,1,1,1);
        Invoke("CheckTextCoverFadeOut", 0.7f);
    }

    public void CheckTextCoverFadeOut()
    {
        // Starts the fade only while active and not already fading, so a fade begun by an adjust
        // pass is not repeated.
        if (this.gameObject.activeInHierarchy)
        {
            if (_textCover.color.r >= 0.96f)
            {
                StartCoroutine(FadeOutTextCover());
            }
        }
    }

    private IEnumerator FadeOutTextCover()
    {
        float curStep = 0;
        float totalSteps = 2 * textFadeInDurationMultipler;
        // Red 0.95 marks the fade as started for CheckTextCoverFadeOut and
        // AdjustScrollableContentHeight.
        _textCover.color = new Color(0.95f, 1, 1, 1);

        // With almost no history the cover stays a further 0.3 seconds.
        if (_prevDialogueText.text.Length < 2)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // With textFadeInDurationMultipler 3 there are 6 steps of 0.05 seconds: alpha 1, 5/6 and
        // so on down to 1/6, then 0 after the loop.
        while (curStep < totalSteps)
        {
            float animPos = curStep / totalSteps;
            _textCover.color = new Color(0.95f, 1, 1, 1 - animPos);
            yield return new WaitForSeconds(0.05f);

            ++curStep;
        }

        _textCover.color = new Color(0.95f, 1, 1, 0);
    }
}
