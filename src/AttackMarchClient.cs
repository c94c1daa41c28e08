/// <summary>
/// Sends a new army from the main city to attack a cell.
/// </summary>
public sealed class AttackMarchClient : CommandBase<BattleRequestPayload, BattleResponsePayload>
{
    public AttackMarchClient() : base(501, "AttackMarchClient")
    {
    }
}
