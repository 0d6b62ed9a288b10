// Stand-in for I2 Localization's I2.Loc.LocalizationManager: only the members the game calls. Languages and terms are
// read from the data file shipped with the game, Resources "I2Languages" (Assets/I2/Resources/I2Languages.json):
// {"languages":["English", …], "terms":{"Term":["English text", …]}}. The chosen language is kept in PlayerPrefs.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		private const string LanguagePref = "I2 Language";
		private static List<string> languages;
		private static Dictionary<string, List<string>> terms;
		private static string currentLanguage;

		static LocalizationManager()
		{
			StubEngine.Resetting += () =>
			{
				languages = null;
				terms = null;
				currentLanguage = null;
			};
		}

		/// <summary>The language in use: the one chosen before (PlayerPrefs), else the device's, else the first.</summary>
		public static string CurrentLanguage
		{
			get
			{
				if (currentLanguage == null)
				{
					Load();
					currentLanguage = Find(PlayerPrefs.GetString(LanguagePref, string.Empty), true)
						?? Find(Application.systemLanguage.ToString(), true)
						?? languages.FirstOrDefault();
				}
				return currentLanguage;
			}
			set
			{
				Load();
				string language = Find(value, true);
				if (language == null)
					return;
				currentLanguage = language;
				PlayerPrefs.SetString(LanguagePref, language);
				Debug.Log("[i2] language " + language);
			}
		}

		/// <summary>The term's text in the current language; null for a term the file does not hold. The languages
		/// here are written left to right, so there is nothing to fix for right-to-left.</summary>
		public static string GetTermTranslation(string Term, bool FixForRTL, int maxLineLengthForRTL)
		{
			string language = CurrentLanguage;
			List<string> texts;
			if (Term == null || !terms.TryGetValue(Term, out texts))
				return null;
			int index = languages.IndexOf(language);
			return index >= 0 && index < texts.Count ? texts[index] : null;
		}

		/// <summary>True if the file holds the language; with AllowDiscartingRegion, "English (Canada)" finds "English".</summary>
		public static bool HasLanguage(string Language, bool AllowDiscartingRegion, bool Initialize)
		{
			Load();
			return Find(Language, AllowDiscartingRegion) != null;
		}

		private static string Find(string language, bool allowDiscardingRegion)
		{
			if (string.IsNullOrEmpty(language))
				return null;
			string found = languages.FirstOrDefault(name => string.Equals(name, language, System.StringComparison.OrdinalIgnoreCase));
			if (found == null && allowDiscardingRegion)
				found = languages.FirstOrDefault(name => string.Equals(WithoutRegion(name), WithoutRegion(language), System.StringComparison.OrdinalIgnoreCase));
			return found;
		}

		private static string WithoutRegion(string language)
		{
			int bracket = language.IndexOf('(');
			return (bracket < 0 ? language : language.Substring(0, bracket)).Trim();
		}

		private static void Load()
		{
			if (languages != null)
				return;
			languages = new List<string>();
			terms = new Dictionary<string, List<string>>();
			TextAsset asset = Resources.Load<TextAsset>("I2Languages");
			if (asset == null)
			{
				Debug.LogError("I2 Localization: Resources/I2Languages not found");
				return;
			}
			using (JsonDocument document = JsonDocument.Parse(asset.text))
			{
				foreach (JsonElement language in document.RootElement.GetProperty("languages").EnumerateArray())
					languages.Add(language.GetString());
				foreach (JsonProperty term in document.RootElement.GetProperty("terms").EnumerateObject())
					terms[term.Name] = term.Value.EnumerateArray().Select(text => text.GetString()).ToList();
			}
		}
	}
}
