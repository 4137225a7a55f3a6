// Stand-in for Unity's engine: UnityEngine.Object (identity, destroyed-equals-null, Instantiate with a deep copy, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int s_nextId;
		readonly int _id = ++s_nextId;
		internal bool _destroyed;
		string _name = "";
		public HideFlags hideFlags;

		public virtual string name { get { return _name; } set { _name = value; } }
		public int GetInstanceID() { return _id; }
		public override string ToString() { return _destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && !Alive(this); }
		public override int GetHashCode() { return _id; }

		static bool Alive(Object o) { return (object)o != null && !o._destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool la = Alive(a), lb = Alive(b);
			if (!la || !lb) return la == lb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false, false, default, default); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false, false, default, default); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, null, false, true, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if ((object)obj != null) Host.QueueDestroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject._ddol = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
		public static Object FindObjectOfType(Type type, bool includeInactive)
		{
			foreach (Object o in Host.Scan(type, includeInactive)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType<T>(false); }
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
		{
			var l = new List<T>();
			foreach (Object o in Host.Scan(typeof(T), includeInactive)) l.Add((T)o);
			return l.ToArray();
		}
	}

	// Instantiate: copies a GameObject hierarchy; components get their serialized fields (game types: public or
	// [SerializeField]; engine stand-in types: every field but delegates); references into the copy are remapped.
	static class Cloner
	{
		static readonly object Skip = new object();
		static readonly Dictionary<(Type, bool), List<FieldInfo>> s_fields = new Dictionary<(Type, bool), List<FieldInfo>>();
		static readonly Assembly s_engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object o, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot)
		{
			if ((object)o == null || o._destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject srcGo = o as GameObject ?? (o as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = (Object)Create(o.GetType());
				CopyFields(o, copy, map, true);
				copy.name = o.name + "(Clone)";
				return copy;
			}
			GameObject root;
			Host._defer++;
			try
			{
				root = CloneTree(srcGo, map);
				foreach (var kv in new List<KeyValuePair<object, object>>(map))
					if (kv.Key is Component c && !(c is Transform))
					{
						CopyFields(c, kv.Value, map, true);
						if (c is Behaviour b) ((Behaviour)kv.Value)._enabled = b._enabled;
					}
				root.name = srcGo.name + "(Clone)";
				if (hasPose)
				{
					if (parent != null) root.transform.SetParent(parent, false);
					root.transform.position = pos;
					root.transform.rotation = rot;
				}
				else if (parent != null) root.transform.SetParent(parent, worldStays);
			}
			finally { Host._defer--; }
			Host.SyncTree(root);
			return (Object)map[o];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var g = new GameObject(src.name);
			if (src.transform is RectTransform) g.AddComponent(typeof(RectTransform));
			g.transform.CopyFrom(src.transform);
			g._active = src._active;
			g.layer = src.layer;
			g.tag = src.tag;
			g.hideFlags = src.hideFlags;
			map[src] = g;
			map[src.transform] = g.transform;
			foreach (Component c in src._comps)
				if (!(c is Transform) && !c._destroyed) map[c] = g.AddRaw(c.GetType());
			foreach (Transform ch in src.transform._children.ToArray())
			{
				GameObject cg = CloneTree(ch.gameObject, map);
				cg.transform.Attach(g.transform, -1);
			}
			return g;
		}

		static object Create(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return RuntimeHelpers.GetUninitializedObject(t);
			return Activator.CreateInstance(t, true);
		}

		static bool Stop(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(RectTransform) || t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType); }

		// Serialized fields of a type; allForEngine: stand-in engine Objects keep all their state.
		internal static List<FieldInfo> Fields(Type type, bool allForEngine)
		{
			lock (s_fields)
			{
				if (s_fields.TryGetValue((type, allForEngine), out var list)) return list;
				list = new List<FieldInfo>();
				for (Type t = type; t != null && !Stop(t); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						bool all = allForEngine && t.Assembly == s_engine;
						if (all || (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) list.Add(f);
					}
				s_fields[(type, allForEngine)] = list;
				return list;
			}
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, bool isObject)
		{
			bool all = isObject;
			foreach (FieldInfo f in Fields(src.GetType(), isObject))
			{
				object v = CloneValue(f.GetValue(src), map, all && f.DeclaringType.Assembly == s_engine);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		static object CloneValue(object v, Dictionary<object, object> map, bool all)
		{
			// A null field stays null in the copy, whereas Unity's serializer gives a null field
			// of a [Serializable] class type a new default instance when it instantiates.
			if (v == null) return null;
			if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Delegate) return Skip;
			if (map.TryGetValue(v, out var done)) return done;
			if (t.IsArray)
			{
				var a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) { object e = CloneValue(a.GetValue(i), map, all); n.SetValue(e == Skip ? null : e, i); }
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				map[v] = n;
				foreach (object e in (IList)v) { object c = CloneValue(e, map, all); n.Add(c == Skip ? null : c); }
				return n;
			}
			if (all && v is IDictionary d && t.GetConstructor(Type.EmptyTypes) != null)
			{
				var n = (IDictionary)Activator.CreateInstance(t);
				map[v] = n;
				foreach (DictionaryEntry e in d) { object c = CloneValue(e.Value, map, all); n[e.Key] = c == Skip ? null : c; }
				return n;
			}
			bool custom = t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
			if (custom)
			{
				object n = Create(t);
				// Recording the copy in the map means that two fields pointing at one instance, or
				// a cycle, still share a single copy in the clone. Unity's serializer copies such
				// plain classes by value, so shared references come out as separate copies there.
				if (!t.IsValueType) map[v] = n;
				CopyFields(v, n, map, false);
				return n;
			}
			if (t.IsValueType) return v;
			return all ? v : Skip;
		}
	}
}
