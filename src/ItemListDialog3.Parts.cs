using Mineria.Network;

public sealed partial class ItemListDialog3
{
    private sealed partial class ConfirmContext
    {
        /// <summary>
        /// The busy mark goes; the claimed reward reaches the player with the player's state read again.
        /// </summary>
        internal void OnBuildResponse(BuildResponse response, PropertyChange connection)
        {
            selection.CloseDialog();
            if (BaseResponse.SUCCESS(response))
                PlayerState.Current.RefreshState(0, null);
            else
                MessageBox2.ShowBriefly(response);
        }
    }
}
