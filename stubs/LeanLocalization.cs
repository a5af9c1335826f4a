// Stand-in for the Lean Localization library the scripts were written with. It does the real work: it
// holds each language's phrases (read from the game's phrase files, one "key = text" line a phrase),
// answers the current language's translation of a phrase key, and reports a change of language.
using System;
using System.Collections.Generic;

namespace Lean
{
    public class LeanTranslation
    {
        public string Text;
    }

    public static class LeanLocalization
    {
        private static readonly Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();
        private static string currentLanguage;

        public static event Action OnLocalizationChanged;

        static LeanLocalization()
        {
            UnityEngine.Engine.ResetWork += () =>
            {
                languages.Clear();
                currentLanguage = null;
                OnLocalizationChanged = null;
            };
        }

        public static string CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                currentLanguage = value;
                OnLocalizationChanged?.Invoke();
            }
        }

        /// <summary>Reads a language's phrases: one "key = text" a line.</summary>
        public static void LoadLanguage(string language, string phrases)
        {
            var table = new Dictionary<string, string>();
            foreach (var line in phrases.Split('\n'))
            {
                int at = line.IndexOf(" = ", StringComparison.Ordinal);
                if (at > 0) table[line.Substring(0, at).Trim()] = line.Substring(at + 3).TrimEnd('\r').Replace("\\n", "\n");
            }
            languages[language] = table;
            OnLocalizationChanged?.Invoke();
        }

        /// <summary>The current language's phrase for a key, or null when it has none.</summary>
        public static LeanTranslation GetTranslation(string name)
        {
            if (name == null || currentLanguage == null || !languages.TryGetValue(currentLanguage, out var table)) return null;
            return table.TryGetValue(name, out var text) ? new LeanTranslation { Text = text } : null;
        }
    }
}
