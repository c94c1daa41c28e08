using Mineria.Network;

/// <summary>
/// The reply of the continent sync command.
/// </summary>
public sealed class ContinentSyncResponse : BaseResponse
{
}
