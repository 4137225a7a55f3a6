/*
 * Clicks set the "Open" trigger only while the linked counter reports started, and the start sound
 * plays at most once per component lifetime. A separate public call plays the end animation and
 * its sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AnimationTriggerOnClick : MonoBehaviour, IPointerClickHandler
{
        public Animator animator;
        public Animator onEndAnimation;
        public TimerAndClickCounter timerAndClickCounter;
        public AudioSource soundOnStart;
        public AudioSource soundOnEnd;
        private bool playedOnce;

        public void OnPointerClick(PointerEventData eventData)
        {
                if (timerAndClickCounter != null && timerAndClickCounter.started)
                {
                        // The trigger is set on every accepted click, not just the first.
                        animator.SetTrigger("Open");
                        if ((soundOnStart != null) && (!playedOnce))
                        {
                                playedOnce = true;
                                soundOnStart.Play();
                        }
                }
        }

        public void NextAnimtionTrigger()
        {
                // Plays the end animator's "Take 001" state.
                onEndAnimation.Play("Take 001");
                if(soundOnEnd != null){
                         soundOnEnd.Play();
                }
        }
}
