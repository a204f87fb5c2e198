namespace Jalrivia.GameSystem.UI
{
    /// <summary>
    /// A language the game offers: its code (the suffix of its localization files) and its name
    /// written in that language.
    /// </summary>
    public class LanguageEntry
    {
        public string Code;
        public string Name;
    }
}
