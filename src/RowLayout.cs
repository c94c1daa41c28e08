/// <summary>
/// Row whose three fields carry the Column names ID, A and B.
/// </summary>
public sealed class RowLayout
{
    [Column("ID")]
    public string RecordId;

    [Column("A")]
    public SlotInfo FirstSlot;

    [Column("B")]
    public string SecondSlot;
}
