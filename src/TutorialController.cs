/*
 * Keeps one scene-persistent controller that turns named trigger events into tutorial prefabs for
 * case 1 or case 2. Each tutorial is shown at most once, because its index is recorded in a
 * space-separated string stored through EpicPrefs. Showing a new tutorial destroys the ones
 * already on screen, and prefabs load from Resources under Tutorials/. Start registers two methods
 * with Lua, so dialogue scripts can show a tutorial directly or trigger one through the same
 * once-only check.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using System.Collections;
using System;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour
{
	private static TutorialController _s_instance = null;

	/// <summary>
	/// Parallel arrays: trigger[i] selects tutorial[i], so tutorial needs at least trigger.Length
	/// entries; tutorial2 and trigger2 pair the same way for case 2.
	/// </summary>
	public string[]	tutorial; 
	public Events[] trigger;

	public string[] tutorial2; 
	public Events[] trigger2;

	public bool instantiation;

    /// <summary>
    /// Key under which shown indexes persist as one space-separated string, e.g. "3 28 ".
    /// </summary>
    public const string TUTORIAL_SAVE_DATA_NAME = "TutorialSave1";

    public static TutorialController Instance { get { return _s_instance; } }

    /// <summary>
    /// Null until the first TriggerAndSave loads it; _savedIndexesCache holds its split tokens.
    /// </summary>
    private string _savedIndexesStringCache;
    private string[] _savedIndexesCache = new string[]{};
    private List<GameObject> _activeTutorials = new List<GameObject>();

    private bool walking;
    private bool walkingBooster;

    string caseNumber;

    /// <summary>
    /// Case-2 index i is saved as i + 25, so it does not collide with case-1 indexes in the shared
    /// list.
    /// </summary>
    private int case2IndexOffset = 25;

    public void TriggerTutorial( string tggr )
	{
		Debug.Log(string.Format("[TutorialController] Case: {0}   Trigger: {1}", GameController.Instance.CaseId, tggr ));

		if(GameController.Instance.CaseId == 1)
		{
			// Every matching entry fires, not only the first; CaseId values other than 1 or 2 do
			// nothing.
			for (int i = 0; i < trigger.Length; ++i)
			{
				if(trigger[i].ToString() == tggr)
				{
					TriggerAndSave(i.ToString(), tutorial[i]);
				}
			}

			Debug.Log("[TutorialController] " + (_savedIndexesStringCache != null ? _savedIndexesStringCache : "Null"));
		}
		else if (GameController.Instance.CaseId == 2)
		{
			for (int i = 0; i < trigger2.Length; ++i)
			{
				if (trigger2[i].ToString() == tggr)
				{
					TriggerAndSave((i + case2IndexOffset).ToString(), tutorial2[i]);
				}
			}

			Debug.Log("[TutorialController] " + (_savedIndexesStringCache != null ? _savedIndexesStringCache : "Null"));
		}

	}

	public void TriggerAndSave( string indexAsStr, string tutorialString )
    {

        if ( _savedIndexesStringCache == null )
        {
            // If storage returns null, the empty array is kept and the load is retried on the next
            // call.
            _savedIndexesStringCache = EpicPrefs.GetString( TUTORIAL_SAVE_DATA_NAME, true );
            _savedIndexesCache = _savedIndexesStringCache != null ? _savedIndexesStringCache.Split(new char[]{ ' ' }) : _savedIndexesCache;
        }
        
		bool foundMatch = false;

		// Whole-token comparison, so "1" does not match "12"; the trailing space yields an empty
		// last token.
		foreach (var e in _savedIndexesCache)
        {
            if (e == indexAsStr)
            {
                foundMatch = true;
            }
        }

		if (foundMatch == false) 
		{
			// A new tutorial replaces those on screen, and its index is appended before display
			// and then persisted, so it is not shown again.
			ClearActiveTutorials();
            _savedIndexesStringCache 	= _savedIndexesStringCache + indexAsStr + " ";
            _savedIndexesCache 			= _savedIndexesStringCache.Split( new char[] {' '} );
			OnShowTutorial( tutorialString );
			EpicPrefs.SetString( TUTORIAL_SAVE_DATA_NAME, _savedIndexesStringCache, true );
        }

	}

	public void ClearActiveTutorials()
	{
		for( int i = 0; i < _activeTutorials.Count; ++i )
        {
			// Destroyed objects compare equal to null in Unity and are skipped; SetActive hides
			// each one at once, since Destroy completes at frame end.
			if ( _activeTutorials[i] != null )
			{
				_activeTutorials[i].SetActive(false);
				Destroy( _activeTutorials[i] );
			}
        }

        _activeTutorials.Clear();
	}

	public void OnShowTutorial( string prefab )
	{
        // The four walking names are special: Walking and WalkingBooster show their prefab after
        // 0.1 s through a coroutine, while WalkNow and WalkBoosterNow load it immediately.
        if (prefab != "Walking" && prefab != "WalkNow" && prefab != "WalkingBooster" && prefab != "WalkBoosterNow")
        {
            string path = "Tutorials/";
            string mypath = path + prefab;
            Debug.Log("[TutorialController] Loading tutorial prefab: " + mypath);
            GameObject myobj = Instantiate(Resources.Load(mypath), transform.position, transform.rotation) as GameObject;
            // Parented without keeping its world pose, then moved onto this controller's position.
            myobj.transform.SetParent(this.transform, false);
            myobj.transform.position = this.transform.position;
            _activeTutorials.Add(myobj);
            instantiation = true;
        }
        else
        {
            if (prefab == "Walking")
            {
                walking = true;
                StartCoroutine(Walking());
            }

            if (prefab == "WalkingBooster")
            {
                walkingBooster = true;
                StartCoroutine(WalkingBooster());
            }


            if (prefab == "WalkNow" || prefab == "WalkBoosterNow")
            {
                string path = "Tutorials/";
                string mypath = "";

                if (prefab == "WalkNow")
                {
                    mypath = path + "Walking";
                }
                else if (prefab == "WalkBoosterNow")
                {
                    mypath = path + "WalkingBooster";
                }

                GameObject myobj = Instantiate(Resources.Load(mypath), transform.position, transform.rotation) as GameObject;
                myobj.transform.SetParent(this.transform, false);
                myobj.transform.position = this.transform.position;
                _activeTutorials.Add(myobj);
                instantiation = true;
            }
        }
	}

	/// <summary>
	/// Lua entry point with a caller-chosen index that shares the saved list with TriggerTutorial.
	/// </summary>
	public void OnTriggerTutorial( string index, string prefab )
    {
		TriggerAndSave(index, prefab);
    }

	void Start()
	{
		// The methods are looked up by name through reflection, so renaming them breaks these Lua
		// bindings.
		Lua.RegisterFunction("ShowTutorial", this, typeof(TutorialController).GetMethod("OnShowTutorial"));
		Lua.RegisterFunction("TriggerTheTutorial", this, typeof(TutorialController).GetMethod("OnTriggerTutorial"));
	}

    private IEnumerator Walking()
    {
        yield return new WaitForSeconds(0.1f);

        // The body runs once, because the flag is cleared inside it.
        while (walking == true)
        {
            OnShowTutorial("WalkNow");
            walking = false;

            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator WalkingBooster()
    {
        yield return new WaitForSeconds(0.1f);

        while (walkingBooster == true)
        {
            OnShowTutorial("WalkBoosterNow");
            walkingBooster = false;

            yield return new WaitForSeconds(0.1f);
        }
    }

    void Awake()
    {
        // A second instance destroys its own object and throws, so the first stays as Instance and
        // survives scene loads.
        if ( TutorialController._s_instance != null && TutorialController._s_instance != this )
        {
		    Destroy( gameObject );	
		    throw new System.Exception ("[MapController] More than one instance being created!!");
        }

        TutorialController._s_instance = this;

        DontDestroyOnLoad(gameObject);
    }
}
