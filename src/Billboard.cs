/*
 * Each frame, turns this object so its forward axis points directly away from a target, which is
 * the main camera by default. It can be limited to turning about the vertical axis only.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
        [Tooltip("Specifies the axis about which the object will rotate.")]
        public PivotAxis PivotAxis;

        [Tooltip("Specifies the target we will orient to. If no Target is specified the main camera will be used.")]
        public Transform TargetTransform;

        void OnEnable()
        {
                // Update is called here so the object already faces the target on its first frame.
                if (TargetTransform == null)
                        TargetTransform = Camera.main.transform;

                Update();
        }

        void Update()
        {
                if (TargetTransform == null)
                        return;

                var forwardVector = (TargetTransform.position - transform.position);

                switch (PivotAxis)
                {
                case PivotAxis.Y:
                        // Dropping the height keeps the rotation about Y alone, so the object
                        // stays upright.
                        forwardVector.y = 0;
                        break;
                }

                // Below 0.001 squared, about 0.03 units, the direction is too short for
                // LookRotation, so the last rotation is kept.
                if (forwardVector.sqrMagnitude < 0.001f)
                        return;

                transform.rotation = Quaternion.LookRotation(-forwardVector);
        }
}
