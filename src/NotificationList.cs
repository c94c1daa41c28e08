/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class NotificationList
{
    public static NotificationList Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string chq;

    /// <summary>Feature flags of the game data, one a bit.</summary>
    public long Flags;

    public bool IsFlagSet(int bit)
    {
        return (Flags >> bit & 1) != 0;
    }
}
