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
		public string tag { get { return _go.tag; } set { _go.tag = value; } }
		public bool CompareTag(string t) { return _go.tag == t; }

		public Component GetComponent(Type type) { return _go.GetComponent(type); }
		public T GetComponent<T>() { return _go.GetComponent<T>(); }
		public Component GetComponent(string type) { return _go.GetComponent(type); }
		public bool TryGetComponent<T>(out T component) { return _go.TryGetComponent(out component); }
		public Component[] GetComponents(Type type) { return _go.GetComponents(type); }
		public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
		public void GetComponents<T>(List<T> results) { _go.GetComponents(results); }
		public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _go.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return _go.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _go.GetComponentsInChildren(includeInactive, results); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _go.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(false); }
		public T GetComponentInParent<T>(bool includeInactive) { return _go.GetComponentInParent<T>(includeInactive); }
		public Component GetComponentInParent(Type type) { return _go.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _go.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { _go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { _go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _go.BroadcastMessage(methodName, parameter, options); }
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
		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCo(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Host.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? Host.FindMethod(GetType(), methodName, 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return Host.StartCo(this, e, methodName);
		}
		public void StopCoroutine(IEnumerator routine) { Host.StopCo(this, c => c._root == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Host.StopCo(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Host.StopCo(this, c => c._method == methodName); }
		public void StopAllCoroutines() { Host.StopCo(this, c => true); }

		public void Invoke(string methodName, float time) { Host.AddInvoke(this, methodName, time, -1); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Host.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Host.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Host.CancelInvokes(this, methodName); }
		public bool IsInvoking() { return Host.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Host.IsInvoking(this, methodName); }

		public static void print(object message) { Debug.Log(message); }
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
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// An IEnumerator that stays on the coroutine's stack (one check per frame) while keepWaiting.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float _until;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; _until = Time.realtimeSinceStartup + time; }
		public override bool keepWaiting => Time.realtimeSinceStartup < _until;
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> _p;
		public WaitUntil(Func<bool> predicate) { _p = predicate; }
		public override bool keepWaiting => !_p();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> _p;
		public WaitWhile(Func<bool> predicate) { _p = predicate; }
		public override bool keepWaiting => _p();
	}
}
