/// <summary>
/// Each field is stored under the single-letter column name in its Column attribute, not under its
/// field name.
/// </summary>
public sealed class CounterSet {
    [Column("A")]
    public int PrimaryCount;

    [Column("B")]
    public int SecondaryCount;

    [Column("G")]
    public int TertiaryCount;

    [Column("R")]
    public int QuaternaryCount;
}
