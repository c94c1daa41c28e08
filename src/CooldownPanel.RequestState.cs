using Mineria.Network;

public sealed partial class CooldownPanel
{
    private sealed partial class RequestState
    {
        // The reply to the sync: the busy mark taken at sending closes; on success the bound account's player
        // becomes the current one and the game starts over from the splash scene with it.
        internal void OnSyncResponse(MoveResponse response, PropertyChange change)
        {
            ConfirmActionDialog._onDisbandResponse(session, response);
        }
    }
}
