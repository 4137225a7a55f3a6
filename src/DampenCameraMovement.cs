/*
 * Each frame, moves a deltaTime-scaled fraction of the remaining gap toward target, then faces
 * lookAt using target's up.
 */
using UnityEngine;

public class DampenCameraMovement : MonoBehaviour {
    public Transform target;
    public Transform lookAt;
    public float movementSpeed = 3;
    public float rotationSpeed = 3;

    void Update () {
        transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * movementSpeed);
        transform.LookAt(lookAt.position, target.up);
    }
}
