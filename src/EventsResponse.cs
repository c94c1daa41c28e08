using Mineria.Network;

/// <summary>
/// The reply of the event commands.
/// </summary>
public sealed class EventsResponse : BaseResponse
{
    [Column("A")]
    public TimedEventInfo[] Events;

    [Column("B")]
    public StatEntry[] Stats;

    /// <summary>The entries of the group asked for (EventsCommand).</summary>
    [Column("C")]
    public ListEntry[] Entries;
}
