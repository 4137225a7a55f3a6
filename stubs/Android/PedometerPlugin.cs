// Stand-in for the Android Java plugin com.jallelio.androidplugins.PedometerPlugin: a step detector whose steps the host feeds in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.jallelio.androidplugins
{
	[JavaClass("com.jallelio.androidplugins.PedometerPlugin")]
	public class PedometerPlugin
	{
		static AndroidJavaProxy _callback;
		static bool _counting;
		static int _steps;
		static int _stepToCallback = -1;
		static DateTime _startTime;
		static readonly List<int> _instants = new List<int>();
		static PedometerRunner _runner;
		static PedometerPlugin() { Host.OnReset += () => { _counting = false; _steps = 0; _stepToCallback = -1; _instants.Clear(); _runner = null; }; }

		// Host: the player walked n steps (counted only while the pedometer counts).
		public static void FeedSteps(int n)
		{
			if (!_counting)
			{
				Debug.Log("[PedometerPlugin] " + n + " steps not counted: the pedometer is stopped");
				return;
			}
			_steps += n;
			Check();
		}

		public static bool IsCounting { get { return _counting; } }

		public void SetPedometerCallback(AndroidJavaProxy callback) { _callback = callback; }

		public int StartCountingSteps()
		{
			_counting = true;
			_steps = 0;
			_stepToCallback = -1;
			_instants.Clear();
			_startTime = DateTime.Now;
			if (_runner == null)
			{
				var go = new GameObject("[PedometerPlugin]") { hideFlags = HideFlags.HideAndDontSave };
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<PedometerRunner>();
			}
			Debug.Log("[PedometerPlugin] Counting steps with the step detector");
			return 2;
		}

		public void StopCountingSteps()
		{
			_counting = false;
			_stepToCallback = -1;
			_instants.Clear();
			Debug.Log("[PedometerPlugin] Stopped at " + _steps + " steps");
		}

		public int GetStepCounter() { return _steps; }

		public void SetStepToCallback(int step) { _stepToCallback = step; Check(); }

		public void AddInstantToCallback(int secondsAfterStart) { _instants.Add(secondsAfterStart); }

		public void ConfigAccelPedometer(int maxInactivityInSecsToDisable, int accelSamplingRate, float stepThreshold, float minStepInterval)
		{
			Debug.Log("[PedometerPlugin] Accelerometer config: " + maxInactivityInSecsToDisable + ", " + accelSamplingRate + ", " + stepThreshold + ", " + minStepInterval + " (unused by the step detector)");
		}

		static void Check()
		{
			if (!_counting)
				return;
			if (_stepToCallback >= 0 && _steps >= _stepToCallback)
			{
				_stepToCallback = -1;
				CallBack();
			}
			double elapsed = (DateTime.Now - _startTime).TotalSeconds;
			for (int i = 0; i < _instants.Count && _counting; )
			{
				if (_instants[i] <= elapsed)
				{
					_instants.RemoveAt(i);
					CallBack();
				}
				else
					i++;
			}
		}

		static void CallBack()
		{
			if (_callback != null)
				_callback.Invoke("OnPedometerCalledUnityBack", new object[] { 0 });
		}

		class PedometerRunner : MonoBehaviour
		{
			void Update() { Check(); }
		}
	}
}
