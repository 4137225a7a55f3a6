/*
 * Makes a ScrollRect move page by page. A drag of more than 50 pixels moves one page opposite to
 * the drag, and a shorter one springs back. gotoItem tweens the normalized scroll position to the
 * page with DOTween, raises OnItemCentered and gives only the current page's dot the active
 * sprite. A gotoItem call made before Awake is stored and replayed there.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class SnapScrollRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public event Action<int> OnItemCentered = a => { };
    public Texture2D dotActive;
    public Texture2D dotDisactive;

    public float time = 1f;
    public Ease ease = Ease.OutExpo;

    public Image[] dots;

    private ScrollRect scrollRect;
    private Tweener tweener;
    private Sprite _dotActiveSprite;
    private Sprite _dotDisactiveSprite;
    private Vector3 _pos;
    private int _index;
    /// <summary>
    /// Holds a gotoItem call made before Awake found the ScrollRect; only the last such call is
    /// kept.
    /// </summary>
    private Action _queuedGoto;

    public int PageIndex { get { return _index; } }

    void Awake()
    {
        _dotActiveSprite = Sprite.Create(dotActive, new Rect(0.0f, 0.0f, dotActive.width, dotActive.height),
    new Vector2(0.0f, 0.0f));

        _dotDisactiveSprite = Sprite.Create(dotDisactive, new Rect(0.0f, 0.0f, dotDisactive.width, dotDisactive.height),
            new Vector2(0.0f, 0.0f));
        
        scrollRect = GetComponent<ScrollRect>();
        // With inertia off, the content does not keep coasting after a drag while the tween
        // positions it.
        scrollRect.inertia = false;

        if (_queuedGoto != null)
            _queuedGoto();


        updateDots(_index);
    }

    public void gotoItem(int index)
    {
        if (scrollRect == null)
        {
            _queuedGoto = () => gotoItem(index);
            return;
        }
        else
            _queuedGoto = null;

        if (tweener != null && tweener.IsActive())
            tweener.Kill();

        // Indexes past the last dot go to the last page; for example, 7 with 5 dots becomes 4.
        if (index >= dots.Length)
            index = dots.Length-1;

        // Page index maps to a normalized position, so with 5 dots page 2 is 0.5; one dot is at 0.
        var v = dots.Length > 1 ? (float)index / (float)(dots.Length - 1) : 0;

        scrollRect = GetComponent<ScrollRect>();
        scrollRect.inertia = false;

        // The tween reads and writes ScrollValue, so the same code serves horizontal and vertical
        // scrolling.
        tweener = DOTween.To(() => ScrollValue, x => ScrollValue = x, v, time).SetEase(ease);
        OnItemCentered(index);
        updateDots(index);

        _index = index;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (tweener != null && tweener.IsActive())
            tweener.Kill();

        // The drag start comes from Input.mousePosition, not the event data.
        _pos = Input.mousePosition;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        var diff = (Input.mousePosition - _pos).x;
        if (Math.Abs(diff) > 50)
        {
            // sign is 1 for a rightward drag and -1 for a leftward one, so dragging right goes to
            // the previous page. The bound uses the content's child count, not the dot count. A
            // move past either end stays on the current page.
            var sign = Mathf.RoundToInt(diff / Mathf.Abs(diff));
            if (_index - sign >= 0 && _index - sign <= scrollRect.content.childCount - 1)
                gotoItem(_index - sign);
            else
                gotoItem(_index);

        }
        else
        {
            gotoItem(_index);
        }
    }

    private void updateDots(int index)
    {
        for (int i = 0; i < dots.Length; i++)
        {
            if (i == index)
            {
                dots[i].sprite = _dotActiveSprite;
            }
            else
            {
                dots[i].sprite = _dotDisactiveSprite;
            }
        }
    }

    private float ScrollValue
    {
        get
        {
            // Uses the horizontal position whenever horizontal scrolling is enabled, and the
            // vertical one otherwise.
            return scrollRect.horizontal ? scrollRect.horizontalNormalizedPosition : scrollRect.verticalNormalizedPosition;
        }
        set
        {
            if (scrollRect.horizontal)
                scrollRect.horizontalNormalizedPosition = value;
            else
                scrollRect.verticalNormalizedPosition = value;
        }
    }
}
