// Stand-in for EpicPrefs: typed preferences kept in PlayerPrefs as strings; a value saved with encryption is stored
// AES-encrypted under a key derived here, bound to its name, so an entry written by hand or copied reads as missing.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EpicPrefs
{
	static string Key(string name, bool encrypt) { return (encrypt ? "EpicPrefs.e." : "EpicPrefs.") + name; }

	static Aes Cipher()
	{
		Aes aes = Aes.Create();
		aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("EpicPrefs device store"));
		return aes;
	}

	// A type letter and the value; encrypted with the name in front and a random IV before it.
	static void Write(string name, string typed, bool encrypt)
	{
		if (encrypt)
			using (Aes aes = Cipher())
			{
				byte[] iv = RandomNumberGenerator.GetBytes(16);
				typed = Convert.ToBase64String([.. iv, .. aes.EncryptCbc(Encoding.UTF8.GetBytes(name + "\n" + typed), iv)]);
			}
		PlayerPrefs.SetString(Key(name, encrypt), typed);
	}

	// The stored value if it has that type letter (and, when encrypted, decrypts to this name); otherwise null.
	static string Read(string name, char type, bool encrypt)
	{
		string s = PlayerPrefs.GetString(Key(name, encrypt), "");
		if (encrypt)
			try
			{
				byte[] raw = Convert.FromBase64String(s);
				using (Aes aes = Cipher())
					s = Encoding.UTF8.GetString(aes.DecryptCbc(raw.AsSpan(16), raw.AsSpan(0, 16)));
				s = s.StartsWith(name + "\n") ? s.Substring(name.Length + 1) : "";
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is CryptographicException) { return null; }
		return s.Length > 0 && s[0] == type ? s.Substring(1) : null;
	}

	public static string GetString(string name, bool encrypt = false) { return Read(name, 's', encrypt) ?? ""; }
	public static void SetString(string name, string value, bool encrypt = false) { Write(name, "s" + value, encrypt); }
	public static void DeleteString(string name, bool encrypt = false) { PlayerPrefs.DeleteKey(Key(name, encrypt)); }

	public static int GetInt(string name, bool encrypt = false) { return int.TryParse(Read(name, 'i', encrypt), out int v) ? v : -1; }
	public static void SetInt(string name, int value, bool encrypt = false) { Write(name, "i" + value, encrypt); }

	public static bool GetBool(string name, bool defaultValue, bool encrypt = false)
	{
		string s = Read(name, 'b', encrypt);
		return s == null ? defaultValue : s == "1";
	}
	public static void SetBool(string name, bool value, bool encrypt = false) { Write(name, value ? "b1" : "b0", encrypt); }
}
