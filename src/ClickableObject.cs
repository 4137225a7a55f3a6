/*
 * Turns pointer clicks into a toggle: each click while active fires OnClick, then the positive or
 * negative event based on the stored state, then flips that state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ClickableObject : MonoBehaviour, IPointerClickHandler {
    public UnityEvent OnClick;
    [Tooltip("Called when object is switched from \"off\" to \"on\" state")]
    public UnityEvent OnPositiveClick;
    [Tooltip("Called when object is switched from \"on\" to \"off\" state")]
    public UnityEvent OnNegativeClick;

    public bool InitialState;
    public bool IsFakeClue;
    private bool _state;

    public bool active = true;

    private void OnEnable() {
        // Each re-enable resets the toggle to InitialState, dropping earlier clicks.
        _state = InitialState;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (active) {
            OnClick.Invoke();

            if (IsFakeClue) { TutorialController.Instance.TriggerTutorial("FakeClueTapped"); }

            // A true state counts as on, so this click turns it off.
            if (_state) {
                OnNegativeClick.Invoke();
            } else { OnPositiveClick.Invoke(); }
            _state = !_state;
        }
    }
}
