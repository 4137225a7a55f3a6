// Stand-in for Unity's engine: GameObject (components, activation, messages, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _comps = new List<Component>();
		internal Transform _tr;
		internal bool _active = true;
		internal bool _asset;
		internal bool _ddol;
		public int layer;
		/// <summary>
		/// Any string can be set as the tag here, unlike Unity, whose tag setter throws for a tag
		/// not defined in the project.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_asset = Host._prefabBuild > 0;
			_tr = new Transform();
			_tr._go = this;
			_comps.Add(_tr);
			Host.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => _tr;
		public GameObject gameObject => this;
		public bool activeSelf => _active;
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _tr; t != null; t = t._parent) if (!t._go._active || t._go._destroyed) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_active == value) return;
			_active = value;
			Host.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(_tr is RectTransform))
			{
				var rt = new RectTransform();
				rt._go = this;
				rt.CopyFrom(_tr);
				_tr.ReplaceWith(rt);
				_comps[0] = rt;
				_tr._destroyed = true;
				_tr = rt;
				return rt;
			}
			if (typeof(Transform).IsAssignableFrom(type)) return _tr;
			foreach (object a in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				var rc = (RequireComponent)a;
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && GetComponent(req) == null) AddComponent(req);
			}
			Component c = AddRaw(type);
			Host.SyncComponent(c);
			return c;
		}

		internal Component AddRaw(Type type)
		{
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("AddComponent: " + type + " is not a component type");
			var c = (Component)Activator.CreateInstance(type, true);
			c._go = this;
			_comps.Add(c);
			// As Unity's serializer does: serialized fields of [Serializable] classes, arrays and lists are never null.
			for (Type t = type; t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.GetValue(c) != null || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || typeof(Object).IsAssignableFrom(ft)) continue;
					if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsClass && ft != typeof(string) && (ft.IsDefined(typeof(SerializableAttribute), false) || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))) && ft.GetConstructor(Type.EmptyTypes) != null)
						f.SetValue(c, Activator.CreateInstance(ft));
				}
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _comps) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { var l = new List<T>(); Collect(l, false, false); return l.ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var l = new List<Component>();
			Collect(type, l, true, includeInactive);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); Collect(l, true, includeInactive); return l.ToArray(); }

		void Collect<T>(List<T> into, bool deep, bool includeInactive)
		{
			var l = new List<Component>();
			Collect(typeof(T), l, deep, includeInactive);
			foreach (Component c in l) into.Add((T)(object)c);
		}
		void Collect(Type type, List<Component> into, bool deep, bool includeInactive)
		{
			if (deep && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in _comps) if (!c._destroyed && type.IsInstanceOfType(c)) into.Add(c);
			if (!deep) return;
			foreach (Transform ch in _tr._children) if (!ch._go._destroyed) ch._go.Collect(type, into, true, includeInactive);
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			if (activeInHierarchy || _asset)
				foreach (Component c in _comps.ToArray()) if (!c._destroyed) found |= Host.Message(c, methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) { return Host.Find(name); }
	}
}
