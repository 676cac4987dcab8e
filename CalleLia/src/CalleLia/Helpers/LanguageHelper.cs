/*
 * Turns a language key into its localized display text from the TextToUI resources.
 */
namespace CalleLia.Helpers
{
    using CalleLia.Resources;
    public class LanguageHelper
    {
        /// <summary>
        /// Key "cs" maps to the resource member named cz. Matching is exact and case-sensitive, so
        /// "EN", "en-US" or null all throw ArgumentException.
        /// </summary>
        public static string LanguageToStr(string languageKey)
        {
            if (languageKey == "en") { return TextToUI.en; }
            if (languageKey == "cs") { return TextToUI.cz; }
            if (languageKey == "es") { return TextToUI.es; }
            if (languageKey == "de") { return TextToUI.de; }
            if (languageKey == "pl") { return TextToUI.pl; }
            if (languageKey == "fr") { return TextToUI.fr; }
            if (languageKey == "hu") { return TextToUI.hu; }
            if (languageKey == "zh") { return TextToUI.zh; }
            if (languageKey == "it") { return TextToUI.it; }
            throw new System.ArgumentException("Unknown language key: " + languageKey, nameof(languageKey));
        }
    }
}
