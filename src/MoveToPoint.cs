/*
 * Pans this object with a one-finger drag so the collider point under the finger follows it, using
 * main-camera raycasts.
 */
using UnityEngine;

public class MoveToPoint : MonoBehaviour {
    Vector3 lastPoint;
    RaycastHit hit;
    Touch t;
    Touch lastTouch;
    bool haveLastTouch = false;

    void Update () {
        // Re-casts the previous touch with the current view, so the delta covers only this frame's
        // motion.
        if (haveLastTouch && Physics.Raycast(Camera.main.ScreenPointToRay(lastTouch.position), out hit, Mathf.Infinity)) lastPoint = hit.point;
        // haveLastTouch becomes true only while exactly one touch exists.
        if (haveLastTouch = Input.touchCount == 1)
        {
            t = Input.GetTouch(0);
            if (Physics.Raycast(Camera.main.ScreenPointToRay(t.position), out hit, Mathf.Infinity))
            {
                // No move on Began, whose lastPoint may be stale; e.g. lastPoint (2,0,5) and hit
                // (3,0,5) move it by (-1,0,0).
                if (t.phase != TouchPhase.Began && t.phase != TouchPhase.Ended)
                {
                    transform.position += lastPoint - hit.point;
                }
                lastPoint = hit.point;
            }
            lastTouch = t;
        }
    }
}
