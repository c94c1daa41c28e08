using Mineria.Network;

/// <summary>
/// The reply of the event commands.
/// </summary>
public sealed class EventsResponse : BaseResponse
{
    [Column("A")]
    public TimedEventInfo[] gpi;

    [Column("B")]
    public StatEntry[] gpj;

    /// <summary>The entries of the group asked for (EventsCommand).</summary>
    [Column("C")]
    public ListEntry[] Entries;
}
