using System;
using System.Globalization;
using System.Linq;

namespace Ellemex.Recode.Encoding.PTT.Helpers
{
    /// <summary>
    /// Turns the three-letter language codes of streams (ISO 639-2) into display names and
    /// two-letter codes through the cultures .NET knows.
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// A language: its name to show and its two-letter code.
        /// </summary>
        public class Language
        {
            public string DisplayName { get; set; }
            public string Iso639Alpha2 { get; set; }
        }

        /// <summary>
        /// The language of the code; an unknown or empty code gives the code itself (or "Unknown")
        /// and no two-letter code.
        /// </summary>
        public static Language LanguageFromThreeLetterCode(string code)
        {
            if (!string.IsNullOrEmpty(code))
            {
                CultureInfo culture = CultureInfo.GetCultures(CultureTypes.NeutralCultures)
                    .FirstOrDefault(c => string.Equals(c.ThreeLetterISOLanguageName, code, StringComparison.OrdinalIgnoreCase));
                if (culture != null)
                {
                    return new Language { DisplayName = culture.DisplayName, Iso639Alpha2 = culture.TwoLetterISOLanguageName };
                }
            }
            return new Language { DisplayName = string.IsNullOrEmpty(code) ? "Unknown" : code, Iso639Alpha2 = string.Empty };
        }
    }
}
