// Part of the stand-in for the NGUI kit: Localization. No language data is written; a key with no text reads as itself.
using System.Collections.Generic;

public static class Localization
{
    // Key to texts, one per language; the first language is the one shown.
    public static Dictionary<string, string[]> dictionary { get; set; } = new Dictionary<string, string[]>();

    public static string Get(string key) =>
        key != null && dictionary.TryGetValue(key, out string[] texts) && texts.Length > 0 && texts[0] != null ? texts[0] : key;

    public static string Format(string key, params object[] parameters) => string.Format(Get(key), parameters);
}
