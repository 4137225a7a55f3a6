// Stand-in for EpicPrefs: typed preferences kept in PlayerPrefs (the encrypt flag only selects a separate key prefix; nothing is encrypted).
using UnityEngine;

public static class EpicPrefs
{
	static string Key(string name, bool encrypt) { return (encrypt ? "EpicPrefs.e." : "EpicPrefs.") + name; }

	public static string GetString(string name, bool encrypt = false) { return PlayerPrefs.GetString(Key(name, encrypt), ""); }
	public static void SetString(string name, string value, bool encrypt = false) { PlayerPrefs.SetString(Key(name, encrypt), value); }
	public static void DeleteString(string name, bool encrypt = false) { PlayerPrefs.DeleteKey(Key(name, encrypt)); }

	public static int GetInt(string name, bool encrypt = false) { return PlayerPrefs.GetInt(Key(name, encrypt), -1); }
	public static void SetInt(string name, int value, bool encrypt = false) { PlayerPrefs.SetInt(Key(name, encrypt), value); }

	public static bool GetBool(string name, bool defaultValue, bool encrypt = false)
	{
		string k = Key(name, encrypt);
		return PlayerPrefs.HasKey(k) ? PlayerPrefs.GetInt(k, 0) != 0 : defaultValue;
	}
	public static void SetBool(string name, bool value, bool encrypt = false) { PlayerPrefs.SetInt(Key(name, encrypt), value ? 1 : 0); }
}
