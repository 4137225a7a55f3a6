/*
 * Lets the user pan a UI image with one finger and zoom it with a two-finger pinch. Update applies
 * the pinch by scaling the transform and moving the anchored position in proportion. The drag
 * callbacks move the image by the pointer's screen movement. After every change, ApplyLimits
 * pushes the image back so its edges stay within bounds set by minLimit and maxLimit. OnInputEnd
 * fires after each successful zoom and at the end of each drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ImagePinchAndDrag : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    private bool editorZoom = false;
    /// <summary>
    /// Clamp range for the uniform x/y scale; Reset and Start put the image at minScaleFactor.
    /// </summary>
    public float minScaleFactor = 0.1f;
    public float maxScaleFactor = 10f;
    /// <summary>
    /// Multiplies the pinch change in screen pixels, so a 20-pixel spread at 0.5 adds 10 to the
    /// scale before clamping.
    /// </summary>
    public float zoomSpeed = 0.5f;

    public delegate void OnInputEndedDelegate();
    public OnInputEndedDelegate OnInputEnd { set; get; }

    /// <summary>
    /// Vector limit on how far along each respective axis the image can be moved.
    /// These limits assume that at zero position (image's default position), the DRAG ZERO POINT is
    /// at the center of the image (50% or 0.5f) on each axis.
    ///
    /// For example, minimum X limit of 0.9 means the farthest left the IMAGE can be dragged is 90% to the left
    /// (as denoted by the minimum X limit of 0.9). Since the drag zero point is assumed to be 0.5 (or 50%),
    /// it requires 40% of the image to extend past the edge of the mask/panel in order to move 90% to the left.
    /// </summary>
    public Vector2 minLimit;
    public Vector2 maxLimit;

    private float _initialScaleFactor = 1f;

    // Touch detection
    private bool _isDragging = false;
    private Vector2 _lastTouchPosition;

    // Scaled image
    private RectTransform _rectTransform;
    private Vector2 _initialPosition;

    /// <summary>
    /// Snaps the image back to its minimum scale and initial position.
    /// </summary>
    public void Reset()
    {
        // Guards calls made before Start has cached the RectTransform.
        if (_rectTransform == null)
        {
            return;
        }

        // Reset scale
        this.transform.localScale = new Vector3(minScaleFactor, minScaleFactor, 1f);

        // Reset position
        _rectTransform.anchoredPosition = _initialPosition;
    }

    /// <summary>
    /// Returns true if zooming was successful.
    /// </summary>
    /// <returns></returns>
    private bool ProcessPinchToZoom()
    {
        // Zooms only while exactly two touches are down; the mouse-button path applies only when
        // editorZoom is set.
        if ((Input.touchCount != 2 && !editorZoom) || (editorZoom && !Input.GetMouseButton(0) && !Input.GetMouseButton(1)))
        {
            return false;
        }

        float inputDelta = 0;
        if (editorZoom)
        {
            // When editorZoom is set, the left button gives a delta of +1, which shrinks the
            // scale, and the right button gives -1, which grows it.
            inputDelta = Input.GetMouseButton(0) ? 1 : -1;
        }
        else
        {
            // Get distance travelled between the start of a drag and end of drag on either axis
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Calculate the position difference of the two vectors
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Get offset value
            inputDelta = prevTouchDeltaMag - touchDeltaMag;
        }

        // Update the scaling of the image
        float newScaleFactor = this.transform.localScale.x;
        newScaleFactor -= (inputDelta * zoomSpeed);

        // Clamp the scaling of the image within an upper and lower bound
        newScaleFactor = Mathf.Max(newScaleFactor, minScaleFactor);
        newScaleFactor = Mathf.Min(newScaleFactor, maxScaleFactor);

        // After clamping, an unchanged scale (already at a bound) reports no zoom, so neither
        // limits nor OnInputEnd run.
        if (newScaleFactor == this.transform.localScale.x)
        {
            return false;
        }

        // Update rect transform to adjust to new position
        float resizeRatio = newScaleFactor / this.transform.localScale.x;

        Vector2 oldPosition = _rectTransform.anchoredPosition;
        _rectTransform.anchoredPosition = Vector2.zero;
        // Scale transform
        this.transform.localScale = new Vector3(newScaleFactor, newScaleFactor, 1f);
        // Scales the offset from the anchor by the same ratio as the image, so zooming from 1 to 2
        // moves a (50, 0) position to (100, 0).
        _rectTransform.anchoredPosition = oldPosition * resizeRatio;

        if (OnInputEnd != null)
            OnInputEnd.Invoke();

        return true;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Pan starts only with exactly one touch, so a pinch never begins a drag.
        if (Input.touchCount != 1)
        {
            return;
        }

        _isDragging = true;
        _lastTouchPosition = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // A second finger during a drag cancels it for the rest of the gesture, because
        // _isDragging stays false until OnBeginDrag runs again.
        if (!_isDragging || Input.touchCount != 1)
        {
            _isDragging = false;
            return;
        }

        // Detect distance on the screen dragged
        Vector3 moveDir = eventData.position - _lastTouchPosition;
        // Adds the screen-space pointer movement since the last event directly to the world
        // position.
        this.transform.position += moveDir;

        ApplyLimits();

        // Update last touch position
        _lastTouchPosition = eventData.position;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        _isDragging = false;
        if (OnInputEnd != null)
            OnInputEnd.Invoke();
    }

    #region Unity Methdos
    // Use this for initialization
    void Start()
    {
        Input.multiTouchEnabled = true;
        _rectTransform = GetComponent<RectTransform>();
        _initialPosition = _rectTransform.anchoredPosition;
        // Reset then replaces this starting scale with minScaleFactor.
        _initialScaleFactor = this.transform.localScale.x;

        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (ProcessPinchToZoom())
        {
            ApplyLimits();
        }
    }

    /// <summary>
    /// Works in anchored coordinates relative to the start position. The limits use the unscaled
    /// sizeDelta, while the image extents use the scaled size. The x scale is used for both axes
    /// because scaling is always uniform here.
    /// </summary>
    void ApplyLimits()
    {
        Vector2 pos = _rectTransform.anchoredPosition - _initialPosition;

        // Get the size of the rect transform, including the current scale value
        Vector2 size = _rectTransform.sizeDelta;
        // Adjust minimum limits based on width and height
        Vector2 minLimits = new Vector2(size.x * minLimit.x * 0.5f, size.y * minLimit.y * 0.5f);
        Vector2 maxLimits = new Vector2(size.x * maxLimit.x * 0.5f, size.y * maxLimit.y * 0.5f);

        // Include the current scale value for dragging purposes
        size = new Vector2(size.x * this.transform.localScale.x, size.y * this.transform.localScale.x);

        // Assume that zero (aka center of screen) is the drag zero point
        Vector2 topLeft = pos - (size * 0.5f);
        Vector2 botRight = pos + (size * 0.5f);

        // Check left and right edges
        float xOffset = 0f;
        // Only one side per axis is corrected, and the left/top check wins. For example, width
        // 1000 at scale 2 with pos.x 600 gives a left edge of -400; minLimit.x of -1 gives a limit
        // of -500, so xOffset is -100 and pos.x becomes 500.
        if (topLeft.x > minLimits.x)
        {
            xOffset = minLimits.x - topLeft.x;
        }
        else if (botRight.x < maxLimits.x)
        {
            xOffset = maxLimits.x - botRight.x;
        }

        // Check top and bottom edges
        float yOffset = 0f;
        if (topLeft.y > minLimits.y)
        {
            yOffset = minLimits.y - topLeft.y;
        }
        else if (botRight.y < maxLimits.y)
        {
            yOffset = maxLimits.y - botRight.y;
        }

        // Update position to once again be within the acceptable boundaries
        if (xOffset != 0f || yOffset != 0f)
        {
            pos = new Vector2(pos.x + xOffset, pos.y + yOffset);
            _rectTransform.anchoredPosition = _initialPosition + pos;
        }
    }
    #endregion
}
