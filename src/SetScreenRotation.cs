/*
 * Sets the screen orientation to so when this component awakes.
 */
using UnityEngine;

public class SetScreenRotation : MonoBehaviour {
    public ScreenOrientation so = ScreenOrientation.LandscapeLeft;

	void Awake () {
        Screen.orientation = so;
	}
}
