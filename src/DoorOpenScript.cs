/*
 * Swings target about its local Y axis between a closed angle and an open angle when clicked, but
 * only while the linked counter reports started. A click stops any swing in progress and starts
 * one toward the other state, with its sound, so the door can be reversed mid-swing.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class DoorOpenScript : MonoBehaviour, IPointerClickHandler
{
        public float doorOpenAngle = 90.0f;
        public float doorOpenDuration = 2.0f;
        public float doorCloseAngle;
        public Transform target;
        public AudioSource doorOpenSound;
        public AudioSource doorCloseSound;
        private Quaternion doorOpenQ;
        private Quaternion doorClosedQ;
        public TimerAndClickCounter timerAndClickCounter;
        bool isDoorOpen;

        void Start()
        {
                // Both rotations are built once in Start, so later changes to the angle fields do
                // not move these targets.
                doorClosedQ = Quaternion.Euler(0, doorCloseAngle, 0);
                doorOpenQ = Quaternion.Euler(0, doorOpenAngle, 0);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
                if (timerAndClickCounter != null && timerAndClickCounter.started)
                {
                        StopAllCoroutines();
                        if (!isDoorOpen)
                        {
                                StartCoroutine(animateDoor(doorOpenQ));
                                if (doorOpenSound != null)
                                {
                                        doorOpenSound.Play();
                                }
                        }
                        else
                        {
                                StartCoroutine(animateDoor(doorClosedQ));
                                if (doorCloseSound != null)
                                {
                                        doorCloseSound.Play();
                                }
                        }
                }
        }

        IEnumerator animateDoor(Quaternion dest)
        {
                // The flag flips when a swing starts, not when it ends, so the next click always
                // heads the opposite way, even mid-swing.
                isDoorOpen = !isDoorOpen;
                float time = 0;
                Quaternion fromRotation = target.localRotation;
                // The duration scales with the angle still to cover. With angles of 90 and 0 and
                // the door at 45 degrees, 45/90 of 2 s gives 1 s.
                float duration = Mathf.Lerp(0, doorOpenDuration,
                                            Mathf.Abs(Quaternion.Angle(fromRotation, dest)) / Math.Abs(Quaternion.Angle(doorOpenQ, doorClosedQ)));
                // Slerp clamps its factor at 1, so once time passes duration the door holds at
                // dest until the loop reaches the full doorOpenDuration.
                while (time <= doorOpenDuration)
                {
                        target.localRotation = Quaternion.Slerp(fromRotation, dest, time / duration);
                        time += Time.deltaTime;
                        yield return null;
                }

                // Snaps exactly to dest, so no error from the last frame's step remains.
                target.localRotation = dest;
        }
}
