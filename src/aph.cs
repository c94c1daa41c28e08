/// <summary>
/// Fetches the game data tables of the current continent whose cached versions are out of date.
/// </summary>
public sealed class aph : CommandBase<BulkDataRequest, SessionResponse>
{
    public aph() : base(101, "aph")
    {
    }
}
