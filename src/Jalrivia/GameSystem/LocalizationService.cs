using System.Text;
using Jalrivia.GameSystem.UI;
using Jalrivia.Shared.Base;
using Jalrivia.Shared.DataAccess.Services;
using Jalrivia.Shared.Utilities;

namespace Jalrivia.GameSystem
{
    /// <summary>
    /// The player's language: one of the entries given to Init (the first by default), by code.
    /// LoadLanguage reads the localization table "&lt;prefix&gt;-&lt;code&gt;" through the data cache
    /// into Localization; a change of language loads the last table again.
    /// </summary>
    public class LocalizationService : BaseMonoBehaviour
    {
        public ObservableValue<string> CurrentLanguage = new ObservableValue<string>();
        public CacheService CacheService;

        private LanguageEntry[] languages;
        private string loadedPrefix;

        public void Init(LanguageEntry[] entries)
        {
            languages = entries;
            CurrentLanguage.Value = entries[0].Code;
            CurrentLanguage.Connect((string code) => { if (loadedPrefix != null) LoadLanguage(loadedPrefix); });
        }

        public string CurrentLanguageCode()
        {
            return CurrentLanguage.Value;
        }

        /// <summary>
        /// "zh_cn" gives "zh".
        /// </summary>
        public string Get2LetterISOCodeFromCurrentLanguage()
        {
            return CurrentLanguage.Value.Substring(0, 2);
        }

        public void LoadLanguage(string prefix)
        {
            loadedPrefix = prefix;
            string name = prefix + "-" + CurrentLanguage.Value.ToLower();
            string text = CacheService != null ? CacheService.Load(name) : null;
            if (text == null)
            {
                D.Warn("No localization table " + name);
                return;
            }
            Jalrivia.Shared.Localization.Localization.LoadCSV(Encoding.UTF8.GetBytes(text), false);
        }
    }
}
