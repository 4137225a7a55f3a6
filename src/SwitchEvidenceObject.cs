/*
 * Controls a timed light mode that swaps two objects, toggles a post-processing tint, plays audio
 * and fades an indicator. Awake shows viewBlocker and disables the main camera. Start waits a
 * frame, then renders the AR camera into a throwaway texture with the noneLayerMark mask for
 * framesToPrewarm frames, restores it, switches the light off, hides the blocker and re-enables
 * the main camera a second later. After OnObjectCollected, Switch no longer swaps the two objects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;

public class SwitchEvidenceObject : MonoBehaviour
{

    public GameObject onLightOffObject;
    public GameObject onLightOnObject;
    public PostProcessingBehaviour blueTint;
    public GameObject lightSwitchObject;
    public GameObject uiPromptForFirstPickup;
    public AudioSource lightAudioSrc;
    public GlowingAnim stateIndicatorLight;
    
    [Header("Used for prewarming the post process effect")]
    public Camera arkitCamera;
    public int framesToPrewarm;
    public LayerMask noneLayerMark;
    public GameObject viewBlocker;
    public RenderTexture fakeRenderTextureForPrewarm;

    public bool switchEnabledOnStart = true;
    public float lighOnDuration = 5;

    /// <summary>
    /// Cached in Awake; null when no camera is tagged main, and every use checks for that.
    /// </summary>
    private Camera mainCam;
    private bool isLightEnabled;

    /// <summary>
    /// Cleared for good by OnObjectCollected; nothing here sets it back.
    /// </summary>
    private bool canEnableSpecialObject = true;

    void Awake()
    {
        if (viewBlocker != null)
        {
            viewBlocker.SetActive(true);
        }

        mainCam = Camera.main;
        if (mainCam != null)
        {
            mainCam.enabled = false;
        }
    }
    void OnDisable()
    {
        if (mainCam != null)
        {
            mainCam.enabled = true;
        }
    }

    IEnumerator Start()
    {
        // Wait a frame
        yield return null;

        // Set initial switch object state
        lightSwitchObject.SetActive(switchEnabledOnStart);

        // The mask is saved so the camera returns to its own culling after prewarming.
        int cachedCullingMask = arkitCamera.cullingMask;
        arkitCamera.targetTexture = fakeRenderTextureForPrewarm;
        arkitCamera.cullingMask = noneLayerMark;
        for (int i = 0; i < framesToPrewarm; i++)
        {
            yield return null;
        }
        arkitCamera.cullingMask = cachedCullingMask;
        arkitCamera.targetTexture = null;

        // Leaves the objects, tint, audio and indicator in their off state before the view is
        // shown.
        Switch(false);
        if (viewBlocker != null)
        {
            viewBlocker.SetActive(false);
        }

        // render warm-up
        yield return new WaitForSeconds(1);

        if (mainCam != null)
        {
            mainCam.enabled = true;
        }
   } 

    public void ChangeSwitchState(bool enable)
    {
        lightSwitchObject.SetActive(enable);
    }

    /// <summary>
    /// The isLightEnabled guard keeps a second call from starting another timer while the light is
    /// on.
    /// </summary>
    public void EnableLightForDuration()
    {
        if (isLightEnabled)
            return;

        Switch(true);
        StartCoroutine(DisableLightAfter(lighOnDuration));
    }

    IEnumerator DisableLightAfter(float time)
    {
        yield return new WaitForSeconds(time);
        Switch(false);
    }

    public void Switch(bool on)
    {
        //Turns special object on/off
        if (canEnableSpecialObject)
        {
            onLightOffObject.SetActive(!on);
            onLightOnObject.SetActive(on);
        }

        //Turns post processing on/off
        blueTint.enabled = on;
        isLightEnabled = on;

        // The indicator is activated only when turning on; when turning off it fades only if
        // already active, so it is never shown just to fade out.
        if (on)
        {
           stateIndicatorLight.gameObject.SetActive(true);
        }
        if (stateIndicatorLight.gameObject.activeSelf)
        {
            stateIndicatorLight.Fade(on);
        }
        if (on)
        {
            lightAudioSrc.Play();
        }
        else
        {
            lightAudioSrc.Stop();
        }
    }

    /// <summary>
    /// Forces the off-state object to show and locks that choice for later Switch calls.
    /// </summary>
    public void OnObjectCollected()
    {
        canEnableSpecialObject = false;
        onLightOffObject.SetActive(true);
        onLightOnObject.SetActive(false);

    }

    public void ShowPrompt()
    {
        TutorialController.Instance.TriggerTutorial("HogLightPickedUp");
    }
}
