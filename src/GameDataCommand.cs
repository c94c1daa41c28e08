/// <summary>
/// Fetches the game data tables of the current continent whose cached versions are out of date.
/// </summary>
public sealed class GameDataCommand : CommandBase<BulkDataRequest, SessionResponse>
{
    public GameDataCommand() : base(101, "aph")
    {
    }
}
