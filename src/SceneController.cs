/*
 * Drives how each dialogue line is presented. It shows or hides one scene canvas and loads the
 * scene picture from Resources, with an optional parallax layer and expression overlays that
 * follow the actor's favour. It picks which of three Dialogue System UI skins is active and plays
 * a looping scene sound through one AudioSource with DOTween fades. One instance registers itself
 * in Awake and survives scene loads; Start must run before other calls, because it caches the
 * AudioSource and ScrollableDialogueContent most methods use. SetupDialogueScene is the per-line
 * entry and ends by calling UpdateNPCStatusForActor.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections; 

/// <summary>
/// Manages the scene rendering and sound using the Dialogue System.
/// It assumes that the proper Canvas (with the corresponding "skins") 
/// is the first element of the DialoguePanel for each scene.
/// </summary>
public class SceneController : MonoBehaviour
{
    // Singleton
    static SceneController _s_instance = null;
    /// <summary>
    /// Set in Awake; null until the first instance has woken.
    /// </summary>
    public static SceneController Instance { get {return _s_instance;}}

    // Scene images
    public Canvas sceneCanvas;
    public Image parallaxImage;
    public Image parallaxFront;
    public Image parallaxExpression;
    public Image backImage;
    public Image backExpression;

    // Npc Satus Bar
    public RawImage npcStatusBar;

    // Different sort of UI "skins" used with the Dialogue System
    public GameObject regularSkin;
    public GameObject narrativeSkin;
    public GameObject imageNarrativeSkin;

    /// <summary>
    /// Latest fade-out, kept so a later fade-out or StartSceneSound can kill it; Kill(true)
    /// completes it first, which also runs any OnComplete it carries.
    /// </summary>
    Tweener fadeoutTween;

    /// <summary>
    /// Seconds FadeInExpression takes to bring an overlay from transparent to opaque; zero or less
    /// shows it at once.
    /// </summary>
    public float ExpressionFadeDuration;


    public void HideButKeepSoundPlaying()
    {
        // Only the canvas is hidden; clip and volume stay as they are.
        sceneCanvas.gameObject.SetActive(false);

        // Dialogue end is handled by the DialoguePresenter 
    }

    public void HideAndFadeOutSound()
    {
        if (fadeoutTween != null)
        {
            fadeoutTween.Kill(true);
            fadeoutTween = null;
        }

        // Volume drops to zero over soundFadeDuration but the clip is not stopped, so it keeps
        // running silently and Show can fade it back up.
        fadeoutTween = _sceneSounds.DOFade(0,soundFadeDuration);

        sceneCanvas.gameObject.SetActive(false);

        // Dialogue end is handled by the DialoguePresenter -- we don't stop scene sounds here
    }

    public void Show()
    {
        sceneCanvas.gameObject.SetActive(true);

        // With no path, StartSceneSound restarts the current clip if stopped and fades it up if
        // below soundVolume.
        StartSceneSound();
    }

    /// <summary>
    /// Resolves the sound under the case's scenes_sounds folder. With the same path already playing
    /// nothing changes; with another path playing, the old clip fades to zero in 0.5 seconds and
    /// StartSceneSound then loads the new one.
    /// </summary>
    public void SetupSceneSound(string soundName)
    {
        if (soundName != null)  // there's a sound to be played
        {
            string audioPath = GameController.Instance.CaseResourcesPath + "scenes_sounds/" + soundName;

            // A stopped source starts directly; if the path equals _currentAudio, StartSceneSound
            // just replays and fades up the old clip.
            if (!_sceneSounds.isPlaying)
            {
                StartSceneSound(audioPath);
            }
            else if (audioPath != _currentAudio)
            {
                // Fade out the current sound and fade-in the new one
                _sceneSounds.DOFade(0, 0.5f).OnComplete(() => {
                    StartSceneSound(audioPath);
                });
            }
        }
        else    // there's no sound on the scene
        {
            // Clearing _currentAudio makes the next non-null sound count as new, even if it names
            // the same file.
            _sceneSounds.clip = null;
            _currentAudio = null;
        }
    }

    /// <summary>
    /// Per-line entry. type "narrative" or "inspect" is treated specially and any other value as
    /// regular; imageName may start with '_'; actorKey names whose favour drives the status bar and
    /// expression.
    /// </summary>
    public void SetupDialogueScene( string type, string imageName, string soundName, string actorKey )
    {
        sceneCanvas.gameObject.SetActive(true); 
        // The parallax layers start hidden but backImage keeps its state, so with a null imageName
        // a plain back image from the previous line stays visible.
        parallaxImage.gameObject.SetActive(false);
        parallaxFront.gameObject.SetActive(false);

        SetupSceneSound(soundName);

        // Behavior of adding '_' infront of the image name causes a image covered dialogue UI
        bool needsImageUnderDialogueUI = false;
        if (imageName != null)
        {
            // Example: "_office" becomes "office" and, for a narrative line, selects
            // imageNarrativeSkin so the picture stays visible under the text.
            if (imageName[0] == '_')
            {
                // Remove the _
                imageName = imageName.Substring(1);

                // Indicate that the image goes below the dialogue UI
                needsImageUnderDialogueUI = true;
            }

            // Sprites for the scene image (the actual image + the parallax if any)
            Sprite spriteBackImg, spriteParallaxImg;

            // Set the right scene image / or the parallax one:
            LoadAndCreateSceneImageSprites(imageName, out spriteBackImg, out spriteParallaxImg);

            // Base name that UpdateNPCStatusForActor extends with "_negative" or "_positive".
            _curImageName = imageName;
            _isUsingParallaxImage = false;

            // With a parallax texture, parallaxImage shows the "Parallax" texture and
            // parallaxFront the base one; that layer's expression overlay starts hidden until a
            // favour check shows it.
            if (spriteParallaxImg != null)
            {
                _isUsingParallaxImage = true;

                parallaxImage.gameObject.SetActive(true);
                parallaxFront.gameObject.SetActive(true);
                backImage.gameObject.SetActive(false);

                parallaxImage.sprite = spriteParallaxImg;
                parallaxFront.sprite = spriteBackImg;

                parallaxExpression.gameObject.SetActive(false);
            }
            else if (spriteBackImg != null)
            {
                backImage.gameObject.SetActive(true);
                parallaxImage.gameObject.SetActive(false);
                parallaxFront.gameObject.SetActive(false);

                backImage.sprite = spriteBackImg;

                backExpression.gameObject.SetActive(false);
            }
            else
            {
                // No base texture: a null name makes UpdateNPCStatusForActor skip expressions for
                // this line.
                _curImageName = null;
            }
            
        }

        // Set the right "skin" / UI for the DialogueManager, depending on the type of speech the dialogue indicates with
        // the attribute for its type
        if (type != "inspect")
        {
            // An "inspect" line skips this block, so the skin and narrative flag from the last
            // other line stay in use. Otherwise exactly one of the three skins ends up active.
            imageNarrativeSkin.SetActive(type == "narrative" & needsImageUnderDialogueUI);
            narrativeSkin.SetActive(type == "narrative" & !needsImageUnderDialogueUI);
            regularSkin.SetActive(type != "narrative");

            if (type == "narrative")
            {
                _isAtNarrative = true;

                if(needsImageUnderDialogueUI)
                    DialogueManager.UseDialogueUI(imageNarrativeSkin);
                else
                {
                    // A narrative line without '_' hides every scene picture, leaving only the
                    // narrative skin.
                    backImage.gameObject.SetActive(false);
                    parallaxImage.gameObject.SetActive(false);
                    parallaxFront.gameObject.SetActive(false);
                    DialogueManager.UseDialogueUI(narrativeSkin);
                }
            }
            else
            {
                // Coming back from narrative to a regular line, the regular content is covered and
                // faded in again.
                if ( _isAtNarrative )
                {
                    _scrollableDialogueContent.HideAndFadeDialogueIn();
                    _isAtNarrative = false;
                }
                DialogueManager.UseDialogueUI(regularSkin);
            }
        }

        // Resetting the stored favour to zero and the expression name to the bare image name makes
        // the call below treat any nonzero favour as a change and load its expression. The bar
        // stays hidden because no gradient is requested.
        _curNPCStatusValue = 0;
        npcStatusBar.gameObject.SetActive(false);
        _curExpressionImageName = imageName;
        _scrollableDialogueContent.ResetPrevDialogueText();
        
        Instance.UpdateNPCStatusForActor(actorKey); 

        // _curActorKey is only used to log a change of conversant.
        if (actorKey != _curActorKey)
        {
            Debug.Log("[GameController] Conversant actor has changed from " + _curActorKey + " to " + actorKey);
            
            _curActorKey = actorKey;
        }
    }

    // Reset Regular Dialogue text when switching response intent
    public void ResetPrevDialogueText()
    {
        _scrollableDialogueContent.ResetPrevDialogueText();
    }

    // --
    public void UpdateNPCStatusForActor( string actorKey, bool showFavourChangeGradient = false )
    {
        // Reads the Dialogue System Lua variable actorKey + "_Favour" as an int, e.g. "Bob_Favour"
        // for "Bob". Every change hides the bar; it reappears, recolored, only when
        // showFavourChangeGradient is true.
        int curNPCStatusValue = DialogueLua.GetVariable(actorKey + "_Favour").AsInt;
        if (curNPCStatusValue != _curNPCStatusValue)
        {
            _curNPCStatusValue = curNPCStatusValue;
            npcStatusBar.gameObject.SetActive(false);

            if (showFavourChangeGradient)
            {
                // Five colors: one each for 0, -1 and 1, one for anything below -1 and one for
                // anything above 1.
                Color npcStatusColor = curNPCStatusValue == 0 ? new Color(1f,226f/255,53f/255,1f) : 
                    curNPCStatusValue == -1 ? new Color(1f,167f/255,38f/255,1f) :
                    curNPCStatusValue == 1 ? new Color(174f/255,213f/255,129f/255,1f) :
                    curNPCStatusValue < -1 ? new Color(211f/255,47f/255,47f/255,1f) :
                    new Color(85f/255,139f/255,47f/255,1f);
                    
                npcStatusBar.color = npcStatusColor;

                npcStatusBar.gameObject.SetActive(true);

                Debug.Log( "[SceneControlller] Showing feedback for favor changing to: " + curNPCStatusValue + " for actor " + actorKey );
            }
        }
        
        if (_curImageName == null)
            return;

        // Check for expression changed!
        string expressionImageName = _curImageName;

        // Example: base "office" with favour -2 gives "office_negative", favour 3 gives
        // "office_positive", and favour 0 keeps "office" and hides the overlay.
        if (curNPCStatusValue != 0)  // change of expression
        {
            expressionImageName += curNPCStatusValue < 0 ? "_negative": "_positive";
        } 

        // Runs even when favour did not change, but only acts when the resolved name differs from
        // the one last shown.
        if (expressionImageName != _curExpressionImageName)
        {
            Image expressionImg = null;
            // The overlay belongs to whichever layer SetupDialogueScene made visible.
            if (_isUsingParallaxImage)
            {
                expressionImg = parallaxExpression;
            }
            else
            {
                expressionImg = backExpression;
            }

            if (curNPCStatusValue == 0)
            {                
                expressionImg.gameObject.SetActive(false);
            }
            else
            {
                // The coroutine runs on this component, so it can start before the overlay object
                // is activated.
                StartCoroutine(FadeInExpression(ExpressionFadeDuration, expressionImg));
                expressionImg.gameObject.SetActive(true);

                string expressionImgPath = GameController.Instance.CaseResourcesPath + "scenes_images/" + expressionImageName;
                Texture2D texLoadeded = Resources.Load(expressionImgPath) as Texture2D;
                if (texLoadeded != null)
                {
                    expressionImg.sprite = Sprite.Create(
                        texLoadeded,
                        new Rect(0f, 0f, texLoadeded.width, texLoadeded.height),
                        new Vector2(0, 0)
                    );
                }
                else
                {
                    expressionImg.gameObject.SetActive(false);
                    Debug.LogWarning("[SceneController] Expression image not found: " + expressionImgPath);
                }
            }

            // Stored even when the texture was missing, so the same name is not loaded again until
            // favour or image changes.
            _curExpressionImageName = expressionImageName;
        }
    }

    /// <summary>
    /// Alpha is Lerp(1,0,timer/time): 0 on the first frame, rising as timer counts down; with time
    /// 1 and timer 0.25 the alpha is 0.75. The end sets opaque white, replacing any earlier tint.
    /// </summary>
    IEnumerator FadeInExpression( float time, Image expressionImg )
    {
        float timer = time;
        while(timer > 0)
        {
            expressionImg.color = new Color(1,1,1,Mathf.Lerp(1,0,(timer/time)));
            yield return null;
            timer -= Time.deltaTime;
        }

        expressionImg.color = Color.white;
    }

    // -- 
    public void LoadAndCreateSceneImageSprites( string imageName, out Sprite imageOutput, out Sprite imageParallaxOutput, bool fullpathProvided = false )
    {
        // Both outputs start null, so a missing base texture yields two nulls after the error log.
        imageOutput = null; 
        imageParallaxOutput = null;

        // Populate the actual scene image
        string scenesImagesPath = fullpathProvided ? imageName : GameController.Instance.CaseResourcesPath + "scenes_images/" + imageName;
        // Resources.Load takes the path without extension; with fullpathProvided, imageName is
        // that path unchanged.
        Texture2D texLoadeded = Resources.Load(scenesImagesPath) as Texture2D;
        if (texLoadeded != null)
        {
            // Each sprite covers the whole texture with its pivot at the bottom-left corner.
            imageOutput = Sprite.Create(
                    texLoadeded,
                    new Rect(0f, 0f, texLoadeded.width, texLoadeded.height),
                    new Vector2(0, 0)
                );

            // Looked up only when the base exists, at the same path plus "Parallax", e.g.
            // scenes_images/officeParallax.
            Texture2D texParallaxLoaded = Resources.Load(scenesImagesPath + "Parallax") as Texture2D;
            if (texParallaxLoaded != null)
            {
                imageParallaxOutput = Sprite.Create(
                    texParallaxLoaded,
                    new Rect(0f, 0f, texParallaxLoaded.width, texParallaxLoaded.height),
                    new Vector2(0, 0)
                );
            }
        }
        else
        {
            Debug.LogError("[SceneController] Not found scene image: " + scenesImagesPath );
        }
    }

    //
    public bool IsSceneSoundPlaying
    {
        get { return _sceneSounds.isPlaying; }
    }

    /// <summary>
    /// An empty path resumes the current clip. A non-empty path differing from _currentAudio loads
    /// a new looping clip at volume zero and fades it to soundVolume in 0.5 seconds. A pending
    /// fade-out is completed first; for PauseSound's fade that also stops the clip before it plays
    /// again.
    /// </summary>
    public void StartSceneSound(string path = "")
    {
        if (fadeoutTween != null)
        {
            fadeoutTween.Kill(true);
            fadeoutTween = null;
        }

        if (_currentAudio != path && path != string.Empty)
        {
            // We have a different sound
            _currentAudio = path;
            AudioClip newSceneSound = Resources.Load(path) as AudioClip;
            _sceneSounds.clip = newSceneSound;
            _sceneSounds.loop = true;
            _sceneSounds.volume = 0;
            _sceneSounds.Play();
            _sceneSounds.DOFade(soundVolume, 0.5f);
        }
        else
        {
            if (!_sceneSounds.isPlaying)
            {
                _sceneSounds.Play();
            }

            // Fades up only when below soundVolume, so a clip already at full volume is left
            // alone.
            if ( _sceneSounds.volume < soundVolume )
            {
                _sceneSounds.DOFade(soundVolume, 0.5f);
            }
        }
    }

    public void PauseSound()
    {
       // Unlike HideAndFadeOutSound, this stops the clip once the fade ends. StartSceneSound ends
       // this fade first and plays it again; an earlier fade-out gives way to this one.
       if (fadeoutTween != null)
       {
           fadeoutTween.Kill();
       }
       fadeoutTween = _sceneSounds.DOFade(0, soundFadeDuration).OnComplete(() =>
        {
            _sceneSounds.Stop();
        });
    }
    
    public bool CheckForResponseButtonsOnRegularDialogue()
    {
        // GetComponentInChildren skips inactive objects, so this is true only while some Button
        // under the regular skin is active.
        return regularSkin.GetComponentInChildren<Button>() != null;
    }

    /// <summary>
    /// Clicks the first active response button whose formatted text equals responseText by invoking
    /// its onClick listeners, as a tap would; no match only logs an error.
    /// </summary>
    public void AutoSelectRegularDialogueResponse(string responseText)
    {
        var responseButtons = regularSkin.GetComponentsInChildren<UnityUIResponseButton>();
        foreach (var buttonGO in responseButtons)
        {
            if(buttonGO.response.formattedText.text == responseText)
            {
                buttonGO.GetComponent<Button>().onClick.Invoke();
                return;
            }
        }

        Debug.LogError("[SceneController] Invalid reponse button index to be auto selected: " + responseText );

        return;
    }
    
    void Awake()
    {
        // A second instance destroys its object and throws, so Instance keeps returning the first
        // one.
        if ( _s_instance != null && _s_instance != this )
        {
            Destroy(this.gameObject);
            throw new System.Exception("[SceneController] More than one instance being created!!");
        }
        else
        {
            _s_instance = this;
        }

        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        // Cached here and used by nearly every sound method, so those must not run before Start.
        _sceneSounds        = GetComponent<AudioSource>();

        _scrollableDialogueContent = regularSkin.GetComponent<ScrollableDialogueContent>();

        DialogueManager.UseDialogueUI(regularSkin); // default UI
    }

    void OnEnable() {
        // The bar only reappears through UpdateNPCStatusForActor with a gradient.
        npcStatusBar.gameObject.SetActive(false);
    }

    // Scene Management
    private AudioSource _sceneSounds;
    /// <summary>
    /// Resources path of the clip last loaded by StartSceneSound; null after a line without sound.
    /// </summary>
    private string _currentAudio;

    /// <summary>
    /// True while the narrative skin is in use, so the switch back to the regular skin fades the
    /// text in.
    /// </summary>
    private bool _isAtNarrative;

    private ScrollableDialogueContent _scrollableDialogueContent;

    // Scene visual management
    private bool _isUsingParallaxImage;

    private string      _curImageName;
    private string      _curExpressionImageName;
    /// <summary>
    /// Last favour seen; UpdateNPCStatusForActor refreshes the bar only when the new value differs.
    /// </summary>
    private int         _curNPCStatusValue;

    [SerializeField] 
    private string _curActorKey;

    /// <summary>
    /// Target volume of every fade-in; soundFadeDuration is the length of the fade-outs in
    /// HideAndFadeOutSound and PauseSound.
    /// </summary>
    public float soundVolume = 0.5f;
    public float soundFadeDuration = 2.0f;
}
