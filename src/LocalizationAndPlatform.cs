/*
 * Chooses the display language and platform once, when the persistent singleton wakes. It then
 * loads that language's JSON resource of key/value pairs into a dictionary, and LocalizedString
 * reads from that dictionary. The language comes from Steam's game language when SteamManager is
 * initialized, otherwise from the system language, and anything unrecognised falls back to
 * english. Awake calls LoadLocalizationStrings itself, so lookups depend on that load having found
 * its file.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;

namespace DalviBex.Joggernauts
{
    /// <summary>
    /// Serializable so JsonUtility can fill it from entries shaped like {"key": ..., "value": ...}.
    /// </summary>
    [System.Serializable]
    public class LocalizationDataString
    {
        public string key;
        public string value;
    }

    [System.Serializable]
    public class LocalizationData
    {
        /// <summary>
        /// Matches a JSON root of the form {"strings": [...]}, which is what JsonUtility.FromJson
        /// expects here.
        /// </summary>
        public LocalizationDataString[] strings;
    }

    public class LocalizationAndPlatform : PersistentSingleton<LocalizationAndPlatform>
    {
        public Localization displayedLocalization = Localization.english;
        public Platform displayedPlatform = Platform.pc;

        private LocalizationData _localizedStringData;
        private Dictionary<string, string> _localizedStrings;

        protected override void Awake()
        {
            base.Awake();
            // Only the object that holds the singleton instance goes on; any other copy returns
            // before renaming itself or loading strings.
            if (this != _instance)
            {
                return;
            }

            gameObject.name = "LocalizationAndPlatform";

            if (SteamManager.Initialized)
            {
                // Steam reports the language as a lowercase English name, so only these four exact
                // strings select a non-english localization.
                string language = Steamworks.SteamApps.GetCurrentGameLanguage();
                if (language == "french")
                {
					displayedLocalization = Localization.french;
                }
                else if (language == "italian")
                {
					displayedLocalization = Localization.italian;
                }
                else if (language == "german")
                {
					displayedLocalization = Localization.german;
                }
                else if (language == "spanish")
                {
					displayedLocalization = Localization.spanish;
                }
                else
                {
					displayedLocalization = Localization.english;
                }
            }
			else if (Application.systemLanguage == SystemLanguage.French)
			{
				displayedLocalization = Localization.french;
			}
			else if (Application.systemLanguage == SystemLanguage.Italian)
			{
				displayedLocalization = Localization.italian;
			}
			else if (Application.systemLanguage == SystemLanguage.German)
			{
				displayedLocalization = Localization.german;
			}
			else if (Application.systemLanguage == SystemLanguage.Spanish)
			{
				displayedLocalization = Localization.spanish;
			}
			else
			{
				displayedLocalization = Localization.english;
			}

			// The platform comes only from the runtime, so the serialized default is always
			// overwritten here.
			if (Application.platform == RuntimePlatform.Switch)
            {
                displayedPlatform = Platform.nintendoSwitch;
            }
            else
            {
                displayedPlatform = Platform.pc;
            }

            LoadLocalizationStrings();
        }

		public void LoadLocalizationStrings()
		{
			// The enum name becomes the resource path, e.g. french loads Localization/french from
			// a Resources folder.
			string filePath = "Localization/" + displayedLocalization.ToString();
			TextAsset jsonFile = Resources.Load<TextAsset>(filePath);

			// Without a file, the earlier dictionary is left as it was.
			if (jsonFile == null) {
				Debug.LogError("Missing JSON file for localization: " + displayedLocalization + " in LoadLocalizationStrings()");
				return;
			}

			_localizedStringData = JsonUtility.FromJson<LocalizationData>(jsonFile.text);
			// A fresh dictionary replaces the old one, so calling this again after changing
			// displayedLocalization switches the language.
			_localizedStrings = new Dictionary<string, string>();

			foreach (LocalizationDataString data in _localizedStringData.strings) 
			{
				// Dictionary.Add throws on a repeated key, which stops the load partway through
				// the list.
				_localizedStrings.Add(data.key, data.value);
			}
		}

        public string LocalizedString(string key)
        {
            // A missing key is logged and returns null rather than throwing, so callers must check
            // for null.
            if (!_localizedStrings.ContainsKey(key))
            {
                Debug.LogError("Key '" + key + "' not found in LocalizedString()");
                return null;
            }

            return _localizedStrings[key];
        }
    }
}
