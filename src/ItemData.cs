/// <summary>
/// A count with the key of its title.
/// </summary>
public sealed class ItemData
{
    [Column("A")]
    public int Count;

    [Column("B")]
    public string TitleKey;
}
