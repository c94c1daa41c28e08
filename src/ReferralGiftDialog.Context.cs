using Mineria.Network;

public sealed partial class ReferralGiftDialog
{
    private sealed partial class ReferralCallbackContext
    {
        // The busy mark taken at the tap goes; the claimed gift reaches the player with the player's state read again.
        internal void OnClaimReply(BuildResponse response, PropertyChange connection)
        {
            source.CloseDialog();
            if (BaseResponse.SUCCESS(response))
                PlayerState.Current.RefreshState(0, null);
            else
                MessageBox2.ShowBriefly(response);
        }
    }
}
