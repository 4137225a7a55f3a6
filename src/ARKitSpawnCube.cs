/*
 * Tracks where a screen point hits detected AR surfaces each frame, moves m_HitTransform onto that
 * hit, and turns a first touch into a one-time placement. Update hit-tests the viewport point
 * against several result types in order of preference and stops at the first type that returns any
 * hit. Until canSpawn is true, each hit calls onSpawnedAllowed so the owner can grant placement.
 * Once placement is granted, a touch that begins hides the plane generator, stops further tracking
 * and fires OnSpawned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.XR.iOS;

/// <summary>
/// Makes objects follow the detected surfaces and handles the spawning.
/// </summary>
public class ARKitSpawnCube : MonoBehaviour
{
        public Transform m_HitTransform;
        public GameObject ARKitplaneGenerator;
        public bool canSpawn { get; set; }
        bool positionIsSelected = false;
        public float yDownOffset = 0.31f; // set to make the cube fall on the surface
        public Vector2 hitTestViewportPosition = new Vector2(0.5f, 0.5f); // defaults to center

        void Start()
        {
                // Lowers this object below its parent by yDownOffset, which is 0.31 units with the
                // default.
                transform.localPosition = new Vector3(0, -yDownOffset, 0);
        }

        public Action OnSpawned { get; internal set; }
        public Action onSpawnedAllowed { get; internal set; }

        /// <summary>
        /// Only the first result is used, because the loop returns on its first pass; later results
        /// of the same type are ignored.
        /// </summary>
        bool HitTestWithResultType(ARPoint point, ARHitTestResultType resultTypes)
        {
                List<ARHitTestResult> hitResults = UnityARSessionNativeInterface.GetARSessionNativeInterface().HitTest(point, resultTypes);
                if (hitResults.Count > 0)
                {
                        foreach (var hitResult in hitResults)
                        {
                                m_HitTransform.position = UnityARMatrixOps.GetPosition(hitResult.worldTransform);
                                m_HitTransform.rotation = UnityARMatrixOps.GetRotation(hitResult.worldTransform);

                                // onSpawnedAllowed is invoked with no null check, so it must be
                                // assigned before any hit can occur.
                                if (!canSpawn)
                                {
                                        // Before spawning is enabled, any hit asks the callback,
                                        // which enables it once the surface-detection wait is over.
                                        onSpawnedAllowed.Invoke();
                                }

                                // canSpawn is read again after the callback, so the frame that
                                // grants spawning can also place if a touch began in that same
                                // frame.
                                if (canSpawn)
                                {
                                        if (Input.touchCount > 0)
                                        {
                                                if (Input.GetTouch(0).phase == TouchPhase.Began)
                                                {
                                                        ARKitplaneGenerator.SetActive(false);
                                                        // This ends the hit tests in Update, so
                                                        // m_HitTransform stays at the chosen spot.
                                                        positionIsSelected = true;
                                                        if (OnSpawned != null)
                                                        {
                                                                OnSpawned.Invoke();
                                                        }
                                                }
                                        }
                                }
                                return true;
                        }
                }
                return false;
        }

        void Update()
        {
                if (!positionIsSelected)
                {
                        // The values are viewport units, so (0.5, 0.5) is the centre of the
                        // screen.
                        var screenPosition = new ARPoint
                        {
                                x = hitTestViewportPosition.x,
                                y = hitTestViewportPosition.y
                        };

                        // The order sets the preference: a hit inside a known plane's extent wins
                        // over an inferred horizontal plane, which wins over a raw feature point.
                        ARHitTestResultType[] resultTypes = {
                                ARHitTestResultType.ARHitTestResultTypeExistingPlaneUsingExtent,
                                ARHitTestResultType.ARHitTestResultTypeHorizontalPlane,
                                ARHitTestResultType.ARHitTestResultTypeFeaturePoint
                        };
                        foreach (ARHitTestResultType resultType in resultTypes)
                        {
                                if (HitTestWithResultType(screenPosition, resultType))
                                {
                                        return;
                                }
                        }
                }
        }
}
