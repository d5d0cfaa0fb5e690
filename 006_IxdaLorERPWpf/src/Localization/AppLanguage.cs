/*
 * Stores the language in Settings.Default.Language; any saved value other than "en" selects
 * Arabic. Toggle writes the other language, saves it and applies it, which makes TranslationSource
 * refresh its bindings.
 */
using System.Globalization;
using IxdaLor.ERP.Wpf.Properties;

namespace IxdaLor.ERP.Wpf.Localization
{
    /// <summary>The user's interface language (Arabic or English), kept in the user settings.</summary>
    public static class AppLanguage
    {
        public static bool IsEnglish => TranslationSource.Instance.Culture.TwoLetterISOLanguageName == "en";

        public static void ApplySaved() =>
            TranslationSource.Instance.Culture = CultureInfo.GetCultureInfo(Settings.Default.Language == "en" ? "en" : "ar");

        public static void Toggle()
        {
            Settings.Default.Language = IsEnglish ? "ar" : "en";
            Settings.Default.Save();
            ApplySaved();
        }
    }
}
