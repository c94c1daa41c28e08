using Mineria.Network;

/// <summary>
/// The request of the event commands.
/// </summary>
public sealed class EventsRequest : BaseRequest
{
    [Column("A")]
    public string TargetId;

    [Column("B")]
    public string Category;

    [Column("C")]
    public int Mode;
}
