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

		public void SetTrigger(string name) { Triggers.Add(name); _set.Add(name); }
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; PlayedStates.Add(stateName); }
	}
}
