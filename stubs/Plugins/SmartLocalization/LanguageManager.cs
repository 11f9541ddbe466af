// Replacement for SmartLocalization's LanguageManager: texts of one language read from Resources/Languages/<code> (a flat JSON object of key -> text).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private const string DefaultLanguage = "en";

        private static LanguageManager _instance;

        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>
        /// Created on first use with the default language loaded.
        /// </summary>
        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LanguageManager();
                    _instance.ChangeLanguage(DefaultLanguage);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Keeps the current language when no file exists for the code.
        /// </summary>
        public void ChangeLanguage(string languageCode)
        {
            TextAsset file = Resources.Load("Languages/" + languageCode) as TextAsset;
            if (file == null)
            {
                Debug.LogError("LanguageManager: no language file for '" + languageCode + "'");
                return;
            }
            _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(file.text);
        }

        /// <summary>
        /// Null for an unknown key.
        /// </summary>
        public string GetTextValue(string key)
        {
            string text;
            if (_texts.TryGetValue(key, out text))
            {
                return text;
            }
            Debug.LogError("LanguageManager: no text for key '" + key + "'");
            return null;
        }
    }
}
