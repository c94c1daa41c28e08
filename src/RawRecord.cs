/// <summary>
/// Plain record of nine public fields, each mapped by the Column attribute to one of columns A
/// through I.
/// </summary>
public sealed class RawRecord
{
    [Column("A")]
    public string Name; [Column("B")]
    public int Level; [Column("C")]
    public int Cost; [Column("D")]
    public int Duration; [Column("E")]
    public int Capacity; [Column("F")]
    public string Icon; [Column("G")]
    public string Tooltip; [Column("H")]
    public int Rank; [Column("I")]
    public string Category;
}
