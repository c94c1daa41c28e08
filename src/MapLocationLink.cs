/// <summary>
/// A link to a map position (a mark, a plot, a place named in a message): the continent's code and the cell.
/// </summary>
public sealed class MapLocationLink
{
    [Column("A")]
    public string Id;
    [Column("B")]
    public int Type;
    [Column("C")]
    public string ContinentCode;
    [Column("D")]
    public int X;
    [Column("E")]
    public int Y;
    [Column("F")]
    public bool IsRead;
}
