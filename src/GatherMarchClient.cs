/// <summary>
/// Sends a new army from the main city to gather at a cell.
/// </summary>
public sealed class GatherMarchClient : CommandBase<BattleRequestPayload, BattleResponsePayload>
{
    public GatherMarchClient() : base(502, "GatherMarchClient")
    {
    }
}
