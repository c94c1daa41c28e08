using UnityEngine;

/// <summary>
/// Writes the saved settings out at once, before another player's data replaces them.
/// </summary>
public static class SavedSettings
{
    public static void Flush()
    {
        PlayerPrefs.Save();
    }
}
