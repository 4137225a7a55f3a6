// Stand-in for Unity's engine: Transform and RectTransform (hierarchy, sibling order, local/world pose, UI rect).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();
		Vector3 _lp;
		Quaternion _lr = Quaternion.identity;
		Vector3 _ls = Vector3.one;

		protected internal Transform() { }

		public Vector3 localPosition { get { return _lp; } set { _lp = value; } }
		public Quaternion localRotation { get { return _lr; } set { _lr = value; } }
		public Vector3 localScale { get { return _ls; } set { _ls = value; } }
		public Vector3 localEulerAngles { get { return _lr.eulerAngles; } set { _lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return _parent != null ? _parent.TransformPoint(_lp) : _lp; }
			set { _lp = _parent != null ? _parent.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return _parent != null ? _parent.rotation * _lr : _lr; }
			set { _lr = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _ls) : _ls;

		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = _lr * Vector3.Scale(_ls, p) + _lp;
			return _parent != null ? _parent.TransformPoint(q) : q;
		}
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = _parent != null ? _parent.InverseTransformPoint(p) : p;
			q = Quaternion.Inverse(_lr) * (q - _lp);
			return new Vector3(Div(q.x, _ls.x), Div(q.y, _ls.y), Div(q.z, _ls.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 TransformVector(Vector3 v) { return TransformPoint(v) - TransformPoint(Vector3.zero); }
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void Translate(Vector3 t) { Translate(t, Space.Self); }
		public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.Self ? TransformDirection(t) : t; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate(Vector3 t, Transform relativeTo) { position += relativeTo != null ? relativeTo.TransformDirection(t) : t; }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) _lr = _lr * q;
			else rotation = q * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self) _lr = _lr * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Transform parent { get { return _parent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
		public int childCount => _children.Count;
		public Transform GetChild(int index) { return _children[index]; }
		public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t._parent) if (t == p) return true; return false; }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if ((object)p != null && p._destroyed) p = null;
			if (p == _parent) return;
			if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: a transform cannot become a child of itself"); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = _go.activeInHierarchy;
			Attach(p, -1);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				_ls = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (wasActive != _go.activeInHierarchy) Host.SyncTree(_go);
		}

		internal void Attach(Transform p, int index)
		{
			_parent?._children.Remove(this);
			_parent = p;
			if (p != null) { if (index < 0 || index > p._children.Count) p._children.Add(this); else p._children.Insert(index, this); }
		}

		public int GetSiblingIndex()
		{
			if (_parent != null) return _parent._children.IndexOf(this);
			int i = 0;
			foreach (GameObject g in Host._objects) { if (g == _go) return i; if (g._tr._parent == null && !g._destroyed) i++; }
			return 0;
		}
		public void SetSiblingIndex(int index)
		{
			if (_parent == null) return;
			List<Transform> l = _parent._children;
			l.Remove(this);
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t._children) if (!c._destroyed && c._go.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path) { return Find(path); }

		public void DetachChildren() { foreach (Transform c in _children.ToArray()) c.SetParent(null, true); }
		public IEnumerator GetEnumerator() { return _children.ToArray().GetEnumerator(); }

		internal virtual void CopyFrom(Transform o) { _lp = o._lp; _lr = o._lr; _ls = o._ls; }

		internal void ReplaceWith(Transform n)
		{
			if (_parent != null) { int i = _parent._children.IndexOf(this); _parent._children[i] = n; }
			n._parent = _parent;
			n._children.AddRange(_children);
			foreach (Transform c in _children) c._parent = n;
			_children.Clear();
			_parent = null;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		Vector2 _aMin = new Vector2(0.5f, 0.5f), _aMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f), _size = new Vector2(100, 100);

		internal RectTransform() { }

		public Vector2 sizeDelta { get { return _size; } set { _size = value; } }
		public Vector2 anchorMin { get { return _aMin; } set { Vector2 a = anchoredPosition; _aMin = value; anchoredPosition = a; } }
		public Vector2 anchorMax { get { return _aMax; } set { Vector2 a = anchoredPosition; _aMax = value; anchoredPosition = a; } }
		public Vector2 pivot { get { return _pivot; } set { Vector2 a = anchoredPosition; _pivot = value; anchoredPosition = a; } }

		Rect ParentRect => _parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
		Vector2 AnchorRef
		{
			get
			{
				Rect r = ParentRect;
				Vector2 f = _aMin + Vector2.Scale(_aMax - _aMin, _pivot);
				return r.min + Vector2.Scale(r.size, f);
			}
		}
		public Vector2 anchoredPosition
		{
			get { return (Vector2)localPosition - AnchorRef; }
			set { Vector2 p = value + AnchorRef; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}
		public Rect rect
		{
			get
			{
				Vector2 s = Vector2.Scale(ParentRect.size, _aMax - _aMin) + _size;
				return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y);
			}
		}
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(_size, _pivot); }
			set { Vector2 d = value - offsetMin; _size -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - _pivot); }
		}
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(_size, Vector2.one - _pivot); }
			set { Vector2 d = value - offsetMax; _size += d; anchoredPosition += Vector2.Scale(d, _pivot); }
		}
		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			Vector2 s = _size;
			s[i] = size - ParentRect.size[i] * (_aMax[i] - _aMin[i]);
			_size = s;
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
		}
		public void GetLocalCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin, 0);
			corners[1] = new Vector3(r.xMin, r.yMax, 0);
			corners[2] = new Vector3(r.xMax, r.yMax, 0);
			corners[3] = new Vector3(r.xMax, r.yMin, 0);
		}

		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			if (o is RectTransform r) { _aMin = r._aMin; _aMax = r._aMax; _pivot = r._pivot; _size = r._size; }
		}
	}
}
