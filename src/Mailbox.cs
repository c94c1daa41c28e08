/// <summary>
/// A table of the game data, kept in Current; its other members come with the jobs that use them.
/// </summary>
public sealed class Mailbox
{
    public static Mailbox Current;

    /// <summary>The version of this table, sent back when asking for newer data.</summary>
    public string hzt;

    /// <summary>The players the player follows.</summary>
    public System.Collections.Generic.List<PlayerRecord> subscriptions = new System.Collections.Generic.List<PlayerRecord>();
}
