/*
 * Each frame, quits the application when Escape is pressed down.
 */
using UnityEngine;

public class CloseApplication : MonoBehaviour {
    KeyCode key = KeyCode.Escape;

    void Update () {
        if (Input.GetKeyDown(key)) Application.Quit();
    }
}
