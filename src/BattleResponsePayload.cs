using Mineria.Network;

/// <summary>
/// The reply of the march, battle and task commands.
/// </summary>
public sealed class BattleResponsePayload : BaseResponse
{
}
