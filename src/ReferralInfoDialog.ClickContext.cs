public sealed partial class ReferralInfoDialog
{
    private sealed partial class ClickContext
    {
        /// <summary>
        /// Shows the claimed reward in the list dialog opened for it, or the reply's error.
        /// </summary>
        internal void OnClaimReply(BuildResponse response, PropertyChange change)
        {
            if (!BaseResponse.SUCCESS(response))
                MessageBox2.ShowBriefly(response);
            else if (!target.IsDisposed)
                target.SetModel(response.Reward);
        }
    }
}
