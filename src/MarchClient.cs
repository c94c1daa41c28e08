/// <summary>
/// Sends a new army from the main city to a cell.
/// </summary>
public sealed class MarchClient : CommandBase<BattleRequestPayload, BattleResponsePayload>
{
    public MarchClient() : base(500, "MarchClient")
    {
    }
}
