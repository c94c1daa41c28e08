/// <summary>
/// One attribute of an item row: its id (0 is the item's type), a number and a text.
/// </summary>
public sealed class ItemAttribute
{
    [Column("A")]
    public int Id;

    [Column("B")]
    public int Value;

    [Column("C")]
    public string Text;

    /// <summary>
    /// The attribute as the item's description shows it: a duration for the seconds attributes (9, 17),
    /// else its text or number; the type (0) shows nothing.
    /// </summary>
    public string GetDisplayText(ItemData2 item)
    {
        if (Id == 0)
            return string.Empty;
        if (Id == 9 || Id == 17)
            return TimeFormatter.Format(Value, TimeFormatter.FormatKind.xrt);
        return Text ?? Value.ToString();
    }

    /// <summary>
    /// The title of a kind of item: the name of the item type's own row.
    /// </summary>
    public static string GetTypeTitle(int itemType)
    {
        return ItemDefinition.FindById(itemType).Name;
    }
}
