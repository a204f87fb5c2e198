/*
 * Lists the selectable UI languages as pairs of a code and a native display name. Each call builds
 * a new array of thirteen entries, so a caller may change it without affecting other callers.
 */
namespace Jalrivia.GameSystem.UI
{
    public class Languages
    {
		public static LanguageEntry[] GetLanguageEntries()
		{
			var allLanguages = new LanguageEntry[] {
				new LanguageEntry() { Code = "en", Name = "English" },
				new LanguageEntry() { Code = "fr", Name = "Français" },
				new LanguageEntry() { Code = "de", Name = "Deutsche" },
				new LanguageEntry() { Code = "it", Name = "Italiano" },
				new LanguageEntry() { Code = "es", Name = "Español" },
				new LanguageEntry() { Code = "pt", Name = "Português" },
				new LanguageEntry() { Code = "ja", Name = "日本語" },
				new LanguageEntry() { Code = "ko", Name = "한국어" },
				new LanguageEntry() { Code = "zh_cn", Name = "简体中文" },
				new LanguageEntry() { Code = "zh_tw", Name = "繁體中文" },
				new LanguageEntry() { Code = "tr", Name = "Türk" },
				new LanguageEntry() { Code = "ru", Name = "Русский" },
			    new LanguageEntry() { Code = "ar", Name = "العربية" },
			};

			return allLanguages;
		}
    }
}
