using System;

/// <summary>
/// The addresses of the game's server: the setting GAME_SERVER_URL, then GAME_SERVER_BACKUP_URL;
/// without them the server stand-in's default on the loopback address.
/// </summary>
public static class ServerAddress
{
    public static string GetPrimary()
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        return string.IsNullOrEmpty(address) ? "ws://127.0.0.1:7870/" : address;
    }

    public static string GetBackup()
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER_BACKUP_URL");
        return string.IsNullOrEmpty(address) ? GetPrimary() : address;
    }
}
