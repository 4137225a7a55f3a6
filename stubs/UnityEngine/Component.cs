// Stand-in for Unity's engine: Component, Behaviour, MonoBehaviour (coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _go;
		internal bool _awoken, _started, _enabledCalled;

		public GameObject gameObject => _go;
		public Transform transform => _go?._tr;
		public override string name { get { return _go != null ? _go.name : base.name; } set { if (_go != null) _go.name = value; else base.name = value; } }
		public bool CompareTag(string t) { return _go.tag == t; }

		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set { if (_enabled == value) return; _enabled = value; Host.SyncComponent(this); }
		}
		public bool isActiveAndEnabled => _enabledCalled && !_destroyed;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>
		/// This stub has only the Coroutine overloads; Unity's MonoBehaviour also starts coroutines
		/// by method name and stops them by name or by IEnumerator.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCo(this, routine, null); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCo(this, c => c == routine); }
		public void StopAllCoroutines() { Host.StopCo(this, c => true); }

		/// <summary>
		/// Unity's MonoBehaviour also has InvokeRepeating and IsInvoking, which this stub lacks.
		/// </summary>
		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1); }
		public void CancelInvoke() { Host.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _root;
		internal string _method;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal bool _done;
		internal int _kind, _frame; // kind: 0 next frame, 1 until time, 2 end of frame, 3 wait for coroutine, 4 wait for async op
		internal double _until;
		internal object _waitOn;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// An IEnumerator that stays on the coroutine's stack (one check per frame) while keepWaiting.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
}
