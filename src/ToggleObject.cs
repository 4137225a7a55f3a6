/*
 * Flips target's active state on each Toggle call, starting from its state at Awake.
 */
using UnityEngine;

public class ToggleObject : MonoBehaviour
{
    public GameObject target;
    private bool state;
    void Awake()
    {
        state = target.activeSelf;
    }

    public void Toggle()
    {
        state = !state;
        target.SetActive(state);
    }
}
