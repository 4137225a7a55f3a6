/*
 * Spins the object by v degrees per second, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Rotate : MonoBehaviour {
    public Vector3 v;

    void Update () {
        transform.Rotate(v * Time.deltaTime);
    }
}
