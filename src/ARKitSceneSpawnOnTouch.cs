using System.Collections;
using UnityEngine;
using UnityEngine.XR.iOS;

public class ARKitSceneSpawnOnTouch : MonoBehaviour
{
        public GameObject scene;
        public GameObject transparentScene;
        public UnityARGeneratePlane planesGenerator;
        public ARKitSpawnCube hitControl;
        public GameObject UIExplanation1;
        public GameObject UIExplanation2;
        public GameObject ArKitControls;
        public float ScanWaitMinTime = 5f;
        bool anchorAdded = false;
        bool trackingStateGood = false;
        bool surfaceDetected = false;

        void Awake()
        {
                // The scene rides on the hit-test cursor until placement copies the preview's
                // pose.
                scene.transform.SetParent(hitControl.transform);
                scene.transform.localPosition = Vector3.zero;

                hitControl.OnSpawned = OnSpawned;
                hitControl.onSpawnedAllowed = OnSpawnedAllowed;

                // Wait for camera tracking and a bit after to allow surfaces to be located
                StartCoroutine(WaitForSurfaceDetection());
        }

        /// <summary>
        /// Waits for camera tracking state to be normal to register when AR camera is first able to find surfaces.
        ///
        /// This will then wait an additional seconds to allow surface finding algorithms more time to find surfaces
        /// before revealing content.
        /// </summary>
        IEnumerator WaitForSurfaceDetection()
        {
                // Wait for first frame to record camera state
                yield return null;

                float time = 0;

                UnityARSessionNativeInterface.ARFrameUpdatedEvent +=
                        ARFrameUpdate;

                // Wait until AR tracking is good, then for ScanWaitMinTime more.
                while (time < ScanWaitMinTime || !trackingStateGood)
                {
                        if (trackingStateGood)
                                time += Time.deltaTime;
                        yield return null;
                }

                // Unsubscribed before continuing so frame updates stop writing trackingStateGood.
                UnityARSessionNativeInterface.ARFrameUpdatedEvent -=
                        ARFrameUpdate;

                OnSurfaceDetected();
        }

        void OnDestroy()
        {
                // A scan still waiting when the scene goes must not leave its handler on the static event.
                UnityARSessionNativeInterface.ARFrameUpdatedEvent -= ARFrameUpdate;
        }

        void ARFrameUpdate(UnityARCamera camera)
        {
                trackingStateGood = camera.trackingState == ARTrackingState.ARTrackingStateNormal;
        }

        void AddAnchor(ARPlaneAnchor arPlaneAnchor)
        {
                anchorAdded = true;
                UnityARSessionNativeInterface.ARAnchorAddedEvent -= AddAnchor;
        }

        void OnSpawned()
        {
                // Takes the preview's pose before the preview is destroyed.
                scene.transform.position = transparentScene.transform.position;
                scene.transform.rotation = transparentScene.transform.rotation;

                scene.SetActive(true);
                UIExplanation1.SetActive(false);
                UIExplanation2.SetActive(false);
                ArKitControls.SetActive(true);
                // The preview is destroyed here, so OnSurfaceDetected's null check keeps a late
                // call from reaching it.
                Destroy(transparentScene);
        }

        void OnSpawnedAllowed()
        {
                // Placing is allowed once the surface-detection wait has shown the preview.
                hitControl.canSpawn = surfaceDetected;
        }

        void OnSurfaceDetected()
        {
                surfaceDetected = true;
                if (transparentScene != null && hitControl != null)
                {
                        transparentScene.transform.SetParent(hitControl.transform);
                        transparentScene.transform.localPosition = Vector3.zero;
                        transparentScene.SetActive(true);
                }

                if (UIExplanation1 != null)
                {
                        UIExplanation1.SetActive(false);
                }

                if (UIExplanation2 != null)
                {
                        UIExplanation2.SetActive(true);
                }
        }
}
