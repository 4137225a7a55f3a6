// Stand-in for Unity's engine: Animator (parameters and played states are kept so tests can see them; nothing is animated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public float speed = 1f;
		// Every SetTrigger call in order, the states passed to Play, and the last state played.
		public List<string> Triggers = new List<string>();
		public List<string> PlayedStates = new List<string>();
		public string CurrentState;
		readonly HashSet<string> _set = new HashSet<string>();
		readonly Dictionary<string, object> _params = new Dictionary<string, object>();

		public static int StringToHash(string name) { return name == null ? 0 : name.GetHashCode(); }

		public void SetTrigger(string name) { Triggers.Add(name); _set.Add(name); }
		public void ResetTrigger(string name) { _set.Remove(name); }
		public bool IsTriggerSet(string name) { return _set.Contains(name); }
		public void SetBool(string name, bool value) { _params[name] = value; }
		public bool GetBool(string name) { return _params.TryGetValue(name, out object v) && v is bool b && b; }
		public void SetInteger(string name, int value) { _params[name] = value; }
		public int GetInteger(string name) { return _params.TryGetValue(name, out object v) && v is int i ? i : 0; }
		public void SetFloat(string name, float value) { _params[name] = value; }
		public float GetFloat(string name) { return _params.TryGetValue(name, out object v) && v is float f ? f : 0f; }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; PlayedStates.Add(stateName); }
		public void Rebind() { _set.Clear(); _params.Clear(); CurrentState = null; }
	}
}
