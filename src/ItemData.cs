/// <summary>
/// A count (mti) with the key of its title (mtl).
/// </summary>
public sealed class ItemData
{
    [Column("A")]
    public int mti;

    [Column("B")]
    public string mtl;
}
