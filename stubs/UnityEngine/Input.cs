// Stand-in for Unity's engine: Input (keys, mouse, touches) fed by the host one frame at a time.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _oneShot = new HashSet<KeyCode>();
		static HashSet<KeyCode> _cur = new HashSet<KeyCode>(), _prev = new HashSet<KeyCode>();
		internal static readonly bool[] _btnHeld = new bool[3];
		static readonly bool[] _btnCur = new bool[3], _btnPrev = new bool[3];
		internal static Vector3 _mouse;
		static Vector3 _mouseNow;
		static readonly List<Touch> _pending = new List<Touch>();
		static readonly Dictionary<int, Touch> _fingers = new Dictionary<int, Touch>();
		static Touch[] _touches = new Touch[0];

		public static bool multiTouchEnabled { get; set; } = true;
		public static bool touchSupported => true;
		public static bool mousePresent => false;
		public static bool simulateMouseWithTouches { get; set; } = true;

		public static bool GetKey(KeyCode key) { return _cur.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _cur.Contains(key) && !_prev.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !_cur.Contains(key) && _prev.Contains(key); }
		public static bool anyKey => _cur.Count > 0 || _btnCur[0] || _btnCur[1] || _btnCur[2];
		public static bool anyKeyDown
		{
			get
			{
				foreach (KeyCode k in _cur) if (!_prev.Contains(k)) return true;
				for (int i = 0; i < 3; i++) if (_btnCur[i] && !_btnPrev[i]) return true;
				return false;
			}
		}

		public static Vector3 mousePosition => _mouseNow;
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && _btnCur[button]; }
		public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && !_btnPrev[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && !_btnCur[button] && _btnPrev[button]; }

		public static int touchCount => _touches.Length;
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static Touch[] touches => (Touch[])_touches.Clone();

		internal static void QueueTouch(Vector2 pos, TouchPhase phase, int finger)
		{
			_pending.RemoveAll(t => t.fingerId == finger);
			_pending.Add(new Touch { fingerId = finger, position = pos, rawPosition = pos, phase = phase, tapCount = 1, pressure = 1 });
		}

		internal static void NextFrame()
		{
			var list = new List<Touch>();
			foreach (Touch p in _pending)
			{
				Touch t = p;
				if (_fingers.TryGetValue(t.fingerId, out Touch last)) t.deltaPosition = t.position - last.position;
				t.deltaTime = Time.unscaledDeltaTime;
				list.Add(t);
			}
			foreach (var kv in _fingers)
				if (!_pending.Exists(p => p.fingerId == kv.Key))
				{
					Touch t = kv.Value;
					t.phase = TouchPhase.Stationary;
					t.deltaPosition = Vector2.zero;
					list.Add(t);
				}
			_pending.Clear();
			list.Sort((a, b) => a.fingerId.CompareTo(b.fingerId));
			_touches = list.ToArray();
			foreach (Touch t in _touches)
			{
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) _fingers.Remove(t.fingerId);
				else _fingers[t.fingerId] = t;
			}
			if (_touches.Length > 0 && simulateMouseWithTouches)
			{
				_mouse = _touches[0].position;
				_btnHeld[0] = _touches[0].phase != TouchPhase.Ended && _touches[0].phase != TouchPhase.Canceled;
			}
			_prev = _cur;
			_cur = new HashSet<KeyCode>(_held);
			_cur.UnionWith(_oneShot);
			_oneShot.Clear();
			for (int i = 0; i < 3; i++) { _btnPrev[i] = _btnCur[i]; _btnCur[i] = _btnHeld[i]; }
			_mouseNow = _mouse;
		}

		internal static void ResetState()
		{
			_held.Clear(); _oneShot.Clear(); _cur.Clear(); _prev.Clear(); _pending.Clear(); _fingers.Clear();
			_touches = new Touch[0];
			for (int i = 0; i < 3; i++) _btnHeld[i] = _btnCur[i] = _btnPrev[i] = false;
			_mouse = _mouseNow = Vector3.zero;
			multiTouchEnabled = true;
		}
	}
}
