/// <summary>
/// Shows a record's title and description in a message box; nothing without a record.
/// </summary>
public static class ItemInspector
{
    public static void Show(PlayerRecord record)
    {
        if (record != null)
            MessageBox.Show(Localization.Get(record.Title), Localization.Get(record.Description), true, true);
    }
}
