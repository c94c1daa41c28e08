/*
 * Holds one language's localized entries as a shared, lazily loaded instance and merges their
 * texts into the global Localization.dictionary. Reading Current fills the static instance from
 * ScreenInfo.jim on first use. Assigning a non-null value replaces it and passes it to
 * ScreenInfo.jij. Every assignment then runs ApplyOverrides.
 */
using System.Collections.Generic;

public sealed class AchievementList
{
    [Column("A")]
    public string languageCode;

    [Column("B")]
    public LocalizedEntry[] entries;

    [Exposed]
    private static AchievementList instance;

    public AchievementList()
    {
    }

    [Exposed]
    public static AchievementList Current
    {
        get
        {
            if (AchievementList.instance == null)
            {
                AchievementList.instance = ScreenInfo.jim<AchievementList>(MessageFactory.LookupString(1648980122));
            }
            return AchievementList.instance;
        }
        set
        {
            if (value != null)
            {
                AchievementList.instance = value;
                ScreenInfo.jij<AchievementList>(AchievementList.instance, MessageFactory.LookupString(1648980122));
            }
            // Runs even when the assigned value is null, so the texts of an already loaded
            // instance are merged again.
            AchievementList.ApplyOverrides();
        }
    }

    public static void ApplyOverrides()
    {
        if (AchievementList.instance != null)
        {
            Dictionary<string, string[]> dictionary = global::Localization.dictionary;
            for (int i = 0; i < AchievementList.instance.entries.Length; i++)
            {
                string[] array;
                if (dictionary.TryGetValue(AchievementList.instance.entries[i].Key, out array))
                {
                    // Overwrites the stored array in place and stops at the shorter of the two
                    // lengths: with 3 stored texts and 2 entry texts, indices 0 and 1 change and
                    // index 2 keeps its old text.
                    for (int j = 0; j < array.Length && j < AchievementList.instance.entries[i].Texts.Length; j++)
                    {
                        array[j] = AchievementList.instance.entries[i].Texts[j];
                    }
                }
                else
                {
                    // Stores the entry's own Texts array, not a copy, so later overrides for this
                    // key write into that array.
                    dictionary.Add(AchievementList.instance.entries[i].Key, AchievementList.instance.entries[i].Texts);
                }
            }
        }
    }
}
