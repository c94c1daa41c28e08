/// <summary>
/// Fetches a ranking: the entries of the ranking kiy names (an event's id), with the kind of ranking kjc gives.
/// </summary>
public sealed class awr : CommandBase<AlphaRecord, BetaRecord>
{
    public awr() : base(1304, "awr")
    {
    }
}
