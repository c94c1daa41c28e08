using ServiceHub.Model;
using ServiceHub.Model.Journey;

public sealed partial class ItemApplyDialog
{
    private sealed partial class ItemSelectionContext
    {
        /// <summary>
        /// Uses one of the picked item on the target (InventoryRequest with the target's place), the busy
        /// mark shown until the reply; on success the player's count falls and the action menu closes.
        /// </summary>
        internal void OnItemSelected(Item item)
        {
            ItemSelectionState state = new ItemSelectionState { item = item, parentContext = this, itemControl = Account.GetCurrent() };
            MapEntity target = owner.GetTarget();
            new InventoryRequest().Send(new GammaRecord { cen = item.Type, Amount = 1, ContinentCode = target.Continent.Code, X = target.X, Y = target.Y }).SetCallback((reply, connection) =>
            {
                state.itemControl.CloseDialog();
                if (!BaseResponse.SUCCESS(reply))
                {
                    MessageBox2.ShowBriefly(reply);
                    return;
                }
                PlayerState.Current.UseItem(state.item.Type, 1);
                PlayerState.Current.RefreshState(0, null);
                state.parentContext.owner.RootDialog.CloseDialog();
            });
        }
    }
}
