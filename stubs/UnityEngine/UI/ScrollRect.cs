// Stand-in for Unity's UnityEngine.UI.ScrollRect: moves its content under drags, normalized positions, inertia.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public enum MovementType { Unrestricted, Elastic }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		public RectTransform content;
		public RectTransform viewport;
		public bool horizontal = true;
		public bool vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public bool inertia = true;
		public float decelerationRate = 0.135f;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get; set; }
		bool m_Dragging;
		Vector2 m_LastNormalized;

		RectTransform View { get { return viewport != null ? viewport : GetComponent<RectTransform>(); } }

		// World-space box of a rect transform (rotation ignored).
		static void Box(RectTransform rt, out Vector2 min, out Vector2 max)
		{
			Vector3 p = rt.position, s = rt.lossyScale;
			Rect r = rt.rect;
			float x0 = p.x + r.xMin * s.x, x1 = p.x + r.xMax * s.x, y0 = p.y + r.yMin * s.y, y1 = p.y + r.yMax * s.y;
			min = new Vector2(Math.Min(x0, x1), Math.Min(y0, y1));
			max = new Vector2(Math.Max(x0, x1), Math.Max(y0, y1));
		}

		// Content length that does not fit in the view along an axis, and how far the view has scrolled into it.
		float Hidden(int axis, out float scrolled)
		{
			Box(content, out Vector2 cmin, out Vector2 cmax);
			Box(View, out Vector2 vmin, out Vector2 vmax);
			scrolled = vmin[axis] - cmin[axis];
			return (cmax[axis] - cmin[axis]) - (vmax[axis] - vmin[axis]);
		}

		float GetNormalized(int axis)
		{
			if (content == null) return 0;
			float hidden = Hidden(axis, out float scrolled);
			if (hidden <= 0) return scrolled > 0 ? 1 : 0;
			return scrolled / hidden;
		}

		void SetNormalized(float value, int axis)
		{
			if (content == null) return;
			float hidden = Hidden(axis, out float scrolled);
			if (hidden <= 0) return;
			Vector2 d = Vector2.zero;
			d[axis] = scrolled - value * hidden;
			MoveContent(d);
		}

		void MoveContent(Vector2 worldDelta)
		{
			Vector3 s = content.parent != null ? content.parent.lossyScale : Vector3.one;
			content.anchoredPosition += new Vector2(s.x != 0 ? worldDelta.x / s.x : 0, s.y != 0 ? worldDelta.y / s.y : 0);
			// The value-changed event fires at once on every move in this stub, whereas Unity's
			// ScrollRect raises it from LateUpdate after it sees that the content has moved.
			NotifyIfMoved();
		}

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
		}

		// Moves the content by a pointer delta on the enabled axes, clamped to the content's ends unless unrestricted.
		void Scroll(Vector2 delta)
		{
			if (content == null) return;
			Vector2 d = Vector2.zero;
			for (int axis = 0; axis < 2; axis++)
			{
				if (!(axis == 0 ? horizontal : vertical)) continue;
				float hidden = Hidden(axis, out float scrolled);
				// Elastic acts as a hard clamp in this stub, whereas Unity's elastic mode lets the
				// content overshoot its ends and then springs it back.
				if (movementType == MovementType.Unrestricted) d[axis] = delta[axis];
				else if (hidden > 0) d[axis] = Mathf.Clamp(delta[axis], scrolled - hidden, scrolled);
				if (d[axis] != delta[axis]) { Vector2 v = velocity; v[axis] = 0; velocity = v; }
			}
			if (d != Vector2.zero) MoveContent(d);
		}

		void NotifyIfMoved()
		{
			Vector2 n = normalizedPosition;
			if (n == m_LastNormalized) return;
			m_LastNormalized = n;
			onValueChanged.Invoke(n);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			velocity = Vector2.zero;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			float dt = Time.deltaTime > 0 ? Time.deltaTime : 1f / 60f;
			// Velocity comes straight from the pointer delta in this stub, whereas Unity derives
			// it in LateUpdate from how far the content actually moved.
			velocity = new Vector2(horizontal ? eventData.delta.x : 0, vertical ? eventData.delta.y : 0) / dt;
			Scroll(eventData.delta);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Dragging = false;
			if (!inertia) velocity = Vector2.zero;
		}

		protected virtual void OnDisable() { m_Dragging = false; velocity = Vector2.zero; }

		protected virtual void LateUpdate()
		{
			if (m_Dragging || content == null) return;
			if (!inertia) { velocity = Vector2.zero; return; }
			if (velocity == Vector2.zero) return;
			float dt = Time.deltaTime;
			Scroll(velocity * dt);
			Vector2 v = velocity * Mathf.Pow(decelerationRate, dt);
			velocity = v.magnitude < 1 ? Vector2.zero : v;
		}
	}
}
