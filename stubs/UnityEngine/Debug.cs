// Stand-in for Unity's engine: Debug (console output, also kept in Debug.Logs for tests).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static readonly List<string> Logs = new List<string>();
		public static bool Quiet;
		public static bool isDebugBuild => true;

		static void Write(LogType type, string msg, string trace = "")
		{
			string line = type == LogType.Log || type == LogType.Exception ? msg : type + ": " + msg;
			lock (Logs) Logs.Add(line);
			if (!Quiet) Console.Out.WriteLine(line);
			try { Application.Raise(msg, trace, type); } catch { }
		}

		static string S(object o) { return o == null ? "Null" : o.ToString(); }
		public static void Log(object message) { Write(LogType.Log, S(message)); }
		public static void Log(object message, Object context) { Write(LogType.Log, S(message)); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, S(message)); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, S(message)); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogError(object message) { Write(LogType.Error, S(message)); }
		public static void LogError(object message, Object context) { Write(LogType.Error, S(message)); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void LogAssertion(object message) { Write(LogType.Assert, S(message)); }
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, S(message)); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
	}
}
