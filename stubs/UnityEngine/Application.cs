// Stand-in for Unity's engine: Application (quit and URL requests recorded for the host, language, data path).
using System;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;

		internal static bool _quit;
		internal static string _lastUrl;
		static string _dataPath;

		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static string persistentDataPath
		{
			get { return _dataPath ?? (_dataPath = System.IO.Path.Combine(AppContext.BaseDirectory, "PersistentData")); }
			// Settable here, unlike Unity's read-only property; a changed path also clears the
			// PlayerPrefs cache.
			set { if (value != _dataPath) { _dataPath = value; PlayerPrefs.ClearCache(); } }
		}
		public static bool isPlaying => true;
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.detective.game";

		public static void Quit()
		{
			_quit = true;
			Console.Out.WriteLine("[Application] Quit");
		}

		public static void OpenURL(string url)
		{
			// Only records and prints the URL; Unity opens it.
			_lastUrl = url;
			Console.Out.WriteLine("[Application] OpenURL " + url);
		}

		internal static void Raise(string msg, string trace, LogType t) { logMessageReceived?.Invoke(msg, trace, t); }
		internal static void ResetState() { _quit = false; _lastUrl = null; }
	}
}
