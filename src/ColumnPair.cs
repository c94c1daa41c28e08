/// <summary>
/// Holds two integers bound by attribute to the columns named A and B.
/// </summary>
public sealed class ColumnPair
{
    [Column("A")]
    public int PrimaryColumn;
    [Column("B")]
    public int SecondaryColumn;
    public ColumnPair()
    {
    }
}
