// Stand-in for Unity's engine: PlayerPrefs, kept in prefs.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> _data;

		static string FilePath => Path.Combine(Application.persistentDataPath, "prefs.json");

		static Dictionary<string, object> Data
		{
			get
			{
				if (_data != null) return _data;
				_data = new Dictionary<string, object>();
				try
				{
					if (File.Exists(FilePath))
						using (JsonDocument d = JsonDocument.Parse(File.ReadAllText(FilePath)))
							foreach (JsonProperty p in d.RootElement.EnumerateObject())
							{
								JsonElement v = p.Value.GetProperty("v");
								switch (p.Value.GetProperty("t").GetString())
								{
									case "i": _data[p.Name] = v.GetInt32(); break;
									case "f": _data[p.Name] = v.GetSingle(); break;
									default: _data[p.Name] = v.GetString(); break;
								}
							}
				}
				catch (Exception e) { Debug.LogWarning("[PlayerPrefs] could not read " + FilePath + ": " + e.Message); }
				return _data;
			}
		}

		public static void SetInt(string key, int value) { Data[key] = value; Save(); }
		public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
		public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }

		public static void Save()
		{
			if (_data == null) return;
			var o = new Dictionary<string, Dictionary<string, object>>();
			foreach (var kv in _data) o[kv.Key] = new Dictionary<string, object> { { "t", kv.Value is int ? "i" : kv.Value is float ? "f" : "s" }, { "v", kv.Value } };
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(o));
		}

		internal static void ClearCache() { _data = null; }
	}
}
