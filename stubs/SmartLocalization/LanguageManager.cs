// Replacement for SmartLocalization's LanguageManager and SmartCultureInfo. The languages are
// the lines "code|English name" of Resources/Localization/languages.txt; a language's texts are
// the lines "key=value" of Resources/Localization/<code>.txt.
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode, englishName;
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    /// <summary>
    /// This is a plain object made on the first call to Instance, with no GameObject behind it.
    /// SmartLocalization's LanguageManager is a MonoBehaviour that lives on a GameObject of its
    /// own.
    /// </summary>
    public class LanguageManager
    {
        static LanguageManager instance;
        List<SmartCultureInfo> languages = new List<SmartCultureInfo>();
        Dictionary<string, string> texts = new Dictionary<string, string>();
        public SmartCultureInfo CurrentlyLoadedCulture;
        public event ChangeLanguageEventHandler OnChangeLanguage;

        public static bool HasInstance { get { return instance != null; } }
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    foreach (string[] line in Lines("languages", '|'))
                        instance.languages.Add(new SmartCultureInfo { languageCode = line[0], englishName = line[1] });
                }
                return instance;
            }
        }

        static List<string[]> Lines(string file, char separator)
        {
            List<string[]> lines = new List<string[]>();
            TextAsset asset = Resources.Load<TextAsset>("Localization/" + file);
            if (asset != null)
                foreach (string line in asset.text.Split('\n'))
                    if (line.IndexOf(separator) > 0) lines.Add(line.TrimEnd('\r').Split(new[] { separator }, 2));
            return lines;
        }

        public List<SmartCultureInfo> GetSupportedLanguages() { return languages; }

        public SmartCultureInfo GetSupportedSystemLanguage()
        {
            return languages.Find(l => l.englishName == Application.systemLanguage.ToString());
        }

        public void ChangeLanguage(string languageCode)
        {
            SmartCultureInfo culture = languages.Find(l => l.languageCode == languageCode);
            if (culture == null) return;
            texts.Clear();
            foreach (string[] line in Lines(languageCode, '=')) texts[line[0]] = line[1];
            CurrentlyLoadedCulture = culture;
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        public string GetTextValue(string key)
        {
            string value;
            return texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
