// Stand-in for Unity's engine: Debug (console output, also kept in Debug.Logs for tests).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static readonly List<string> Logs = new List<string>();
		public static bool Quiet;

		static void Write(LogType type, string msg, string trace = "")
		{
			string line = type == LogType.Log || type == LogType.Exception ? msg : type + ": " + msg;
			lock (Logs) Logs.Add(line);
			if (!Quiet) Console.Out.WriteLine(line);
			try { Application.Raise(msg, trace, type); } catch { }
		}

		static string S(object o) { return o == null ? "Null" : o.ToString(); }
		public static void Log(object message) { Write(LogType.Log, S(message)); }
		public static void LogWarning(object message) { Write(LogType.Warning, S(message)); }
		public static void LogError(object message) { Write(LogType.Error, S(message)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
		/// <summary>
		/// The context is ignored; Unity uses it to highlight that object in the editor.
		/// </summary>
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}
}
