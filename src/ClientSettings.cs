using System;
using UnityEngine;

/// <summary>
/// The client's own settings and facts about this build.
/// </summary>
public static class ClientSettings
{
    /// <summary>The continent code and faction that the first session reply suggested.</summary>
    public static string SuggestedContinent;
    public static int SuggestedFaction;

    /// <summary>The code that the last game data reply came with.</summary>
    public static int GameDataCode;

    /// <summary>The build whose game data tables the client holds.</summary>
    public static string LocalVersion;

    /// <summary>The version of this build of the client.</summary>
    public static string BuildVersion
    {
        get { return typeof(ClientSettings).Assembly.GetName().Version.ToString(3); }
    }

    /// <summary>The platform the client runs on.</summary>
    public static long Platform
    {
        get { return (long)Environment.OSVersion.Platform; }
    }

    /// <summary>Whether the tables held were loaded by this build, so their versions may be sent.</summary>
    public static bool IsVersionValid
    {
        get { return LocalVersion == BuildVersion; }
    }

    /// <summary>The key the server gave this device's account, kept in PlayerPrefs.</summary>
    public static string DeviceKey
    {
        get { return PlayerPrefs.GetString("DeviceKey"); }
        set { PlayerPrefs.SetString("DeviceKey", value); }
    }

    /// <summary>The language the texts show in.</summary>
    public static string TranslationLanguage
    {
        get { return Mineria.GUI.LocalizationLanguage.CurrentLanguage; }
    }

    /// <summary>The battery saving option chosen (0 off, 1, 2), kept in PlayerPrefs.</summary>
    public static int BatteryOption
    {
        get { return PlayerPrefs.GetInt("BatteryOption"); }
        set { PlayerPrefs.SetInt("BatteryOption", value); }
    }

    /// <summary>Writes the settings just stored (the game's settings among them) to the device.</summary>
    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
