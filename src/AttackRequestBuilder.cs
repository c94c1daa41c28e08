/// <summary>
/// Sends an army in the field to attack a cell or an army.
/// </summary>
public sealed class AttackRequestBuilder : CommandBase<BattleRequestPayload, BattleResponsePayload>
{
    public AttackRequestBuilder() : base(504, "AttackRequestBuilder")
    {
    }
}
