/*
 * Loads every *.txt file under StreamingAssets/Localization once, on the first read of Instance,
 * and keeps each file as a key-to-text dictionary, in file-name order. The selected index comes
 * from PlayerPrefs and is wrapped into range. GetText looks a key up in the selected dictionary
 * and falls back to the key itself. UILocalization components register here, and setting
 * SelectedLocalization makes every registered one refresh its Text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace ZaldeTra.Localization
{
    /// <summary>
    /// The language files under StreamingAssets/Localization (one "key=text" a line, a file a language,
    /// in name order) and the selected one, remembered in PlayerPrefs "SelectedLocalization".
    /// </summary>
    public class LocalizationService
    {
        private static LocalizationService instance;

        private readonly List<Dictionary<string, string>> localizations = new List<Dictionary<string, string>>();
        private readonly List<UILocalization> texts = new List<UILocalization>();
        private int selectedLocalization;

        public static LocalizationService Instance
        {
            get
            {
                // The instance is created on the first access. Its constructor reads the files, so
                // that first call does all the disk work.
                if (instance == null)
                {
                    instance = new LocalizationService();
                }
                return instance;
            }
        }

        private LocalizationService()
        {
            string folder = Path.Combine(Application.streamingAssetsPath, "Localization");
            if (Directory.Exists(folder))
            {
                // Sorting by path fixes which index each language gets: the file that sorts first
                // is index 0.
                foreach (string file in Directory.GetFiles(folder, "*.txt").OrderBy(name => name))
                {
                    var localization = new Dictionary<string, string>();
                    foreach (string line in File.ReadAllLines(file))
                    {
                        // Only the first '=' splits a line, so the text may itself contain '='. A
                        // line with no '=', or one that starts with '=' (an empty key), is
                        // skipped. A later duplicate key overwrites an earlier one in the same
                        // file.
                        int separator = line.IndexOf('=');
                        if (separator > 0)
                        {
                            localization[line.Substring(0, separator)] = line.Substring(separator + 1);
                        }
                    }
                    localizations.Add(localization);
                }
            }
            // Wrapping keeps a saved index usable when files change: with 2 files, a saved 3
            // becomes 1.
            selectedLocalization = Wrap(PlayerPrefs.GetInt("SelectedLocalization", 0));
        }

        public int GetLocalizationsAmount()
        {
            // With no files this returns -1 rather than 0.
            return localizations.Count == 0 ? -1 : localizations.Count;
        }

        public int SelectedLocalization
        {
            get { return selectedLocalization; }
            set
            {
                selectedLocalization = Wrap(value);
                // The loop runs over a copy, so a text that registers or unregisters while
                // refreshing does not break it. Destroyed components compare equal to null and are
                // skipped.
                foreach (UILocalization text in texts.ToArray())
                {
                    if (text != null)
                    {
                        text.OnChangeLocalization();
                    }
                }
            }
        }

        public string GetText(string key)
        {
            string text;
            // With no files loaded, or with a missing key, the key itself is returned:
            // GetText("UI/Menu/Play") then gives "UI/Menu/Play".
            if (localizations.Count > 0 && localizations[selectedLocalization].TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        internal void Register(UILocalization text)
        {
            // Duplicates are ignored, because both Awake and the Key setter register the same
            // component.
            if (!texts.Contains(text))
            {
                texts.Add(text);
            }
        }

        internal void Unregister(UILocalization text)
        {
            texts.Remove(text);
        }

        private int Wrap(int index)
        {
            int count = localizations.Count;
            // The double modulo also handles negative steps. With 3 files, -1 gives ((-1 % 3) + 3)
            // % 3 = 2, so stepping left from the first language reaches the last. A count of 0
            // returns 0 and never divides.
            return count == 0 ? 0 : ((index % count) + count) % count;
        }
    }
}
