// Stand-in for Unity's UnityEngine.Events: UnityEvent with persistent (scene-wired) and runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

	// One scene-wired call: target Object, method name and an optional fixed argument (Unity's argument cache).
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public PersistentListenerMode mode;
		public Object objectArgument;
		public int intArgument;
		public float floatArgument;
		public string stringArgument;
		public bool boolArgument;

		public object Argument
		{
			get
			{
				switch (mode)
				{
					case PersistentListenerMode.Object: return objectArgument;
					case PersistentListenerMode.Int: return intArgument;
					case PersistentListenerMode.Float: return floatArgument;
					case PersistentListenerMode.String: return stringArgument;
					case PersistentListenerMode.Bool: return boolArgument;
					default: return null;
				}
			}
		}

		public void Invoke(object[] eventArgs)
		{
			if (target == null || string.IsNullOrEmpty(methodName)) return;
			object[] args = mode == PersistentListenerMode.EventDefined ? eventArgs : mode == PersistentListenerMode.Void ? new object[0] : new[] { Argument };
			MethodInfo m = Find(target.GetType(), args.Length);
			if (m == null && mode == PersistentListenerMode.EventDefined && args.Length > 0) { args = new object[0]; m = Find(target.GetType(), 0); }
			if (m == null)
			{
				PropertyInfo p = target.GetType().GetProperty(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (p != null && p.CanWrite && args.Length == 1) { p.SetValue(target, Convert(args[0], p.PropertyType)); return; }
				Debug.LogWarning("[UnityEvent] missing method " + target.GetType().Name + "." + methodName);
				return;
			}
			ParameterInfo[] ps = m.GetParameters();
			for (int i = 0; i < args.Length; i++) args[i] = Convert(args[i], ps[i].ParameterType);
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		MethodInfo Find(Type t, int argc)
		{
			for (; t != null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == methodName && m.GetParameters().Length == argc) return m;
			return null;
		}

		static object Convert(object v, Type t)
		{
			if (v == null || t.IsInstanceOfType(v)) return v;
			if (v is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
			return v;
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		List<Delegate> m_Calls;

		public int GetPersistentEventCount() { return m_PersistentCalls == null ? 0 : m_PersistentCalls.Count; }

		// Wires a call as a scene file would: Instantiate copies it and remaps the target into the copy.
		public void AddPersistentListener(Object target, string methodName)
		{
			Persistent().Add(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.EventDefined });
		}

		public void AddPersistentListener(Object target, string methodName, object argument)
		{
			var c = new PersistentCall { target = target, methodName = methodName };
			if (argument == null) c.mode = PersistentListenerMode.Void;
			else if (argument is Object o) { c.mode = PersistentListenerMode.Object; c.objectArgument = o; }
			else if (argument is bool b) { c.mode = PersistentListenerMode.Bool; c.boolArgument = b; }
			else if (argument is int i) { c.mode = PersistentListenerMode.Int; c.intArgument = i; }
			else if (argument is float f) { c.mode = PersistentListenerMode.Float; c.floatArgument = f; }
			else if (argument is double d) { c.mode = PersistentListenerMode.Float; c.floatArgument = (float)d; }
			else { c.mode = PersistentListenerMode.String; c.stringArgument = argument.ToString(); }
			Persistent().Add(c);
		}

		List<PersistentCall> Persistent() { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); }

		protected void AddCall(Delegate d) { if (d != null) (m_Calls ?? (m_Calls = new List<Delegate>())).Add(d); }
		public void RemoveAllListeners() { if (m_Calls != null) m_Calls.Clear(); }

		protected Delegate[] InvokePersistent(object[] args)
		{
			if (m_PersistentCalls != null)
				foreach (PersistentCall c in m_PersistentCalls.ToArray()) c.Invoke((object[])args.Clone());
			return m_Calls == null ? new Delegate[0] : m_Calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>
		/// Runtime listeners can only be added one by one or cleared all at once here; Unity's
		/// UnityEvent also has RemoveListener for a single listener.
		/// </summary>
		public void AddListener(UnityAction call) { AddCall(call); }
		public void Invoke() { foreach (Delegate d in InvokePersistent(new object[0])) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		/// <summary>
		/// Unlike Unity's UnityEvent&lt;T0&gt;, this class has no AddListener or RemoveListener, so
		/// only persistent calls and delegates that a subclass passes to AddCall run, each cast to
		/// UnityAction&lt;T0&gt;.
		/// </summary>
		public void Invoke(T0 arg0) { foreach (Delegate d in InvokePersistent(new object[] { arg0 })) ((UnityAction<T0>)d)(arg0); }
	}
}
