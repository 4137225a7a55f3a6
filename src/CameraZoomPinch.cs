using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pinch zoom and drag of the map camera (orthographic). A tap on the map that misses every location
/// raises OnMapTouched. The icons keep their size on screen whatever the zoom.
/// </summary>
public class CameraZoomPinch : MonoBehaviour
{
	public delegate void MapTouchedDelegate();
	public event MapTouchedDelegate OnMapTouched;

	public Camera mapCamera;
	public Transform[] icons = new Transform[0];
	public float minOrthoSize = 30f;
	public float maxOrthoSize = 600f;
	public float maxTapMove = 20f; // pixels a touch may move and still count as a tap

	private Vector3[] _iconsBaseScale = new Vector3[0];
	private float _iconsBaseOrthoSize = -1f;
	private Vector2 _touchStartPos;
	private Vector2 _lastTouchPos;
	private bool _isDragging;
	private bool _isTouchOverUI;

	private Camera Cam
	{
		get { return mapCamera != null ? mapCamera : Camera.main; }
	}

	/// <summary>
	/// Takes the icons' current scale as their scale at the current zoom.
	/// </summary>
	public void OnIconsUpdated()
	{
		_iconsBaseScale = new Vector3[icons.Length];
		for (int i = 0; i < icons.Length; ++i)
			_iconsBaseScale[i] = icons[i] != null ? icons[i].localScale : Vector3.one;

		_iconsBaseOrthoSize = Cam.orthographicSize;
	}

	public void lookAtLocation(Vector3 position)
	{
		Vector3 camPos = Cam.transform.position;
		Cam.transform.position = new Vector3(position.x, position.y, camPos.z);
	}

	/// <summary>
	/// Centers the camera on the box and zooms so all of it is seen; upLeft holds the smaller x and y.
	/// An empty (inverted) box changes nothing.
	/// </summary>
	public void zoomAndCenter(Vector3 upLeft, Vector3 downRight)
	{
		if (upLeft.x > downRight.x || upLeft.y > downRight.y)
			return;

		lookAtLocation((upLeft + downRight) / 2f);
		float halfHeight = (downRight.y - upLeft.y) / 2f;
		float halfWidth = (downRight.x - upLeft.x) / 2f;
		SetZoom(Mathf.Max(halfHeight, halfWidth / Cam.aspect));
	}

	private void SetZoom(float orthoSize)
	{
		Cam.orthographicSize = Mathf.Clamp(orthoSize, minOrthoSize, maxOrthoSize);

		if (_iconsBaseOrthoSize <= 0)
			return;

		float factor = Cam.orthographicSize / _iconsBaseOrthoSize;
		for (int i = 0; i < icons.Length && i < _iconsBaseScale.Length; ++i)
		{
			if (icons[i] != null)
				icons[i].localScale = _iconsBaseScale[i] * factor;
		}
	}

	private bool IsOnAnyLocation(Vector2 screenPos)
	{
		Vector3 worldPos = Cam.ScreenToWorldPoint(screenPos);
		foreach (Transform icon in icons)
		{
			Collider2D col = icon != null ? icon.GetComponent<Collider2D>() : null;
			if (col != null && col.enabled && col.OverlapPoint(worldPos))
				return true;
		}
		return false;
	}

	void Update()
	{
		if (Input.touchCount >= 2)
		{
			// Pinch: the camera size changes by the ratio of the fingers' distances.
			Touch t0 = Input.GetTouch(0);
			Touch t1 = Input.GetTouch(1);
			float prevDist = ((t0.position - t0.deltaPosition) - (t1.position - t1.deltaPosition)).magnitude;
			float curDist = (t0.position - t1.position).magnitude;
			if (prevDist > 0 && curDist > 0)
				SetZoom(Cam.orthographicSize * prevDist / curDist);

			_isDragging = true; // a pinch never ends as a tap
			return;
		}

		if (Input.touchCount != 1)
			return;

		Touch touch = Input.GetTouch(0);
		switch (touch.phase)
		{
			case TouchPhase.Began:
				_touchStartPos = _lastTouchPos = touch.position;
				_isDragging = false;
				_isTouchOverUI = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.fingerId);
				break;

			case TouchPhase.Moved:
				if (_isTouchOverUI)
					break;

				if ((touch.position - _touchStartPos).magnitude > maxTapMove)
					_isDragging = true;

				if (_isDragging)
				{
					// The map follows the finger: screen pixels to world units at the current zoom.
					float worldPerPixel = 2f * Cam.orthographicSize / Screen.height;
					Vector2 delta = (touch.position - _lastTouchPos) * worldPerPixel;
					Cam.transform.position -= new Vector3(delta.x, delta.y, 0);
				}
				_lastTouchPos = touch.position;
				break;

			case TouchPhase.Ended:
				if (!_isDragging && !_isTouchOverUI && !IsOnAnyLocation(touch.position) && OnMapTouched != null)
					OnMapTouched();
				break;
		}
	}
}
