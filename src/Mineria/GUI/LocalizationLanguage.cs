using UnityEngine;

namespace Mineria.GUI
{
    /// <summary>
    /// The language the texts are shown in, kept in PlayerPrefs; the system's language until one is chosen.
    /// </summary>
    public static class LocalizationLanguage
    {
        private const string Key = "Language";

        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString(Key, Application.systemLanguage.ToString()); }
            set { PlayerPrefs.SetString(Key, value); }
        }
    }
}
