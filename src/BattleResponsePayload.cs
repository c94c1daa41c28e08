using Mineria.Network;

/// <summary>
/// The reply of the march, battle and task commands.
/// </summary>
public sealed class BattleResponsePayload : BaseResponse
{
    /// <summary>The army that the command sent or changed.</summary>
    [Column("A")]
    public ServiceHub.Model.Army Army;
}
