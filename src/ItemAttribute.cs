/// <summary>
/// One attribute of an item row: its id (kzw, 0 is the item's type), a number (kzx) and a text (kzy).
/// </summary>
public sealed class ItemAttribute
{
    [Column("A")]
    public int kzw;

    [Column("B")]
    public int kzx;

    [Column("C")]
    public string kzy;

    /// <summary>
    /// The attribute as the item's description shows it: a duration for the seconds attributes (9, 17),
    /// else its text or number; the type (0) shows nothing.
    /// </summary>
    public string kzz(ItemData2 item)
    {
        if (kzw == 0)
            return string.Empty;
        if (kzw == 9 || kzw == 17)
            return TimeFormatter.Format(kzx, TimeFormatter.FormatKind.xrt);
        return kzy ?? kzx.ToString();
    }

    /// <summary>
    /// The title of a kind of item: the name of the item type's own row.
    /// </summary>
    public static string kzz(int itemType)
    {
        return ItemDefinition.FindById(itemType).Name;
    }
}
