using System;

/// <summary>
/// The server's time (UTC) as last synchronised, moving on with the device clock since then.
/// </summary>
public static class ServerClock
{
    private static readonly DateTime _started = DateTime.UtcNow;
    private static TimeSpan _offset;

    /// <summary>
    /// Takes the time the server reported just now.
    /// </summary>
    public static void Synchronize(DateTime serverTime)
    {
        _offset = serverTime.ToUniversalTime() - DateTime.UtcNow;
    }

    public static DateTime GetTime()
    {
        return DateTime.SpecifyKind(DateTime.UtcNow + _offset, DateTimeKind.Utc);
    }

    public static DateTime GetNow() { return GetTime(); }
    public static DateTime GetCurrentTime() { return GetTime(); }
    public static DateTime Now() { return GetTime(); }
    public static DateTime UtcNow() { return GetTime(); }

    /// <summary>
    /// Seconds of server time since the program started, for short deadlines kept as float.
    /// </summary>
    public static float GetSecondsSinceStart()
    {
        return (float)(GetTime() - _started).TotalSeconds;
    }
}
