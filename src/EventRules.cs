/// <summary>
/// How an event shows in the events list: its name, symbol, place and order.
/// </summary>
public sealed class EventRules
{
    [Column("A")]
    public string Name;
    [Column("B")]
    public string Symbol;
    [Column("C")]
    public float PositionX;
    [Column("D")]
    public float PositionY;
    [Column("E")]
    public int PriorityId;
}
