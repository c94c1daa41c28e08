/// <summary>
/// Moves an army in the field to a cell.
/// </summary>
public sealed class ArmyMarchClient : CommandBase<BattleRequestPayload, BattleResponsePayload>
{
    public ArmyMarchClient() : base(503, "ArmyMarchClient")
    {
    }
}
