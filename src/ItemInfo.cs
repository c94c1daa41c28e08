/// <summary>
/// Maps five item fields to column keys A–E, and `Slots` is a jagged array whose rows may differ in
/// length.
/// </summary>
public sealed class ItemInfo
{
     [Column("A")]
     public string Title;
     [Column("B")]
     public string Subtitle;
     [Column("C")]
     public int Priority;
     [Column("D")]
     public string Description;
     [Column("E")]
     public int[][] Slots;

     public ItemInfo() { }
}
