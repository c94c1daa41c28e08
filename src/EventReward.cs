/// <summary>
/// A reward of an event: its name key and the points that earn it.
/// </summary>
public sealed class EventReward
{
    [Column("A")]
    public string Name;

    [Column("B")]
    public long Score;
}
