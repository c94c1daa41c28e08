public sealed partial class PanelSyncHandler
{
    private sealed partial class PanelCallbackState
    {
        /// <summary>
        /// Uses whatever panelState holds when Apply is called.
        /// </summary>
        internal void Apply()
        {
            SyncPanelState(panelState);
        }
    }
}
