/*
 * Picks the active language at startup from PlayerPrefs and falls back to English, pushes its
 * culture code to SmartLocalization's LanguageManager, and on a user change also saves the choice,
 * reports it to analytics and raises LanguageChangedEvent.
 */
using System;
using SmartLocalization;
using UnityEngine;

namespace Welnora.Rush
{
    /// <summary>
    /// Keeps the chosen language (saved in PlayerPrefs) and switches the SmartLocalization texts.
    /// </summary>
    public static class RushLangManager
    {
        private const string LanguageKey = "Language";
        private const Language DefaultLanguage = Language.English;

        /// <summary>
        /// Starting with an empty delegate means raising the event needs no null check.
        /// </summary>
        public static event Action LanguageChangedEvent = () => { };

        public static Language CurrentLanguage { get; private set; }

        /// <summary>
        /// Languages written in a non-Latin script.
        /// </summary>
        public static bool IsNotLatino
        {
            get
            {
                switch (CurrentLanguage)
                {
                    case Language.Korean:
                    case Language.Chinese:
                    case Language.Thai:
                    case Language.Russian:
                    case Language.Bulgarian:
                    case Language.Ukrainian:
                    case Language.Japanese:
                    case Language.Armenian:
                        return true;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Hands the language manager to LanguageTexts and applies the saved language, or English.
        /// </summary>
        public static void Init()
        {
            // LanguageTexts must have the manager before the first language is applied, so it is
            // assigned first.
            LanguageTexts.languageManager = LanguageManager.Instance;

            Language language;
            // A missing key reads as "English"; a saved string that does not parse to a Language
            // also falls back to English.
            if (!Enum.TryParse(PlayerPrefs.GetString(LanguageKey, DefaultLanguage.ToString()), out language))
            {
                language = DefaultLanguage;
            }
            SetLanguage(language);
        }

        public static void ChangeLanguage(Language language)
        {
            // The language is applied before the event is raised, so listeners already see the new
            // CurrentLanguage and texts.
            SetLanguage(language);
            PlayerPrefs.SetString(LanguageKey, language.ToString());
            RushAnalytics.Instance.TrackLanguageChange(GetLanguageCode(language));
            LanguageChangedEvent();
        }

        /// <summary>
        /// Only applies the language: it does not save, track or raise events, which is why Init
        /// can use it at startup without counting a change.
        /// </summary>
        private static void SetLanguage(Language language)
        {
            CurrentLanguage = language;
            LanguageManager.Instance.ChangeLanguage(GetLanguageCode(language));
        }

        /// <summary>
        /// The culture code of the language's text file (Resources/Languages/[code]).
        /// </summary>
        public static string GetLanguageCode(Language language)
        {
            switch (language)
            {
                case Language.Spanish: return "es";
                case Language.Korean: return "ko";
                case Language.Chinese: return "zh-CHS";
                case Language.French: return "fr";
                case Language.German: return "de";
                case Language.Italian: return "it";
                case Language.Portuguese: return "pt";
                case Language.PortugueseBr: return "pt-BR";
                case Language.Armenian: return "hy";
                case Language.Danish: return "da";
                case Language.Thai: return "th";
                case Language.Russian: return "ru";
                case Language.Bulgarian: return "bg";
                case Language.Ukrainian: return "uk";
                case Language.Turkish: return "tr";
                case Language.Japanese: return "ja";
                // English and any language without a case above map to "en".
                default: return "en";
            }
        }
    }
}
