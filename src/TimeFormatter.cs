using System;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Writes durations for labels and fills localized format strings.
/// </summary>
public static class TimeFormatter
{
    /// <summary>
    /// Default: "1d 02:03:04" (days only when there are any); HMS: "26:03:04"; Full and Unitized: every unit
    /// that is not zero, "1d 2h 3m 4s"; Short and xrt: the two largest, "1d 2h"; ShortTimeLeft: the largest, "1d";
    /// Hour: hours, "1.5h".
    /// </summary>
    public enum FormatKind
    {
        Default,
        HMS,
        Full,
        Unitized,
        Short,
        xrt,
        ShortTimeLeft,
        Hour
    }

    private static readonly Regex Address = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

    /// <summary>
    /// Negative spans are clamped to zero, so a passed deadline shows "00:00:00" or "0s", never a
    /// minus sign.
    /// </summary>
    public static string Format(TimeSpan time, FormatKind kind = FormatKind.Default)
    {
        if (time < TimeSpan.Zero)
            time = TimeSpan.Zero;
        switch (kind)
        {
            case FormatKind.HMS:
                // Casting TotalHours to long truncates and folds days into the hours: 1 day
                // 2:03:04 gives "26:03:04".
                return string.Format("{0:00}:{1:00}:{2:00}", (long)time.TotalHours, time.Minutes, time.Seconds);
            case FormatKind.Hour:
                // "0.#" keeps at most one decimal and drops it on whole hours: 100 minutes gives
                // "1.7h", 120 minutes gives "2h". The current culture picks the decimal separator.
                return time.TotalHours.ToString("0.#") + "h";
            case FormatKind.Full:
            case FormatKind.Unitized:
                return _Units(time, 4);
            case FormatKind.Short:
            case FormatKind.xrt:
                return _Units(time, 2);
            case FormatKind.ShortTimeLeft:
                return _Units(time, 1);
            default:
                // Hours is the 0–23 part here, because whole days are written separately.
                string clock = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
                return time.Days > 0 ? time.Days + "d " + clock : clock;
        }
    }

    /// <summary>
    /// TimeSpan.FromSeconds throws on NaN or on values beyond TimeSpan's range, so those never
    /// reach the clamp.
    /// </summary>
    public static string Format(float seconds, FormatKind kind = FormatKind.Default)
    {
        return Format(TimeSpan.FromSeconds(seconds), kind);
    }

    public static string Format(string format, params object[] args)
    {
        return Localization.Format(format, args);
    }

    /// <summary>
    /// Defaults to Full, unlike FormatTime, so 3725 seconds gives "1h 2m 5s" rather than
    /// "01:02:05".
    /// </summary>
    public static string FormatDuration(float seconds, FormatKind kind = FormatKind.Full)
    {
        return Format(TimeSpan.FromSeconds(seconds), kind);
    }

    public static string FormatElapsed(TimeSpan time)
    {
        // Only the largest nonzero unit is shown: 90 minutes gives "1h".
        return Format(time, FormatKind.ShortTimeLeft);
    }

    public static string FormatTime(TimeSpan time, FormatKind kind = FormatKind.Default)
    {
        return Format(time, kind);
    }

    public static string FormatTime(float seconds, FormatKind kind = FormatKind.Default)
    {
        return Format(TimeSpan.FromSeconds(seconds), kind);
    }

    public static string FormatLocalized(string key, params object[] args)
    {
        return Localization.Format(key, args);
    }

    public static string LocalizeFormat(string key, params object[] args)
    {
        return Localization.Format(key, args);
    }

    public static bool IsValidAddress(string address)
    {
        return Address.IsMatch(address);
    }

    /// <summary>
    /// Writes at most count units, largest first, and zero units never use up a slot. With count 2,
    /// 1 day 0 h 3 m gives "1d 3m". An all-zero span still gives "0s".
    /// </summary>
    private static string _Units(TimeSpan time, int count)
    {
        long[] values = { time.Days, time.Hours, time.Minutes, time.Seconds };
        string units = "dhms";
        StringBuilder text = new StringBuilder();
        for (int i = 0; i < values.Length && count > 0; i++)
        {
            // Zeros are skipped, except for seconds when nothing has been written yet.
            if (values[i] == 0 && (text.Length > 0 || i < values.Length - 1))
                continue;
            text.Append(text.Length > 0 ? " " : "").Append(values[i]).Append(units[i]);
            count--;
        }
        return text.ToString();
    }
}
