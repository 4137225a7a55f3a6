/*
 * Lets the Escape key, which is Android's back button, click one UI Button picked from all active
 * instances. On a press frame each instance's Update competes for a shared static slot, keeping
 * the button that sits in front in the hierarchy, and schedules the click 0.2 seconds later. When
 * the delay ends, only the instance still holding the slot submits its button, then clears the
 * slot and records the press time.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonSupport : MonoBehaviour
{
    private const int MIN_MS_INTERVAL = 1000;
    /// <summary>
    /// Shared by all instances; null between presses and reset by ProcessBackPressed after each
    /// handled press.
    /// </summary>
    private static BackButtonSupport _s_frontMostBackButton = null;

    private Button _button;
    private bool _isPressed = false;
    /// <summary>
    /// Count of transforms from this one up to the root inclusive, so a root object gets 1.
    /// </summary>
    private int _guiChildLevel = 0;
    private static System.DateTime _s_lastPressTime;

    private void Awake()
    {
        _button = GetComponent<Button>();
        if (_button == null)
        {
            Debug.LogError("[BackButtonSupport] Not supported game object.");
            enabled = false;
        }

        _guiChildLevel = FindGUIChildLevel(transform);
    }

    private void Update()
    {
        bool isKeyDown = Input.GetKeyDown(KeyCode.Escape);
        if (isKeyDown && !_isPressed)
        {
            System.TimeSpan timeDifference = System.DateTime.Now - _s_lastPressTime;
            if (timeDifference.TotalMilliseconds >= 0.5)
            {
                if (_s_frontMostBackButton == null)
                {
                    _s_frontMostBackButton = this;
                }
                else
                {
                    if (_guiChildLevel >= 0)
                    {
                        // The holder is replaced only when this button is strictly in front; on a
                        // tie the current holder is kept.
                        _s_frontMostBackButton = CheckAIsInFront(transform, _guiChildLevel, _s_frontMostBackButton.transform, _s_frontMostBackButton._guiChildLevel) ? this : _s_frontMostBackButton;
                    }
                }

                if (_s_frontMostBackButton == this)
                {
                    // Earlier winners in the same frame also schedule a call, but their
                    // ProcessBackPressed returns early once a later instance has taken the slot.
                    Invoke("ProcessBackPressed", 0.2f);
                }
            }
        }

        _isPressed = isKeyDown;
    }

    private void ProcessBackPressed()
    {
        if (_s_frontMostBackButton != this)
        {
            return;
        }

        Debug.Log("[BackButtonSupport] Escape (back) button pressed");
        UnityEngine.EventSystems.PointerEventData ed = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        // Sends a submit event, which a Button handles like a click on its onClick.
        UnityEngine.EventSystems.ExecuteEvents.Execute(_button.gameObject, ed, UnityEngine.EventSystems.ExecuteEvents.submitHandler);

        _s_lastPressTime = System.DateTime.Now;
        _s_frontMostBackButton = null;
    }

    public static int FindGUIChildLevel(Transform transf)
    {
        int guiChildLevel = 0;
        while (transf != null)
        {
            guiChildLevel++;
            transf = transf.parent;
        }

        return guiChildLevel;
    }

    private static bool CheckAIsInFront(Transform backButtonA, int levelOfA, Transform backButtonB, int levelOfB)
    {
        // Lifts the deeper transform one level at a time until both are equally deep, then
        // compares sibling order under a shared parent, since later siblings draw on top in Unity
        // UI. Example: A at Root/Panel/Back (level 3) and B at Root/Close (level 2) compare the
        // sibling indices of Panel and Close. If one is an ancestor of the other, the lift reaches
        // the same transform, the indices are equal and the result is false.
        if (levelOfA == levelOfB)
        {
            if (backButtonA.parent == backButtonB.parent ||
                backButtonA.parent == null ||
                backButtonB.parent == null)
            {
                return backButtonA.GetSiblingIndex() > backButtonB.GetSiblingIndex();
            }
            else
            {
                return CheckAIsInFront(backButtonA.parent, levelOfA - 1, backButtonB.parent, levelOfB - 1);
            }
        }
        else
        {
            return levelOfA > levelOfB ? CheckAIsInFront(backButtonA.parent, levelOfA - 1, backButtonB, levelOfB)
                                       : CheckAIsInFront(backButtonA, levelOfA, backButtonB.parent, levelOfB - 1);
        }
    }
}
