// Stand-in for InfinityEngine.Localization: localized strings read through I2 Localization and localized sprites from Resources.
using I2.Loc;
using UnityEngine;

namespace InfinityEngine.Localization
{
	// Value names match UnityEngine.SystemLanguage's, as StartScreen compares them by name.
	public enum Language
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public class ISIString
	{
		readonly string _key;
		public ISIString(string key) { _key = key; }
		public static implicit operator string(ISIString s) { return s == null ? null : LocalizationManager.GetTranslation(s._key); }
		public override string ToString() { return LocalizationManager.GetTranslation(_key); }
	}

	public static class ISILocalization
	{
		public static Language CurrentLanguage { get; private set; } = Language.Unknown;
		static ISILocalization() { Host.OnReset += () => CurrentLanguage = Language.Unknown; }
		public static bool IsInitialized { get { return LocalizationManager.Sources[0].LanguageNames.Count > 0; } }

		// The chosen language also becomes I2's current language when I2 has it, so ISIString and Localize texts follow.
		public static void ChangeLanguage(Language language)
		{
			CurrentLanguage = language;
			if (LocalizationManager.Sources[0].LanguageNames.Contains(language.ToString()))
				LocalizationManager.CurrentLanguage = language.ToString();
		}

		public static Sprite GetSprite(string name)
		{
			Sprite s = Resources.Load<Sprite>(CurrentLanguage + "/" + name);
			return s != null ? s : Resources.Load<Sprite>(name);
		}
	}
}
