// Stand-in for Unity's engine: Screen, SystemInfo, Handheld, CrashReport, immediate-mode GUI (draws nothing but a list of
// what was drawn; no button is pressed), WWW (no network: every request ends with an error), and empty engine namespaces.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, LandscapeLeft = 3 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// Values a phone would report; the host may set them (e.g. a tablet).
	public static class Screen
	{
		static Screen() { Host.OnReset += () => { width = 1080; height = 1920; dpi = 420f; orientation = ScreenOrientation.Portrait; sleepTimeout = SleepTimeout.SystemSetting; }; }
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get; set; } = "Android OS 9 / API-28 (PPR1.180610.011)";
		public static bool supportsGyroscope { get; set; } = true;
	}

	public static class Handheld
	{
		public static int Vibrations;
		static Handheld() { Host.OnReset += () => Vibrations = 0; }
		public static void Vibrate() { Vibrations++; Console.WriteLine("[Handheld] Vibrate"); }
	}

	public sealed class CrashReport
	{
		static readonly List<CrashReport> s_reports = new List<CrashReport>();
		public readonly DateTime time;
		public readonly string text;
		CrashReport(DateTime time, string text) { this.time = time; this.text = text; }
		static CrashReport() { Host.OnReset += RemoveAll; }

		public static CrashReport[] reports { get { lock (s_reports) return s_reports.ToArray(); } }
		// Host/tests: record a crash.
		public static CrashReport Add(string text) { var r = new CrashReport(DateTime.Now, text); lock (s_reports) s_reports.Add(r); return r; }
		public static void RemoveAll() { lock (s_reports) s_reports.Clear(); }
		public void Remove() { lock (s_reports) s_reports.Remove(this); }
	}

	public class GUIStyle
	{
		public int fontSize;
		public float fixedWidth, fixedHeight;
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle();
		public GUIStyle horizontalScrollbar = new GUIStyle(), verticalScrollbar = new GUIStyle();
		public GUIStyle horizontalScrollbarThumb = new GUIStyle(), verticalScrollbarThumb = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		// What OnGUI drew in the last frame.
		public static readonly List<string> Drawn = new List<string>();
		static GUI() { Host.OnReset += Drawn.Clear; }

		internal static void Draw(string what) { Drawn.Add(what); }
	}

	public sealed class GUILayoutOption { }

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Draw(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { GUI.Draw("[" + text + "]"); return false; }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
	}

	// There is no network: a request is finished at once and failed.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public string error => "offline";
		public override bool keepWaiting => false;
		public void Dispose() { }
	}
}

// src/ only names these namespaces in using directives; a namespace exists across assemblies only with a type in it.
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.SocialPlatforms { internal static class NamespaceMarker { } }
