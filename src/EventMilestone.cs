/// <summary>
/// A step of an event's points bar: the points that reach it.
/// </summary>
public sealed class EventMilestone
{
    [Column("A")]
    public long Score;
}
