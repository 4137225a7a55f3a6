/*
 * Rotates the object by one-finger touch drags. Each frame, a moved touch's delta is divided by
 * mult, scaled by the sensitivity and added to running rotation totals. The rotation applied is
 * the average of those totals over recent frames, which smooths the motion. The averaged angles
 * are clamped and applied on top of the rotation the object had in Start: X turns about the up
 * axis and Y about the left axis, depending on axes.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Camera-Control/Smooth Mouse Look")]
public class SmoothMouseLook : MonoBehaviour
{

    public enum RotationAxes { MouseXAndY = 0, MouseX = 1, MouseY = 2 }
    public RotationAxes axes = RotationAxes.MouseXAndY;
    public float sensitivityX = 15F;
    public float sensitivityY = 15F;

    public float minimumX = -360F;
    public float maximumX = 360F;

    public float minimumY = -60F;
    public float maximumY = 60F;

    /// <summary>
    /// Running totals in degrees; only their averages are clamped, never the totals themselves.
    /// </summary>
    float rotationX = 0F;
    float rotationY = 0F;

    /// <summary>
    /// Recent totals per axis. The list is trimmed once it reaches frameCounter, so after each
    /// frame it holds at most frameCounter - 1 values, which is 19 for the default of 20.
    /// </summary>
    List<float> rotArrayX = new List<float>();
    float rotAverageX = 0F;

    List<float> rotArrayY = new List<float>();
    float rotAverageY = 0F;

    public float frameCounter = 20;

    /// <summary>
    /// Rotation read in Start; every frame's rotation is built on top of it.
    /// </summary>
    Quaternion originalRotation;
    public int mult = 7;

    void Start()
    {
        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
        originalRotation = transform.localRotation;
    }

    void Update()
    {
        // These stay zero when no touch moved. The totals then stop changing, but the average
        // keeps easing toward the last total over the next frames.
        float mouseX = 0;
        float mouseY = 0;

        // touch
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
                // Deltas are negated, so rotation runs opposite to the drag. For example, a
                // 14-pixel drag with mult 7 and sensitivity 15 adds -30 degrees.
                mouseX = -touchDeltaPosition.x / mult;
                mouseY = -touchDeltaPosition.y / mult;
            }
        }

        if (axes == RotationAxes.MouseXAndY)
        {
            // Reset each frame because they are rebuilt as sums below.
            rotAverageY = 0f;
            rotAverageX = 0f;

            rotationY += mouseY * sensitivityY;
            rotationX += mouseX * sensitivityX;

            rotArrayY.Add(rotationY);
            rotArrayX.Add(rotationX);

            if (rotArrayY.Count >= frameCounter)
            {
                rotArrayY.RemoveAt(0);
            }
            if (rotArrayX.Count >= frameCounter)
            {
                rotArrayX.RemoveAt(0);
            }

            for (int j = 0; j < rotArrayY.Count; j++)
            {
                rotAverageY += rotArrayY[j];
            }
            for (int i = 0; i < rotArrayX.Count; i++)
            {
                rotAverageX += rotArrayX[i];
            }

            rotAverageY /= rotArrayY.Count;
            rotAverageX /= rotArrayX.Count;

            rotAverageY = ClampAngle(rotAverageY, minimumY, maximumY);
            rotAverageX = ClampAngle(rotAverageX, minimumX, maximumX);

            Quaternion yQuaternion = Quaternion.AngleAxis(rotAverageY, Vector3.left);
            Quaternion xQuaternion = Quaternion.AngleAxis(rotAverageX, Vector3.up);

            // Yaw is applied before pitch, so the tilt is about the already-turned sideways axis
            // and the view does not roll.
            transform.localRotation = originalRotation * xQuaternion * yQuaternion;
        }
        else if (axes == RotationAxes.MouseX)
        {
            rotAverageX = 0f;
            rotationX += mouseX * sensitivityX;
            rotArrayX.Add(rotationX);
            if (rotArrayX.Count >= frameCounter)
            {
                rotArrayX.RemoveAt(0);
            }
            for (int i = 0; i < rotArrayX.Count; i++)
            {
                rotAverageX += rotArrayX[i];
            }
            rotAverageX /= rotArrayX.Count;

            rotAverageX = ClampAngle(rotAverageX, minimumX, maximumX);

            Quaternion xQuaternion = Quaternion.AngleAxis(rotAverageX, Vector3.up);
            transform.localRotation = originalRotation * xQuaternion;
        }
        else
        {
            rotAverageY = 0f;
            rotationY += mouseY * sensitivityY;
            rotArrayY.Add(rotationY);
            if (rotArrayY.Count >= frameCounter)
            {
                rotArrayY.RemoveAt(0);
            }
            for (int j = 0; j < rotArrayY.Count; j++)
            {
                rotAverageY += rotArrayY[j];
            }
            rotAverageY /= rotArrayY.Count;

            rotAverageY = ClampAngle(rotAverageY, minimumY, maximumY);

            Quaternion yQuaternion = Quaternion.AngleAxis(rotAverageY, Vector3.left);
            transform.localRotation = originalRotation * yQuaternion;
        }
    }

    /// <summary>
    /// The % operator keeps the sign, so 400 becomes 40 and -400 becomes -40, and the result is
    /// then clamped to [min, max]. For example, 400 with the default X range gives 40.
    /// </summary>
    public static float ClampAngle(float angle, float min, float max)
    {
        angle = angle % 360;
        if ((angle >= -360F) && (angle <= 360F))
        {
            if (angle < -360F)
            {
                angle += 360F;
            }
            if (angle > 360F)
            {
                angle -= 360F;
            }
        }
        return Mathf.Clamp(angle, min, max);
    }
}
