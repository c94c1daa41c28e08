/*
 * Language picker for ten fixed languages, each a child button whose name matches the language
 * string. The constructor wires every button's click, then highlights the current language's
 * button using a lazily built static name-to-index table and a switch. All selection goes through
 * SelectLanguage. It moves a Border highlight and, only when the language actually changes, stores
 * the new language, refreshes localized text and restarts the splash scene.
 */
using Mineria.GUI;
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class LanguageSelector : UIControl
{
    /// <summary>
    /// Button whose Border is showing; null until a language is selected.
    /// </summary>
    private GameObject selectedButton;
    /// <summary>
    /// Created on the first construction where CurrentLanguage is not null, then shared by every
    /// instance.
    /// </summary>
    private static Dictionary<string, int> languageIndices;

    public LanguageSelector(GameObject a) : base("LangSelectHost", a)
    {
        // Child names must match these strings exactly. Each handler passes its own language
        // string, with the GameObject the listener reports as the button to highlight.
        MineriaExtensions.GetEventListener(base.UIObject, "Czech").onClick = new UIEventListener.VoidDelegate(this.OnCzechClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "English").onClick = new UIEventListener.VoidDelegate(this.OnEnglishClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "French").onClick = new UIEventListener.VoidDelegate(this.OnFrenchClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "German").onClick = new UIEventListener.VoidDelegate(this.OnGermanClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "Italian").onClick = new UIEventListener.VoidDelegate(this.OnItalianClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "Polish").onClick = new UIEventListener.VoidDelegate(this.OnPolishClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "Portuguese").onClick = new UIEventListener.VoidDelegate(this.OnPortugueseClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "Russian").onClick = new UIEventListener.VoidDelegate(this.OnRussianClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "Spanish").onClick = new UIEventListener.VoidDelegate(this.OnSpanishClicked);
        MineriaExtensions.GetEventListener(base.UIObject, "Turkish").onClick = new UIEventListener.VoidDelegate(this.OnTurkishClicked);
        ErrorLogger.Log(LocalizationLanguage.CurrentLanguage, new object[0]);
        string key = LocalizationLanguage.CurrentLanguage;
        // A null current language leaves no button highlighted.
        if (key != null)
        {
            int index;
            if (languageIndices == null)
            {
                languageIndices = new Dictionary<string, int>(10) {
                    { 
                        "Czech",
                        0
                    },
                    { 
                        "English",
                        1
                    },
                    { 
                        "French",
                        2
                    },
                    { 
                        "German",
                        3
                    },
                    { 
                        "Italian",
                        4
                    },
                    { 
                        "Polish",
                        5
                    },
                    { 
                        "Portuguese",
                        6
                    },
                    { 
                        "Russian",
                        7
                    },
                    { 
                        "Spanish",
                        8
                    },
                    { 
                        "Turkish",
                        9
                    }
                };
            }
            // The lookup is case-sensitive, so a value outside the ten names, such as german in
            // lower case, matches nothing and no border is shown.
            if (languageIndices.TryGetValue(key, out index))
            {
                // Example: current language German maps to 3, so the German child is highlighted.
                // Because the language already equals German, SelectLanguage restarts nothing.
                switch (index)
                {
                    case 0:
                        this.SelectLanguage(base.UIObject.GetChild("Czech"), "Czech");
                        return;

                    case 1:
                        this.SelectLanguage(base.UIObject.GetChild("English"), "English");
                        return;

                    case 2:
                        this.SelectLanguage(base.UIObject.GetChild("French"), "French");
                        return;

                    case 3:
                        this.SelectLanguage(base.UIObject.GetChild("German"), "German");
                        return;

                    case 4:
                        this.SelectLanguage(base.UIObject.GetChild("Italian"), "Italian");
                        return;

                    case 5:
                        this.SelectLanguage(base.UIObject.GetChild("Polish"), "Polish");
                        return;

                    case 6:
                        this.SelectLanguage(base.UIObject.GetChild("Portuguese"), "Portuguese");
                        return;

                    case 7:
                        this.SelectLanguage(base.UIObject.GetChild("Russian"), "Russian");
                        return;

                    case 8:
                        this.SelectLanguage(base.UIObject.GetChild("Spanish"), "Spanish");
                        return;

                    case 9:
                        this.SelectLanguage(base.UIObject.GetChild("Turkish"), "Turkish");
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Turns off the old Border before showing the new one, so at most one border is on. A null
    /// button only clears the old one. Clicking the language that is already active just re-shows
    /// its border.
    /// </summary>
    private void SelectLanguage(GameObject a, string b)
    {
        if (this.selectedButton != null)
        {
            this.selectedButton.GetChild("Border").SetActive(false);
        }
        this.selectedButton = a;
        if (this.selectedButton != null)
        {
            this.selectedButton.GetChild("Border").SetActive(true);
        }
        // string.Equals accepts null, so a null current language counts as a change. Example:
        // current German, user clicks French: German border off, French border on, language set to
        // French, text refreshed, splash scene restarted.
        if (!string.Equals(LocalizationLanguage.CurrentLanguage, b))
        {
            LocalizationLanguage.CurrentLanguage = b;
            LocalizationRefresher.Refresh(null);
            ServiceHub.Scene.SplashScene.Restart();
        }
    }

    /// <summary>
    /// One short handler per button, differing only in the language string passed on.
    /// </summary>
    private void OnCzechClicked(GameObject a)
    {
        this.SelectLanguage(a, "Czech");
    }

    private void OnEnglishClicked(GameObject a)
    {
        this.SelectLanguage(a, "English");
    }

    private void OnFrenchClicked(GameObject a)
    {
        this.SelectLanguage(a, "French");
    }

    private void OnGermanClicked(GameObject a)
    {
        this.SelectLanguage(a, "German");
    }

    private void OnItalianClicked(GameObject a)
    {
        this.SelectLanguage(a, "Italian");
    }

    private void OnPolishClicked(GameObject a)
    {
        this.SelectLanguage(a, "Polish");
    }

    private void OnPortugueseClicked(GameObject a)
    {
        this.SelectLanguage(a, "Portuguese");
    }

    private void OnRussianClicked(GameObject a)
    {
        this.SelectLanguage(a, "Russian");
    }

    private void OnSpanishClicked(GameObject a)
    {
        this.SelectLanguage(a, "Spanish");
    }

    /// <summary>
    /// Adding a language needs a child button, a handler wired in the constructor, a table entry
    /// and a switch case, all using the same name.
    /// </summary>
    private void OnTurkishClicked(GameObject a)
    {
        this.SelectLanguage(a, "Turkish");
    }
}
