/*
 * Forwards a named trigger string to the assigned Animator.
 */
using UnityEngine;

public class AnimatorMediator : MonoBehaviour {

    public Animator animator;

    public void SetTrigger(string trigger) {
        animator.SetTrigger(trigger);
    }
}
