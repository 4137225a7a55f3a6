// Stand-in for Unity's engine: the Android Java bridge. Java classes are C# stand-ins marked [JavaClass("java.name")];
// a class nobody stands in for gives plain objects that only log the calls made on them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public static class AndroidJavaBridge
	{
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
		static readonly Dictionary<string, object> s_instances = new Dictionary<string, object>();
		static int s_scanned = -1;
		const BindingFlags All = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
		static AndroidJavaBridge() { Host.OnReset += Reset; }

		public static Type Find(string javaName)
		{
			lock (s_types)
			{
				Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
				if (!s_types.ContainsKey(javaName) && asms.Length != s_scanned)
				{
					s_scanned = asms.Length;
					foreach (Assembly a in asms)
					{
						if (a.IsDynamic) continue;
						Type[] ts;
						try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types; }
						foreach (Type t in ts)
						{
							var at = t?.GetCustomAttribute<JavaClassAttribute>();
							if (at != null) s_types[at.name] = t;
						}
					}
				}
				return s_types.TryGetValue(javaName, out Type r) ? r : null;
			}
		}

		// The one instance of a stand-in class (null for a static class or an unknown name).
		public static object Get(string javaName)
		{
			Type t = Find(javaName);
			if (t == null || (t.IsAbstract && t.IsSealed)) return null;
			lock (s_instances)
			{
				if (!s_instances.TryGetValue(javaName, out object o)) s_instances[javaName] = o = Activator.CreateInstance(t, true);
				return o;
			}
		}

		// Tests: forget the instances, so each class starts afresh.
		public static void Reset() { lock (s_instances) s_instances.Clear(); }

		static bool Convert(object arg, Type p, out object v)
		{
			v = arg;
			if (arg is AndroidJavaObject ajo && !p.IsInstanceOfType(arg) && ajo._target != null) arg = v = ajo._target;
			if (arg == null) return !p.IsValueType;
			if (p.IsInstanceOfType(arg)) return true;
			if (arg is IConvertible && (p.IsPrimitive || p == typeof(string) || p == typeof(decimal)))
			{
				try { v = System.Convert.ChangeType(arg, p); return true; } catch { }
			}
			return false;
		}

		internal static bool TryInvoke(Type type, object target, string method, object[] args, bool needStatic, out object result)
		{
			result = null;
			args = args ?? new object[0];
			foreach (MethodInfo m in type.GetMethods(All))
			{
				if (m.Name != method || (needStatic && !m.IsStatic && target == null) || (!m.IsStatic && target == null)) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length) continue;
				var conv = new object[ps.Length];
				bool ok = true;
				for (int i = 0; i < ps.Length && ok; i++) ok = Convert(args[i], ps[i].ParameterType, out conv[i]);
				if (!ok) continue;
				try { result = m.Invoke(m.IsStatic ? null : target, conv); }
				catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				return true;
			}
			return false;
		}

		internal static bool TryGet(Type type, object target, string name, out object value)
		{
			value = null;
			FieldInfo f = type.GetField(name, All);
			if (f != null && (f.IsStatic || target != null)) { value = f.GetValue(f.IsStatic ? null : target); return true; }
			PropertyInfo p = type.GetProperty(name, All);
			MethodInfo g = p?.GetGetMethod();
			if (g != null && (g.IsStatic || target != null)) { value = p.GetValue(g.IsStatic ? null : target); return true; }
			return false;
		}

		internal static T To<T>(object r, string what)
		{
			if (r == null) return default;
			if (r is T t) return t;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)AndroidJavaObject.Wrap(r, what);
			if (r is IConvertible)
			{
				try { return (T)System.Convert.ChangeType(r, typeof(T)); } catch { }
			}
			Debug.LogWarning("[AndroidJava] " + what + " answered " + r.GetType().Name + ", not " + typeof(T).Name);
			return default;
		}

		internal static string Args(object[] args) { return args == null ? "" : string.Join(", ", Array.ConvertAll(args, a => a == null ? "null" : a is string s ? "\"" + s + "\"" : a.ToString())); }
	}

	public class AndroidJavaObject : IDisposable
	{
		internal readonly string _className;
		internal object _target;
		internal readonly Type _type;

		public AndroidJavaObject(string className, params object[] args)
		{
			_className = className;
			_type = AndroidJavaBridge.Find(className);
			// An unknown class only logs the constructor call and leaves both _type and _target
			// null, so every later call on this object is just logged; Unity throws an
			// AndroidJavaException when the class is not found.
			if (_type == null) { Debug.Log("[AndroidJava] new " + className + "(" + AndroidJavaBridge.Args(args) + ")"); return; }
			if (_type.IsAbstract && _type.IsSealed) return;
			try { _target = Activator.CreateInstance(_type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, args ?? new object[0], null); }
			catch (MissingMethodException) { _target = Activator.CreateInstance(_type, true); }
		}

		// The class itself (AndroidJavaClass): its one bridge instance.
		private protected AndroidJavaObject(string className, Type unused, bool isClass)
		{
			_className = className;
			_type = AndroidJavaBridge.Find(className);
			_target = AndroidJavaBridge.Get(className);
			if (_type == null) Debug.LogWarning("[AndroidJava] No stand-in for Java class " + className);
		}

		// Wraps a C# object answered by a stand-in (or names an unknown Java object when target is null).
		internal static AndroidJavaObject Wrap(object target, string name) { return new AndroidJavaObject(target, name, 0); }
		AndroidJavaObject(object target, string name, int unused)
		{
			_target = target;
			_type = target?.GetType();
			_className = target != null ? (target.GetType().GetCustomAttribute<JavaClassAttribute>()?.name ?? target.GetType().FullName) : name;
		}

		object Do(string method, object[] args, bool isStatic)
		{
			if (_type == null) { Debug.Log("[AndroidJava] " + _className + "." + method + "(" + AndroidJavaBridge.Args(args) + ")"); return null; }
			if (AndroidJavaBridge.TryInvoke(_type, _target, method, args, isStatic, out object r)) return r;
			// A missing method, or arguments that fit no overload, gives a warning and null here;
			// Unity throws an AndroidJavaException instead.
			Debug.LogWarning("[AndroidJava] " + _className + " has no method " + method + "(" + AndroidJavaBridge.Args(args) + ")");
			return null;
		}
		object Read(string field)
		{
			if (_type != null && AndroidJavaBridge.TryGet(_type, _target, field, out object v)) return v;
			// A missing field likewise gives a warning and null rather than Unity's
			// AndroidJavaException.
			Debug.LogWarning("[AndroidJava] " + _className + " has no field " + field);
			return null;
		}
		T ReadAs<T>(string field)
		{
			object v = Read(field);
			// A Java object nobody stands in for: a plain object that logs what is called on it.
			if (v == null && typeof(T) == typeof(AndroidJavaObject) && _type == null) return (T)(object)Wrap(null, _className + "." + field);
			return AndroidJavaBridge.To<T>(v, _className + "." + field);
		}

		public void Call(string methodName, params object[] args) { Do(methodName, args, false); }
		public void CallStatic(string methodName, params object[] args) { Do(methodName, args, true); }
		public T CallStatic<T>(string methodName, params object[] args) { return AndroidJavaBridge.To<T>(Do(methodName, args, true), _className + "." + methodName); }
		public T GetStatic<T>(string fieldName) { return ReadAs<T>(fieldName); }
		/// <summary>
		/// Does nothing here; in Unity it releases the Java object reference.
		/// </summary>
		public void Dispose() { }
		public override string ToString() { return _className; }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, null, true) { }
	}

	// A C# object handed to Java as an implementation of a Java interface; Java calls come back through Invoke.
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;
		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

		public virtual object Invoke(string methodName, object[] args)
		{
			if (methodName != "Invoke" && AndroidJavaBridge.TryInvoke(GetType(), this, methodName, args, false, out object r)) return r;
			Debug.LogWarning("[AndroidJavaProxy] " + javaInterface + " has no method " + methodName);
			return null;
		}
	}
}
