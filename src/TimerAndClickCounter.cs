/*
 * Runs a timed round that ends in failure either when the deadline passes or when the player's
 * taps reach clickCount. StartTimerAndClickCounter swaps the UI, sets a wall-clock deadline and
 * starts a coroutine that refreshes the display every second, while LateUpdate counts finished
 * touches. Both failure paths call Stop, show the end screen with a localized reason and disable
 * and reset item collection on searchingScreen. The tap path also raises a per-scene failure
 * counter and sends an analytics event. UpdateDisplay writes the remaining seconds and taps into
 * every assigned text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TimerAndClickCounter : MonoBehaviour
{
    /// <summary>
    /// Picks the failure counter and analytics event used when the tap limit is reached.
    /// </summary>
    public enum HOGs
    {
        HOG_CHURCH,
        HOG_MURDER,
        HOG_KIP,
        HOG_MORGUE,
        HOG_CRIME_SCENE,
        HOG_OFFICE
    };

    public float timeLimit = 60.0f;
    /// <summary>
    /// Number of ended touches that fails the round.
    /// </summary>
    public int clickCount = 7;

    private int currentClicks;

    public GameObject setupUI;
    public GameObject gameTimeUI;
    public GameObject tapToPlace;
    public GameObject endScreen;
    public SearchingScreen searchingScreen;
    public GameObject finalStatsUI;
    public Text[] timerText;
    public Text[] clickText;
    public Text resultText;
    public HOGs hog;
    /// <summary>
    /// True from StartTimerAndClickCounter until Stop; taps are counted only while it is true.
    /// </summary>
    public bool started { get; private set; }

    /// <summary>
    /// Uses wall-clock time, so the deadline does not follow Time.timeScale even though the
    /// WaitForSeconds ticks do.
    /// </summary>
    System.DateTime timerEndTime;

    [HideInInspector]
    public Camera activeCamera;

    /// <summary>
    /// Set at the start so a touch that ends in that same frame, such as the one that pressed a
    /// start button, is not counted.
    /// </summary>
    private bool ignoreNextFrameClick = false;

    private string timerForm;
    /// <summary>
    /// Localized format strings read when the round starts; the timer format gets the seconds, and
    /// the tap format gets the remaining and total taps.
    /// </summary>
    private string clickCounterForm;

    public void StartTimerAndClickCounter()
    {
        setupUI.SetActive(false);
        tapToPlace.SetActive(false);
        gameTimeUI.SetActive(true);

        timerEndTime = System.DateTime.Now.AddSeconds(timeLimit);
        currentClicks = 0;

        timerForm = I2.Loc.ScriptLocalization.AR_timer;
        clickCounterForm = I2.Loc.ScriptLocalization.AR_taps;

        // Fills the texts at once instead of waiting a second for the first coroutine tick.
        UpdateDisplay();

        StartCoroutine(TimerCO());

        // Set after StartCoroutine, but before any LateUpdate of this frame, so counting begins
        // right away.
        started = true;
        ignoreNextFrameClick = true;
    }

    IEnumerator TimerCO()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            // The display refreshes before the deadline check, so the last update shows 0 seconds
            // thanks to the clamp in UpdateDisplay.
            UpdateDisplay();

            // Check time
            if (timerEndTime < System.DateTime.Now)
            {
                Stop();
                resultText.text = I2.Loc.ScriptLocalization.AR_lose_time;
                endScreen.SetActive(true);
                searchingScreen.DisableItemCollection();
                searchingScreen.ResetItemCollectionStatus();
                // Stop has already stopped this coroutine; yield break also ends the loop.
                yield break;
            }
        }
    }

    // Toggle this on to make interface don't count clicks during next LateUpdate cals
    public void SetNextFrameIgnore()
    {
        ignoreNextFrameClick = true;
    }

    void LateUpdate()
    {
        // The flag holds for exactly one LateUpdate, because it is cleared at the end of every
        // call.
        if (!ignoreNextFrameClick)
        {
            int touchCount = Input.touchCount;
            if (started && touchCount > 0)
            {
                // Each touch that ends this frame counts once, so a multi-finger tap can add
                // several taps in one frame.
                for (int t = 0; t < touchCount; ++t)
                {
                    if (Input.GetTouch(t).phase == TouchPhase.Ended)
                    {
                        currentClicks++;
                        UpdateDisplay();
                        if (currentClicks >= clickCount)
                        {
                            Stop();
                            resultText.text = I2.Loc.ScriptLocalization.AR_lose_clicks;
                            endScreen.SetActive(true);
                            searchingScreen.DisableItemCollection();
                            searchingScreen.ResetItemCollectionStatus();
                            // Church is only a default so the variable is assigned; each case of
                            // the switch replaces it.
                            AnalyticsEvent hogEvent = AnalyticsEvent.HOG_FAILED_CHURCH;
                            int howManyFails = 0;
                            switch (hog)
                            {
                                case HOGs.HOG_CHURCH:
                                    hogEvent = AnalyticsEvent.HOG_FAILED_CHURCH;
                                    AnalyticsController.Instance.IncrementHOGChurchFails();
                                    // The counter is read after it is incremented, so the event
                                    // carries a total that includes this failure.
                                    howManyFails = AnalyticsController.Instance.Analytics_HOGChurchFails;
                                    break;
                                case HOGs.HOG_MURDER:
                                    hogEvent = AnalyticsEvent.HOG_FAILED_MURDER;
                                    AnalyticsController.Instance.IncrementHOGMurderFails();
                                    howManyFails = AnalyticsController.Instance.Analytics_HOGMurderFails;
                                    break;
                                case HOGs.HOG_KIP:
                                    hogEvent = AnalyticsEvent.HOG_FAILED_KIP;
                                    AnalyticsController.Instance.IncrementHOGKipFails();
                                    howManyFails = AnalyticsController.Instance.Analytics_HOGKipFails;
                                    break;
                                case HOGs.HOG_MORGUE:
                                    hogEvent = AnalyticsEvent.HOG_FAILED_MORGUE;
                                    AnalyticsController.Instance.IncrementHOGMorgueFails();
                                    howManyFails = AnalyticsController.Instance.Analytics_HOGMorgueFails;
                                    break;
                                case HOGs.HOG_CRIME_SCENE:
                                    hogEvent = AnalyticsEvent.HOG_FAILED_CRIMESCENE;
                                    AnalyticsController.Instance.IncrementHOGCrimeSceneFails();
                                    howManyFails = AnalyticsController.Instance.Analytics_HOGCrimeSceneFails;
                                    break;
                                case HOGs.HOG_OFFICE:
                                    hogEvent = AnalyticsEvent.HOG_FAILED_OFFICE;
                                    AnalyticsController.Instance.IncrementHOGOfficeFails();
                                    howManyFails = AnalyticsController.Instance.Analytics_HOGOfficeFails;
                                    break;
                            }
                            AnalyticsController.Instance.CustomEvent(hogEvent, new System.Collections.Generic.Dictionary<string, object> { { "amountOfFailedAttempts", howManyFails }  });

                            // Leaves the touch loop so no further touches count after failing;
                            // started is now false, so later frames count nothing either.
                            break;
                        }
                    }
                }
            }
        }
        ignoreNextFrameClick = false;
    }

    void UpdateDisplay()
    {
        System.TimeSpan remaining = timerEndTime - System.DateTime.Now;
        // The cast truncates toward zero, so 59.7 seconds shows 59, and an overrun is clamped to
        // 0. Example for taps: clickCount 7 with 2 taps shows 5 and 7.
        int seconds = (int)(remaining.TotalSeconds);
        if (seconds < 0)
            seconds = 0;
        for (int i = 0; i < timerText.Length; i++)
        {
            timerText[i].text = string.Format(timerForm, seconds);
        }
        for (int i = 0; i < clickText.Length; i++)
        {
            clickText[i].text = string.Format(clickCounterForm, (clickCount - currentClicks), clickCount);
        }
    }

    /// <summary>
    /// Ends counting and stops every coroutine on this component, including TimerCO, then shows the
    /// final stats. Calling it directly does not show endScreen.
    /// </summary>
    public void Stop()
    {
        started = false;
#pragma warning disable 0618
        StopAllCoroutines();
#pragma warning restore 0618
        gameTimeUI.SetActive(false);
        finalStatsUI.SetActive(true);

    }
}
