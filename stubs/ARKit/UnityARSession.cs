// Stand-in for Unity's ARKit plugin (UnityEngine.XR.iOS): a device stand-in whose session tracks normally from its first frame
// and finds a horizontal plane at y = 0 under the main camera's viewport point.
using System.Collections.Generic;

namespace UnityEngine.XR.iOS
{
	public enum ARTrackingState { ARTrackingStateNotAvailable, ARTrackingStateNormal = 2 }

	public enum ARHitTestResultType : long
	{
		ARHitTestResultTypeFeaturePoint = 1,
		ARHitTestResultTypeHorizontalPlane = 2,
		ARHitTestResultTypeExistingPlaneUsingExtent = 16
	}

	public struct ARPoint { public double x; public double y; }

	public struct ARHitTestResult
	{
		public ARHitTestResultType type;
		public double distance;
		public Matrix4x4 worldTransform;
	}

	public struct ARPlaneAnchor
	{
		public string identifier;
		public Matrix4x4 transform;
	}

	public struct UnityARCamera { public ARTrackingState trackingState; }

	public class UnityARGeneratePlane : MonoBehaviour { }

	public static class UnityARMatrixOps
	{
		/// <summary>
		/// Returns the translation column unchanged, while the ARKit plugin's own GetPosition
		/// negates z to turn ARKit's right-handed coordinates into Unity's; HitTest here already
		/// builds its matrices in Unity space.
		/// </summary>
		public static Vector3 GetPosition(Matrix4x4 matrix) { return matrix.GetColumn(3); }
		public static Quaternion GetRotation(Matrix4x4 matrix) { return Quaternion.LookRotation(matrix.GetColumn(2), matrix.GetColumn(1)); }
	}

	public class UnityARSessionNativeInterface
	{
		public delegate void ARFrameUpdate(UnityARCamera camera);
		public delegate void ARAnchorAdded(ARPlaneAnchor anchorData);

		static readonly UnityARSessionNativeInterface _session = new UnityARSessionNativeInterface();
		static ARFrameUpdate _frameUpdated;
		static SessionRunner _runner;
		static UnityARSessionNativeInterface() { Host.OnReset += () => { _frameUpdated = null; ARAnchorAddedEvent = null; _runner = null; }; }

		// The session runs as soon as it is asked for or listened to.
		public static event ARFrameUpdate ARFrameUpdatedEvent { add { Run(); _frameUpdated += value; } remove { _frameUpdated -= value; } }
		public static event ARAnchorAdded ARAnchorAddedEvent;

		public static UnityARSessionNativeInterface GetARSessionNativeInterface() { Run(); return _session; }

		static void Run()
		{
			if (_runner != null)
				return;
			var go = new GameObject("[ARKitSession]") { hideFlags = HideFlags.HideAndDontSave };
			Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<SessionRunner>();
		}

		public List<ARHitTestResult> HitTest(ARPoint point, ARHitTestResultType types)
		{
			var results = new List<ARHitTestResult>();
			Camera cam = Camera.main;
			if (cam == null)
				return results;
			Ray ray = cam.ViewportPointToRay(new Vector3((float)point.x, (float)point.y, 0));
			if (ray.direction.y >= -1e-5f || ray.origin.y <= 0)
				return results;
			float distance = -ray.origin.y / ray.direction.y;
			Vector3 hit = ray.GetPoint(distance);
			// The plane lies flat; its forward axis follows the camera's heading.
			Vector3 forward = new Vector3(ray.direction.x, 0, ray.direction.z);
			Quaternion rotation = forward.sqrMagnitude > 1e-8f ? Quaternion.LookRotation(forward, Vector3.up) : Quaternion.identity;
			// Each result's type is the whole types mask that was passed in, whereas ARKit reports
			// on each result the single type that matched.
			results.Add(new ARHitTestResult { type = types, distance = distance, worldTransform = Matrix4x4.TRS(hit, rotation, Vector3.one) });
			return results;
		}

		class SessionRunner : MonoBehaviour
		{
			bool _planeFound;
			void Update()
			{
				if (!_planeFound)
				{
					_planeFound = true;
					if (ARAnchorAddedEvent != null)
						ARAnchorAddedEvent(new ARPlaneAnchor { identifier = "plane0", transform = Matrix4x4.identity });
				}
				if (_frameUpdated != null)
					_frameUpdated(new UnityARCamera { trackingState = ARTrackingState.ARTrackingStateNormal });
			}
		}
	}
}
