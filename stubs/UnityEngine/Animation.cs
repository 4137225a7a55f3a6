// Stand-in for Unity's engine: Animator (parameters and played states are kept so tests can see them; nothing is animated).
// An animation event, which Unity keeps in a clip, is registered here for the trigger that plays the clip: once the clip
// has run for the event's time, the animator calls the named method on its object, as SendMessage does.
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
		readonly List<(string trigger, string method, float time)> _events = new List<(string, string, float)>();
		readonly List<(string method, float at)> _due = new List<(string, float)>();

		public void SetTrigger(string name)
		{
			Triggers.Add(name);
			_set.Add(name);
			foreach (var e in _events)
				if (e.trigger == name) _due.Add((e.method, Time.time + e.time));
		}
		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { CurrentState = stateName; PlayedStates.Add(stateName); }

		// The start's part: the clip that trigger plays calls method at time seconds.
		public void AddEvent(string trigger, string method, float time) { _events.Add((trigger, method, time)); }

		void Update()
		{
			foreach (var d in _due.FindAll(d => Time.time >= d.at))
			{
				_due.Remove(d);
				gameObject.SendMessage(d.method, SendMessageOptions.RequireReceiver);
			}
		}
	}
}
