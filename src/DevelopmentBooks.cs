using Mineria.GUI;
using ServiceHub.Model;

/// <summary>
/// Opens the development books: the item list of item type 9, the third kind ItemListDialog2 keeps
/// badges for beside 2 and 6.
/// </summary>
public static class DevelopmentBooks
{
    public static ItemListDialog2 Open(IHostingDialog host, LordInfo lord, DialogType.ViewMode view)
    {
        return ItemListDialog2.Open(host, 9, -1, lord, view);
    }
}
