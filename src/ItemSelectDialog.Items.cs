using Mineria.Network;
using ServiceHub.Model;

public sealed partial class ItemSelectDialog
{
    /// <summary>Opens the picked chest (one item used); the list closes.</summary>
    void _chestItemSelected(ItemPickerPopup list, Item item)
    {
        _openItem(item);
    }

    void _trophyItemSelected(ItemPickerPopup list, Item item)
    {
        _openItem(item);
    }

    /// <summary>
    /// The picker closes at once. The local count drops by one only after the server reports
    /// success.
    /// </summary>
    void _openItem(Item item)
    {
        SetActiveDialog(null);
        new UnitTrainingMessage().Send(new MoveRequest { PlayerId = PlayerState.Current.PlayerId, mpl = item.Type }).SetCallback((reply, connection) =>
        {
            if (BaseResponse.SUCCESS(reply))
                PlayerState.Current.UseItem(item.Type, 1);
            else
                MessageBox2.ShowBriefly(ServerErrorText.Get(reply.Error));
        });
    }
}
