using Mineria.Network;

/// <summary>
/// The request of a batch: the queued player actions, oldest first.
/// </summary>
public sealed class BatchPayload : BaseRequest
{
    [Column("A")]
    public TimedEntry[] Entries;
}
