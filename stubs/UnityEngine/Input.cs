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
		/// <summary>
		/// Only these key codes exist in this stub; Unity's KeyCode has the full set of keys and
		/// buttons, and uses these same numbers for these members.
		/// </summary>
		None = 0, Escape = 27, Space = 32, UpArrow = 273, DownArrow = 274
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

		/// <summary>
		/// This value is stored but never read here: touches from every finger are reported even
		/// when it is false, whereas Unity then reports only one touch.
		/// </summary>
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;

		public static bool GetKey(KeyCode key) { return _cur.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _cur.Contains(key) && !_prev.Contains(key); }
		public static bool anyKey => _cur.Count > 0 || _btnCur[0] || _btnCur[1] || _btnCur[2];

		public static Vector3 mousePosition => _mouseNow;
		public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && _btnCur[button]; }

		public static int touchCount => _touches.Length;
		public static Touch GetTouch(int index) { return _touches[index]; }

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
