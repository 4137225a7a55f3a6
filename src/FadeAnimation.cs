using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Fades an Image or a Text in, holds it for screenDuration, fades it out, and destroys the prefab
/// when the last animation ends or the prefab is inactive.
/// </summary>
public class FadeAnimation : MonoBehaviour
{
    #region -   Fields and Properties   -

    private float maxAlpha = 1f;    //Value for fully opaque fade
    /// <summary>
    /// Defaults to 0, so each fade starts fully transparent.
    /// </summary>
    private float minAlpha;         //Value for fully transparent fade

    public float startDelay;        //Delay before fade-in

    [Header("Fade duration")]
    public float fadeInDuration = 0.02f; 
    public float screenDuration;    //Delay before fade-out
    public float fadeOutDuration = 0.02f;

    [Header("Connected object")]
    public GameObject prefab;       //Object that is to be deleted

    public bool imageMode;          //Mode for fading image and text
    public bool textMode;
    public bool LastAnimation;      //Tell the code when to start deleting
    private Image _image;
    private Text _text;

    private int nOfFadeInSteps = 17;
    private int nOfFadeOutSteps = 17;
    private int nOfFadeAnims = 2;   //Number of fade anims in action
    private int _curFadeStep;       //Current fade step
    private int _curFadeAnim;       //Number of completed anims

    [Header("Activation and fade states")]
    public bool activate;           //XML callable, activate when needed
    private bool wasActivated;      //Check if animation went thru, bool to delay start
    public float activateDelay;     //Delay for activation
    public bool fadeOut;            //Tell outside how is the fade behaving
    public bool fadeIn;
    public bool fadeOutNow;
    public bool fadeStart;
    public bool fadeComplete;

    public GameObject[] prompt;
    private bool destroyPrompt;
    #endregion

    #region -   Event Hanlders   -
    //Setup, enable
    void OnEnable () 
    {
        //Start values for speed
        if (imageMode)
        { //Get fasing image
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }

            // These values override the ones set in the inspector every time the object is
            // enabled.
            fadeInDuration = 0.04f;
            fadeOutDuration = 0.04f;
        }
        else if (textMode)
        { //Get fading text
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }

            fadeInDuration = 0.02f;
            fadeOutDuration = 0.02f;
        }
            
        //Start transparent
        if (imageMode)
        {
            Color color = _image.color;
            // Only the alpha is reset; the RGB values set in the editor are kept.
            _image.color = new Color(color.r, color.g, color.b, minAlpha);
        }
        else if (textMode)
        {
            Color color = _text.color;
            _text.color = new Color(color.r, color.g, color.b, minAlpha);
        }
        
        _curFadeStep = 0;       //On awake set step and anim numbers to 0
        _curFadeAnim = 0;
            
        // When not activated straight away, the fade waits for activateDelay and for Update to
        // find activate set.
        if (nOfFadeAnims != 0)
        {
            if (activate)
            {   //If activated immeaditaley, fade-in with delay
                Invoke("FadeInStart", startDelay);
                fadeStart = true;
                activate = false;
                wasActivated = true;
            }
            else if (!activate)
            {   //Unless it activates after delay, just fade in
                Invoke("Activate", activateDelay);
                wasActivated = false;
            }
        }
    }
  
    //Update
    void Update()
    {
        //Fade when activated
        if (nOfFadeAnims != 0 && activate && !wasActivated)
        {   //Checks for animation status, start fade-in
            Invoke("FadeInStart", startDelay);
            activate = false;
            wasActivated = true;
        }
            
        //If connected to fadeOutNdel istantly, switch to fade out and prefab delete
        if(fadeOutNow)
        {
            // Cancels any pending fade-in and fade-out so that only the immediate fade-out is
            // left.
            CancelInvoke();
            
            if(prefab.activeSelf)
            {
                // This runs on every frame while fadeOutNow stays true; FadeOutStart starts one
                // fade-out only.
                Invoke("FadeOutStart", 0);             
            }
            else if(!prefab.activeSelf)
            {
                StopAllCoroutines();
                DestroyImmediate(prefab);
            }
        }
    }
    #endregion

    #region -   Public methods   -
    //Activate
    public void Activate()
    {
        activate = true;
    }

    //Delay before fade-in
    private void FadeInStart()
    {
        if (prefab.activeSelf)
        {
            StartCoroutine(FadeIn());
        }
        else if (!prefab.activeSelf)
        {
            StopAllCoroutines();
            DestroyImmediate(prefab);
        }
    }

    //Fade In manual
    private System.Collections.IEnumerator FadeIn()
    {
        fadeIn = true;
          
        //Calc one step time
        float waitDelay = fadeInDuration / nOfFadeInSteps;
        // Example: 17 steps of 1/17 each bring the alpha from 0 to 1; with 0.04 s the steps are
        // about 0.0024 s apart.
        float alphaIncrement = 1f / nOfFadeInSteps;
          
        yield return new WaitForSeconds(waitDelay);
          
        //Fade in
        while (_curFadeStep < nOfFadeInSteps)
        {
            // if not activated , run fade in
            if (fadeOutNow == false)
            {
                if (imageMode)
                {
                    Color color = _image.color;
                    _image.color = new Color(color.r, color.g, color.b, color.a + alphaIncrement);
                }
                else if (textMode)
                {
                    Color color = _text.color;
                    _text.color = new Color(color.r, color.g, color.b, color.a + alphaIncrement);
                }
                    
                yield return new WaitForSeconds(waitDelay);
            }
            else   //if activated, exit current loop and run fade out, with no delay before it
            {
                yield return new WaitForSeconds(waitDelay);
                Invoke("FadeOutStart", 0);
                yield break;
            }
            _curFadeStep++;
        }
        
        if (nOfFadeAnims >= 0)
        {
            // The post-increment compares the count from before this fade.
            if (_curFadeAnim++ >= nOfFadeAnims)
            {
                yield break;
            }
        }
            
        if (fadeOutNow == false)
        {
            _curFadeStep = 0;
            
            if (prefab.activeSelf)
            {
                // Keeps the element fully shown for screenDuration before the fade-out begins.
                Invoke("FadeOutStart", screenDuration);  
            }
            else if (!prefab.activeSelf)
            {
                StopAllCoroutines();
                DestroyImmediate(prefab);
            }
        }
    }
    
    //Fade out immediately
    private bool foutImmCalled = false;
    /// <summary>
    /// The flag lets this run only once for the life of the component.
    /// </summary>
    public void FadeOutImmeadiately()
    {
        if (!foutImmCalled)
        {
            foutImmCalled = true;
            CancelInvoke();
            FadeOutStart();
        }
    }

    //Delay Fade Out
    private void FadeOutStart()
    {
        if (prefab.activeSelf)
        {
            // A fade-out that has started is not started again.
            if (!fadeOut)
            {
                StartCoroutine(FadeOut());
            }
        }
        else if (!prefab.activeSelf)
        {
            StopAllCoroutines();
            DestroyImmediate(prefab);
        }
    }
  
    //Fade Out anim
    private System.Collections.IEnumerator FadeOut()
    {
        fadeOut = true;

        // The step delay is taken from fadeInDuration, so fadeOutDuration has no effect on timing.
        float waitDelay = fadeInDuration / nOfFadeOutSteps;
        float alphaDecrement = 1f / nOfFadeOutSteps;
          
        yield return new WaitForSeconds(waitDelay);

        // _curFadeStep was reset to 0 at the end of the fade-in, so this loop counts through all
        // 17 steps again.
        while (_curFadeStep < nOfFadeOutSteps)
        {
            if (imageMode)
            {
                Color color = _image.color;
                _image.color = new Color(color.r, color.g, color.b, color.a - alphaDecrement);
            }
            else if (textMode)
            {
                Color color = _text.color;
                _text.color = new Color(color.r, color.g, color.b, color.a - alphaDecrement);
            }
              
            if(fadeOutNow == false)
            {
                yield return new WaitForSeconds(waitDelay);
            }

            if(fadeOutNow == true)
            {
                // While fadeOutNow is set, each step waits half the usual delay.
                yield return new WaitForSeconds(waitDelay / 2);
            }

            _curFadeStep++;
        }

        if(nOfFadeAnims >= 0)
        {
            // The post-increment compares the count from before this fade: with _curFadeAnim at 1
            // after the fade-in and nOfFadeAnims at 2, the fade-out goes on to complete.
            if(_curFadeAnim++ >= nOfFadeAnims)
            {
                yield break;
            }
        }

        if(fadeOutNow == false)
        {
            _curFadeStep = 0;
        }

        if (LastAnimation && prefab.activeSelf)
        {
            StopAllCoroutines();
            DestroyImmediate(prefab);
        }
        else if (!prefab.activeSelf)
        {
            StopAllCoroutines();
            DestroyImmediate(prefab);
        }

        fadeOutNow = false;
        fadeComplete = true;
    }
    #endregion
}
