using System;

/// <summary>
/// The addresses of the game's server: the setting GAME_SERVER_URL, then GAME_SERVER_BACKUP_URL;
/// without them the server stand-in's default on the loopback address.
/// </summary>
public static class ur
{
    public static string fmp()
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        return string.IsNullOrEmpty(address) ? "ws://127.0.0.1:7870/" : address;
    }

    public static string fmq()
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER_BACKUP_URL");
        return string.IsNullOrEmpty(address) ? fmp() : address;
    }
}
