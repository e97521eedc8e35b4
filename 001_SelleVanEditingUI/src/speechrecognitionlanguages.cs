/*
 * Supplies the language choices for the speech dialog as new lists on every call, so callers may
 * bind or modify them without affecting one another. The subtitle list is the translation list
 * with one extra leading entry.
 */
using System.Collections.Generic;
using MigratedResString = SelleVan.NVResources.Strings;

namespace SelleVan.EditingUI
{
    public static class SpeechRecognitionLanguages
    {
        /// <summary>
        /// Returns the automatic-detection entry, whose name comes from localized resources and
        /// whose code is "auto", followed by every translation language. English is therefore at
        /// index 5 here and at index 4 in the translation list.
        /// </summary>
        public static List<SpeechLanguageOption> GetSubtitleLanguages()
        {
            var list = new List<SpeechLanguageOption>
            {
                new SpeechLanguageOption { DisplayName = MigratedResString.GetString("EditingUI.SpeechRecognitionLanguageAuto"), Code = "auto" }
            };
            list.AddRange(GetTranslateLanguages());
            return list;
        }

        public static List<SpeechLanguageOption> GetTranslateLanguages()
        {
            // Twenty-one languages, each named in its own language rather than through resources,
            // with codes in language-region form such as de-DE. The dialog matches on the code,
            // not the display name, when it preselects en-US.
            return new List<SpeechLanguageOption>
            {
                new SpeechLanguageOption { DisplayName = "Česky",      Code = "cs-CZ" },
                new SpeechLanguageOption { DisplayName = "Dansk",     Code = "da-DK" },
                new SpeechLanguageOption { DisplayName = "Deutsch",   Code = "de-DE" },
                new SpeechLanguageOption { DisplayName = "Ελληνικά",  Code = "el-GR" },
                new SpeechLanguageOption { DisplayName = "English",   Code = "en-US" },
                new SpeechLanguageOption { DisplayName = "Español",   Code = "es-ES" },
                new SpeechLanguageOption { DisplayName = "Français",  Code = "fr-FR" },
                new SpeechLanguageOption { DisplayName = "Italiano",  Code = "it-IT" },
                new SpeechLanguageOption { DisplayName = "Magyar",    Code = "hu-HU" },
                new SpeechLanguageOption { DisplayName = "Norsk",     Code = "no-NO" },
                new SpeechLanguageOption { DisplayName = "Nederlands", Code = "nl-NL" },
                new SpeechLanguageOption { DisplayName = "Polski",    Code = "pl-PL" },
                new SpeechLanguageOption { DisplayName = "Português", Code = "pt-PT" },
                new SpeechLanguageOption { DisplayName = "Русский",   Code = "ru-RU" },
                new SpeechLanguageOption { DisplayName = "Suomalainen", Code = "fi-FI" },
                new SpeechLanguageOption { DisplayName = "Svenska",   Code = "sv-SE" },
                new SpeechLanguageOption { DisplayName = "Türkçe",    Code = "tr-TR" },
                new SpeechLanguageOption { DisplayName = "日本語",     Code = "ja-JP" },
                new SpeechLanguageOption { DisplayName = "한국어",      Code = "ko-KR" },
                new SpeechLanguageOption { DisplayName = "ภาษาไทย",      Code = "th-TH" },
                new SpeechLanguageOption { DisplayName = "中文",        Code = "zh-CN" },
            };
        }
    }
}
