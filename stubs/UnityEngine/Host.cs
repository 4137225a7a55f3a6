// Stand-in for Unity's engine: the player loop (callback order, coroutines, Invoke, destruction) and the host facade
// that the start (player/) and the tests drive: scenes, prefabs, frames, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public static partial class Host
	{
		public static float FrameTime = 1f / 30f;
		public static bool RealTime = true; // Step sleeps so DateTime.Now keeps pace with Time.time
		public static string ResourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static event Action OnReset; // other stand-ins clear their static state here

		internal static readonly List<GameObject> _objects = new List<GameObject>();
		internal static int _defer, _prefabBuild;
		internal static readonly Stopwatch _clock = Stopwatch.StartNew();
		static double _lastStepEnd;
		static bool _eofPhase;
		static readonly List<Component> _ticking = new List<Component>();
		static readonly List<Coroutine> _cos = new List<Coroutine>();
		class Inv { public MonoBehaviour o; public string m; public double t; public float rep; public bool dead; }
		static readonly List<Inv> _invokes = new List<Inv>();
		static readonly List<(Object o, double t)> _destroyQ = new List<(Object, double)>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> _prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, GameObject> _prefabCache = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

		// ---- facade ----
		public static void Reset()
		{
			foreach (GameObject g in _objects.ToArray()) MarkDestroyed(g);
			_objects.Clear(); _ticking.Clear(); _cos.Clear(); _invokes.Clear(); _destroyQ.Clear();
			_prefabCache.Clear(); _defer = 0; _prefabBuild = 0;
			Resources.ClearCache();
			UnityEngine.SceneManagement.SceneManager.ResetState();
			Time.ResetState();
			Input.ResetState();
			Application.ResetState();
			PlayerPrefs.ClearCache();
			Debug.Logs.Clear();
			_lastStepEnd = _clock.Elapsed.TotalSeconds;
			OnReset?.Invoke();
		}

		public static void RegisterScene(string name, Action build) { _scenes[name] = build; }
		public static bool HasScene(string name) { return _scenes.ContainsKey(name); }
		public static void RegisterPrefab(string path, Func<GameObject> build) { _prefabs[Norm(path)] = build; _prefabCache.Remove(Norm(path)); }

		// Builds a registered scene now (Single: scene objects not kept by DontDestroyOnLoad are destroyed first).
		public static void LoadScene(string name, bool additive = false)
		{
			if (!_scenes.TryGetValue(name, out Action build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered"); return; }
			if (!additive)
				foreach (GameObject g in _objects.ToArray())
					if (!g._destroyed && g._tr._parent == null && !g._ddol) DestroyNow(g);
			int first = _objects.Count;
			_defer++;
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { _defer--; }
			UnityEngine.SceneManagement.SceneManager.OnBuilt(name, additive);
			foreach (GameObject g in _objects.GetRange(first, _objects.Count - first).ToArray())
				if (g._tr._parent == null) SyncTree(g);
			UnityEngine.SceneManagement.SceneManager.RaiseLoaded(name, additive);
		}

		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }
		public static void Run(float seconds)
		{
			double end = Time._t + seconds - 1e-6;
			while (Time._t < end) Frame();
		}

		public static void PressKey(KeyCode key) { Input._oneShot.Add(key); }
		public static void HoldKey(KeyCode key, bool down) { if (down) Input._held.Add(key); else Input._held.Remove(key); }
		public static void Touch(Vector2 position, TouchPhase phase, int fingerId = 0) { Input.QueueTouch(position, phase, fingerId); }
		public static void Tap(Vector2 position)
		{
			Touch(position, TouchPhase.Began); Step();
			Touch(position, TouchPhase.Ended); Step();
		}
		public static void Drag(Vector2 from, Vector2 to, int frames = 5)
		{
			Touch(from, TouchPhase.Began); Step();
			for (int i = 1; i <= frames; i++) { Touch(Vector2.Lerp(from, to, i / (float)frames), TouchPhase.Moved); Step(); }
			Touch(to, TouchPhase.Ended); Step();
		}
		public static void MouseDown(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return;
			foreach (Component c in go._comps.ToArray()) if (Live(c)) Call(c, "OnMouseDown");
		}
		public static void SetFocus(bool focus) { Broadcast("OnApplicationFocus", focus); }

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] p = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in _objects)
					if (!g._destroyed && g._tr._parent == null && g.name == p[0] && g.activeInHierarchy)
					{
						Transform t = g._tr.Find(p[1]);
						if (t != null && t._go.activeInHierarchy) return t._go;
					}
				return null;
			}
			foreach (GameObject g in _objects) if (!g._destroyed && g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindAny(string name)
		{
			foreach (GameObject g in _objects) if (!g._destroyed && g.name == name) return g;
			return null;
		}
		public static bool QuitRequested => Application._quit;
		public static string LastOpenedURL => Application._lastUrl;

		// ---- registry and lifecycle ----
		internal static void Register(GameObject g) { if (!g._asset) _objects.Add(g); }

		internal static IEnumerable<Object> Scan(Type type, bool includeInactive)
		{
			foreach (GameObject g in _objects.ToArray())
			{
				if (g._destroyed || !(includeInactive || g.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g._comps.ToArray()) if (!c._destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static bool Live(Component c) { return !c._destroyed && c._go != null && !c._go._destroyed; }
		static bool Enabled(Component c) { return !(c is Behaviour b) || b._enabled; }

		internal static void SyncTree(GameObject g)
		{
			if (g._asset || g._destroyed || _defer > 0) return;
			foreach (Component c in g._comps.ToArray()) SyncComponent(c);
			foreach (Transform ch in g._tr._children.ToArray()) SyncTree(ch._go);
		}

		internal static void SyncComponent(Component c)
		{
			if (!Live(c) || c._go._asset || _defer > 0) return;
			if (!c._awoken && c._go.activeInHierarchy)
			{
				c._awoken = true;
				if (HasFrameMethods(c.GetType())) _ticking.Add(c);
				Call(c, "Awake");
				if (!Live(c)) return;
			}
			bool act = c._go.activeInHierarchy;
			bool want = c._awoken && act && Enabled(c);
			if (want && !c._enabledCalled) { c._enabledCalled = true; Call(c, "OnEnable"); }
			else if (!want && c._enabledCalled) { c._enabledCalled = false; Call(c, "OnDisable"); }
			if (!act && c is MonoBehaviour mb) StopCo(mb, x => true);
		}

		/// <summary>
		/// Only Start, Update, LateUpdate and OnGUI put a component on the per-frame list;
		/// FixedUpdate, which Unity calls on its fixed timestep, is never looked for or called in
		/// this stub.
		/// </summary>
		static bool HasFrameMethods(Type t) { return FindMethod(t, "Start", 0) != null || FindMethod(t, "Update", 0) != null || FindMethod(t, "LateUpdate", 0) != null || FindMethod(t, "OnGUI", 0) != null; }

		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			lock (s_methods)
			{
				if (s_methods.TryGetValue((type, name, argc), out MethodInfo m)) return m;
				for (Type t = type; t != null && m == null; t = t.BaseType)
					foreach (MethodInfo x in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (x.Name == name && x.GetParameters().Length == argc && !x.ContainsGenericParameters) { m = x; break; }
				s_methods[(type, name, argc)] = m;
				return m;
			}
		}

		// Calls a method by name; a returned IEnumerator runs as a coroutine; exceptions are logged.
		static bool Call(Component c, string name, params object[] args)
		{
			MethodInfo m = FindMethod(c.GetType(), name, args.Length);
			if (m == null) return false;
			Invoke(c, m, args);
			return true;
		}

		static void Invoke(Component c, MethodInfo m, object[] args)
		{
			try
			{
				object r = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
				if (r is IEnumerator e && c is MonoBehaviour mb) StartCo(mb, e, m.Name);
			}
			catch (Exception e) { Debug.LogException(e, c); }
		}

		internal static void CallObject(object o, string name)
		{
			MethodInfo m = FindMethod(o.GetType(), name, 0);
			if (m == null) return;
			try { m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, null, null); }
			catch (Exception e) { Debug.LogException(e); }
		}

		// SendMessage target: a method with one parameter taking the value, or with none.
		internal static bool Message(Component c, string name, object value)
		{
			MethodInfo m = FindMethod(c.GetType(), name, 1);
			if (m != null && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value))) { Invoke(c, m, new[] { value }); return true; }
			m = FindMethod(c.GetType(), name, 0);
			if (m == null) return false;
			Invoke(c, m, new object[0]);
			return true;
		}

		static void Broadcast(string name, object arg)
		{
			foreach (GameObject g in _objects.ToArray())
				if (!g._destroyed && g.activeInHierarchy)
					foreach (Component c in g._comps.ToArray())
						if (Live(c) && c._enabledCalled) { if (arg == null) Call(c, name); else Call(c, name, arg); }
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o, float t) { _destroyQ.Add((o, Time._t + Math.Max(0, t))); }

		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o._destroyed) return;
			// A Transform passed here destroys its whole GameObject through the branch that
			// follows this one, whereas Unity refuses to destroy a Transform and logs an error.
			if (o is GameObject g)
			{
				var all = new List<GameObject>();
				Collect(g, all);
				foreach (GameObject x in all)
					foreach (Component c in x._comps.ToArray())
						if (c._enabledCalled && !c._destroyed) { c._enabledCalled = false; Call(c, "OnDisable"); }
				foreach (GameObject x in all)
					foreach (Component c in x._comps.ToArray())
						if (!c._destroyed) { if (c._awoken) Call(c, "OnDestroy"); KillComponent(c); }
				g._tr.Attach(null, -1);
				foreach (GameObject x in all) { x._destroyed = true; _objects.Remove(x); }
			}
			else if (o is Transform t) DestroyNow(t._go);
			else if (o is Component c)
			{
				if (c._enabledCalled) { c._enabledCalled = false; Call(c, "OnDisable"); }
				if (c._awoken) Call(c, "OnDestroy");
				KillComponent(c);
				c._go?._comps.Remove(c);
			}
			else o._destroyed = true;
		}

		static void Collect(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform ch in g._tr._children.ToArray()) Collect(ch._go, into);
		}

		static void KillComponent(Component c)
		{
			c._destroyed = true;
			if (c is MonoBehaviour mb) { StopCo(mb, x => true); CancelInvokes(mb, null); }
		}

		static void MarkDestroyed(GameObject g)
		{
			g._destroyed = true;
			foreach (Component c in g._comps) c._destroyed = true;
		}

		// ---- prefabs ----
		static string Norm(string p) { return p.Replace('\\', '/').Trim('/'); }
		internal static GameObject LoadPrefab(string path)
		{
			path = Norm(path);
			if (_prefabCache.TryGetValue(path, out GameObject g) && g != null) return g;
			if (!_prefabs.TryGetValue(path, out Func<GameObject> build)) return null;
			_prefabBuild++;
			try { g = build(); }
			finally { _prefabBuild--; }
			if (g != null) { g._asset = true; _prefabCache[path] = g; }
			return g;
		}

		// ---- coroutines ----
		internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner._go.activeInHierarchy || owner._destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner, _root = routine, _method = method };
			co._stack.Push(routine);
			_cos.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCo(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in _cos.ToArray()) if (c._owner == (object)owner && !c._done && which(c)) { c._done = true; _cos.Remove(c); }
		}

		static void Advance(Coroutine co)
		{
			while (!co._done)
			{
				IEnumerator top = co._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e, co._owner); Finish(co); return; }
				if (co._done) return;
				if (!more)
				{
					co._stack.Pop();
					if (co._stack.Count == 0) { Finish(co); return; }
					continue;
				}
				object y = top.Current;
				switch (y)
				{
					case IEnumerator nested: co._stack.Push(nested); continue;
					case Coroutine c: if (c._done) continue; co._kind = 3; co._waitOn = c; return;
					case WaitForSeconds w: co._kind = 1; co._until = Time._t + w._seconds; return;
					case WaitForEndOfFrame _: co._kind = 2; co._frame = _eofPhase ? Time.frameCount + 1 : Time.frameCount; return;
					case AsyncOperation op: if (op.isDone) continue; co._kind = 4; co._waitOn = op; return;
					default: co._kind = 0; co._frame = Time.frameCount + 1; return;
				}
			}
		}

		static void Finish(Coroutine co) { co._done = true; _cos.Remove(co); }

		static void RunCoroutines(bool eof)
		{
			foreach (Coroutine co in _cos.ToArray())
			{
				if (co._done) continue;
				if (!Live(co._owner) || !co._owner._go.activeInHierarchy) { Finish(co); continue; }
				bool ready;
				if (eof) ready = co._kind == 2 && Time.frameCount >= co._frame;
				else switch (co._kind)
				{
					case 0: ready = Time.frameCount >= co._frame; break;
					case 1: ready = Time._t >= co._until - 1e-9; break;
					case 3: ready = ((Coroutine)co._waitOn)._done; break;
					case 4: ready = ((AsyncOperation)co._waitOn).isDone; break;
					default: ready = false; break;
				}
				if (ready) Advance(co);
			}
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour o, string m, float t, float rep) { _invokes.Add(new Inv { o = o, m = m, t = Time._t + Math.Max(0, t), rep = rep }); }
		internal static void CancelInvokes(MonoBehaviour o, string m)
		{
			foreach (Inv i in _invokes) if (i.o == (object)o && (m == null || i.m == m)) i.dead = true;
			_invokes.RemoveAll(i => i.dead);
		}

		static void RunInvokes()
		{
			foreach (Inv i in _invokes.FindAll(x => x.t <= Time._t + 1e-9))
			{
				if (i.dead) continue;
				if (!Live(i.o)) { i.dead = true; continue; }
				if (i.rep > 0) i.t += i.rep; else i.dead = true;
				MethodInfo m = FindMethod(i.o.GetType(), i.m, 0);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + i.o.GetType().Name + "." + i.m + " couldn't be called."); i.dead = true; continue; }
				Invoke(i.o, m, new object[0]);
			}
			_invokes.RemoveAll(x => x.dead);
		}

		// ---- the frame ----
		static void Frame()
		{
			Time.Advance(FrameTime);
			Input.NextFrame();
			UnityEngine.SceneManagement.SceneManager.ProcessPending();
			Component[] snap = _ticking.ToArray();
			foreach (Component c in snap)
				if (!c._started && c._enabledCalled && Live(c)) { c._started = true; Call(c, "Start"); }
			RunInvokes();
			foreach (Component c in snap)
				if (c._started && c._enabledCalled && Live(c)) Call(c, "Update");
			RunCoroutines(false);
			foreach (Component c in snap)
				if (c._started && c._enabledCalled && Live(c)) Call(c, "LateUpdate");
			GUI.Drawn.Clear(); // GUI.Drawn holds what this frame's OnGUI calls drew
			// OnGUI runs once per frame here; Unity calls it at least twice per frame, for the
			// layout and repaint events, plus once more for each input event.
			foreach (Component c in snap)
				if (c._started && c._enabledCalled && Live(c)) Call(c, "OnGUI");
			_eofPhase = true;
			RunCoroutines(true);
			_eofPhase = false;
			// Queued Destroy calls take effect here, after OnGUI and end-of-frame coroutines,
			// whereas Unity destroys objects after the Update loop and before rendering; each of
			// the up to four passes also picks up objects queued during the previous pass, for
			// example by an OnDestroy, and anything still queued after that waits for the next
			// frame.
			for (int pass = 0; pass < 4; pass++)
			{
				var due = _destroyQ.FindAll(d => d.t <= Time._t + 1e-9);
				if (due.Count == 0) break;
				_destroyQ.RemoveAll(d => d.t <= Time._t + 1e-9);
				foreach (var d in due) DestroyNow(d.o);
			}
			_ticking.RemoveAll(c => c._destroyed);
			if (RealTime)
			{
				double el = _clock.Elapsed.TotalSeconds - _lastStepEnd;
				if (el < FrameTime) Thread.Sleep(TimeSpan.FromSeconds(FrameTime - el));
			}
			_lastStepEnd = _clock.Elapsed.TotalSeconds;
		}
	}
}
