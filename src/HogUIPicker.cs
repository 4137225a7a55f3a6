/*
 * At Awake, picks the phone or tablet layout and wires that layout's UI objects into the timer,
 * the light switch and the AR spawner. Every per-layout array is indexed by the layout, 0 for
 * regular and 1 for tablet, so each array needs an entry at that index. Because the wiring is done
 * in Awake, it is in place before the Start methods of those components run when they load with
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HogUIPicker : MonoBehaviour
{
    public TimerAndClickCounter _timerCounter;
    public SwitchEvidenceObject _evidenceSwitch;
    public ARKitSceneSpawnOnTouch _arkitSpawner;

    [Header("UI elements. 0 - regular, 1 - iPad")]
    public GameObject regularUiRoot;
    public GameObject ipadUiRoot;
    public Text[] _info;
    public GameObject[] _arkitSpawn1;
    public GameObject[] _arkitSpawn2;
    public GameObject[] _positioning;
    public GameObject[] _lightButton;
    public GlowingAnim[] _lightOnIndicator;
    public GameObject[] _viewBlocker;
    public GameObject[] _runningCtrls;
    public GameObject[] _fail;
    public GameObject[] _final;
    public Text[] _results;
    public GameObject[] _lightPickupPrompt;

    public Text[] _ipad_timers;
    public Text[] _ipad_tapCounters;

    public Text[] _reg_timers;
    public Text[] _reg_tapCounters;

    void Awake()
    {
        // Index into every paired array below; it also decides which root stays active.
        int uiSelect = IosUiSupport.Instance.IsDeviceTablet ? 1 : 0;
        regularUiRoot.SetActive(uiSelect == 0);
        ipadUiRoot.SetActive(uiSelect == 1);

        // The same positioning object also becomes the spawner's ArKitControls, and the second
        // spawn prompt doubles as the timer's tapToPlace, so both components toggle shared
        // objects.
        _timerCounter.setupUI = _positioning[uiSelect];
        _timerCounter.gameTimeUI = _runningCtrls[uiSelect];
        _timerCounter.tapToPlace = _arkitSpawn2[uiSelect];
        _timerCounter.endScreen = _fail[uiSelect];
        _timerCounter.finalStatsUI = _final[uiSelect];
        _timerCounter.resultText = _results[uiSelect];

        // The text references are copied into new arrays, so the timer holds its own arrays and
        // later changes to these arrays do not reach it.
        if (uiSelect == 0)
        {
            _timerCounter.timerText = new Text[_reg_timers.Length];
            for (int i = 0; i < _reg_timers.Length; i++)
            {
                _timerCounter.timerText[i] = _reg_timers[i];
            }

            _timerCounter.clickText = new Text[_reg_tapCounters.Length];
            for (int i = 0; i < _reg_tapCounters.Length; i++)
            {
                _timerCounter.clickText[i] = _reg_tapCounters[i];
            }
        }
        else
        {
            _timerCounter.timerText = new Text[_ipad_timers.Length];
            for (int i = 0; i < _ipad_timers.Length; i++)
            {
                _timerCounter.timerText[i] = _ipad_timers[i];
            }

            _timerCounter.clickText = new Text[_ipad_tapCounters.Length];
            for (int i = 0; i < _ipad_tapCounters.Length; i++)
            {
                _timerCounter.clickText[i] = _ipad_tapCounters[i];
            }
        }

        // These references must be set before SwitchEvidenceObject's Start, which uses
        // lightSwitchObject and stateIndicatorLight.
        _evidenceSwitch.lightSwitchObject = _lightButton[uiSelect];
        _evidenceSwitch.viewBlocker = _viewBlocker[uiSelect];
        _evidenceSwitch.uiPromptForFirstPickup = _lightPickupPrompt[uiSelect];
        _evidenceSwitch.stateIndicatorLight = _lightOnIndicator[uiSelect];
        _arkitSpawner.UIExplanation1 = _arkitSpawn1[uiSelect];
        _arkitSpawner.UIExplanation2 = _arkitSpawn2[uiSelect];
        _arkitSpawner.ArKitControls = _positioning[uiSelect];
    }
}
