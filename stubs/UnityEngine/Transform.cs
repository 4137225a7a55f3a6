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
		public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _ls) : _ls;

		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = _lr * Vector3.Scale(_ls, p) + _lp;
			return _parent != null ? _parent.TransformPoint(q) : q;
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = _parent != null ? _parent.InverseTransformPoint(p) : p;
			q = Quaternion.Inverse(_lr) * (q - _lp);
			return new Vector3(Div(q.x, _ls.x), Div(q.y, _ls.y), Div(q.z, _ls.z));
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

		public void Translate(Vector3 t, Space relativeTo) { position += relativeTo == Space.Self ? TransformDirection(t) : t; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self) _lr = _lr * q;
			else rotation = q * rotation;
		}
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
		Vector2 _aMin = new Vector2(0.5f, 0.5f), _aMax = new Vector2(0.5f, 0.5f), _pivot = new Vector2(0.5f, 0.5f), _size = new Vector2(100, 100);

		internal RectTransform() { }

		public Vector2 sizeDelta { get { return _size; } set { _size = value; } }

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
		public Rect rect
		{
			get
			{
				Vector2 s = Vector2.Scale(ParentRect.size, _aMax - _aMin) + _size;
				return new Rect(-_pivot.x * s.x, -_pivot.y * s.y, s.x, s.y);
			}
		}

		internal override void CopyFrom(Transform o)
		{
			base.CopyFrom(o);
			if (o is RectTransform r) { _aMin = r._aMin; _aMax = r._aMax; _pivot = r._pivot; _size = r._size; }
		}
	}
}
