public sealed partial class ItemSelectionDialog
{
    private sealed partial class ItemPopupContext
    {
        /// <summary>
        /// Uses one of the item, or (Use_Multiple) every one held, on the server.
        /// </summary>
        internal void HandleAction(ItemAction action)
        {
            ServiceHub.Model.Item item = Popup.Item;
            ServiceHub.Model.Item.UseItem(PlayerState.Current, item.Type, action == ItemAction.Use_Multiple ? item.Amount : 1);
        }
    }
}
