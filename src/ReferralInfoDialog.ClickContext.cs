public sealed partial class ReferralInfoDialog
{
    private sealed partial class ClickContext
    {
        /// <summary>
        /// Shows the claimed reward in the list dialog opened for it.
        /// </summary>
        internal void eov(BuildResponse response, PropertyChange change)
        {
            if (BaseResponse.SUCCESS(response) && !target.IsDisposed)
                target.SetModel(response.Reward);
        }
    }
}
