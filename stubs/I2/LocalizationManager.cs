// Stand-in for I2 Localization: the term sources (read from the I2Languages CSV) and the translation lookup.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public class TermData
	{
		public string Term;
		public string[] Languages;
	}

	public class LanguageSource
	{
		public List<string> LanguageNames = new List<string>();
		public List<string> LanguageCodes = new List<string>();
		public List<TermData> mTerms = new List<TermData>();
		Dictionary<string, TermData> _dict = new Dictionary<string, TermData>();

		public TermData GetTermData(string term)
		{
			TermData t;
			return term != null && _dict.TryGetValue(term, out t) ? t : null;
		}

		public TermData AddTerm(string term)
		{
			TermData t = GetTermData(term);
			if (t != null) return t;
			t = new TermData { Term = term, Languages = new string[LanguageNames.Count] };
			mTerms.Add(t);
			_dict[term] = t;
			return t;
		}

		public void ImportCSV(string text)
		{
			List<List<string>> rows = ParseCSV(text);
			if (rows.Count == 0) return;
			for (int i = 1; i < rows[0].Count; i++)
			{
				string h = rows[0][i];
				int b = h.IndexOf(" [");
				LanguageNames.Add((b >= 0 ? h.Substring(0, b) : h).Trim());
				LanguageCodes.Add(b >= 0 ? h.Substring(b + 2).TrimEnd(']', ' ') : "");
			}
			for (int r = 1; r < rows.Count; r++)
			{
				List<string> row = rows[r];
				if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
				TermData t = AddTerm(row[0]);
				for (int i = 0; i < t.Languages.Length; i++)
					t.Languages[i] = i + 1 < row.Count && row[i + 1].Length > 0 ? row[i + 1] : null;
			}
		}

		static List<List<string>> ParseCSV(string s)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var cell = new StringBuilder();
			bool quoted = false, any = false;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (quoted)
				{
					if (c != '"') cell.Append(c);
					else if (i + 1 < s.Length && s[i + 1] == '"') { cell.Append('"'); i++; }
					else quoted = false;
				}
				else if (c == '"') { quoted = true; any = true; }
				else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); any = true; }
				else if (c == '\r' || c == '\n')
				{
					if (c == '\r' && i + 1 < s.Length && s[i + 1] == '\n') i++;
					if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
					row = new List<string>(); cell.Clear(); any = false;
				}
				else { cell.Append(c); any = true; }
			}
			if (any || cell.Length > 0) { row.Add(cell.ToString()); rows.Add(row); }
			return rows;
		}
	}

	public static class LocalizationManager
	{
		static List<LanguageSource> _sources;
		static string _language, _code;

		public delegate void OnLocalizeCallback();
		public static event OnLocalizeCallback OnLocalizeEvent;

		static LocalizationManager() { Host.OnReset += () => { _sources = null; OnLocalizeEvent = null; }; }

		public static List<LanguageSource> Sources { get { Init(); return _sources; } }

		static void Init()
		{
			if (_sources != null) return;
			_sources = new List<LanguageSource>();
			var src = new LanguageSource();
			TextAsset csv = Resources.Load<TextAsset>("I2Languages");
			if (csv != null) src.ImportCSV(csv.text);
			else Debug.LogWarning("[I2] Resources/I2Languages not found");
			_sources.Add(src);
			if (src.LanguageNames.Count == 0) return;
			int i = src.LanguageNames.IndexOf(Application.systemLanguage.ToString());
			if (i < 0) i = 0;
			_language = src.LanguageNames[i];
			_code = src.LanguageCodes[i];
		}

		public static string CurrentLanguage
		{
			get { Init(); return _language; }
			// The chosen language is not saved, unlike I2, which stores it in its persistent
			// settings and reads it back on the next start.
			set
			{
				Init();
				LanguageSource s = _sources[0];
				int i = s.LanguageNames.IndexOf(value);
				if (i < 0) i = s.LanguageCodes.IndexOf(value);
				if (i < 0) { Debug.LogWarning("[I2] Unknown language: " + value); return; }
				if (_language == s.LanguageNames[i]) return;
				_language = s.LanguageNames[i];
				_code = s.LanguageCodes[i];
				if (OnLocalizeEvent != null) OnLocalizeEvent();
			}
		}

		/// <summary>
		/// Only Term and overrideLanguage are read. Text is never fixed for right-to-left scripts
		/// whatever FixForRTL says, and applyParameters replaces no parameters, where I2 does both.
		/// </summary>
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			Init();
			string lang = overrideLanguage ?? _language;
			foreach (LanguageSource s in _sources)
			{
				TermData t = s.GetTermData(Term);
				if (t == null) continue;
				int i = lang == null ? -1 : s.LanguageNames.IndexOf(lang);
				if (i < 0 && lang != null) i = s.LanguageCodes.IndexOf(lang);
				if (i >= 0 && i < t.Languages.Length && !string.IsNullOrEmpty(t.Languages[i])) return t.Languages[i];
				foreach (string text in t.Languages)
					if (!string.IsNullOrEmpty(text)) return text;
				return "";
			}
			return null;
		}
	}
}
