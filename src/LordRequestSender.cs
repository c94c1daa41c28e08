/// <summary>
/// Fetches the lord of a cell.
/// </summary>
public sealed class LordRequestSender : CommandBase<GammaRecord, DeltaRecord>
{
    public LordRequestSender() : base(420, "LordRequestSender")
    {
    }
}
