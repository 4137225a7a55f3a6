/*
 * On a press, swaps from the off image to the on image and fires OnClick 0.3 seconds later;
 * enabling the object resets it to off.
 */
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSpriteToggle : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent OnClick;
    public GameObject OnStateImg;
    public GameObject OffStateImg;

    /// <summary>
    /// Drops repeat presses until OnEnable runs again; it is not cleared after the click fires.
    /// </summary>
    bool pressed = false;

    private void OnEnable()
    {
        pressed = false;
        OffStateImg.SetActive(true);
        OnStateImg.SetActive(false);
    }

    public void OnButtonPress()
    {
        if (pressed)
            return;

        pressed = true;
        OffStateImg.SetActive(false);
        OnStateImg.SetActive(true);

        Invoke("call", 0.3f);
    }

    void call()
    {
        OnClick.Invoke();
    }
}
