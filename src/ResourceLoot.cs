/// <summary>
/// Amounts of the three resources.
/// </summary>
public sealed class ResourceLoot
{
    [Column("A")]
    public long Crystal;
    [Column("B")]
    public long Mithril;
    [Column("C")]
    public long Gold;
}
