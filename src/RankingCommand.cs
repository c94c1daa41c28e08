/// <summary>
/// Fetches a ranking: the entries of the ranking kiy names (an event's id), with the kind of ranking kjc gives.
/// </summary>
public sealed class RankingCommand : CommandBase<AlphaRecord, BetaRecord>
{
    public RankingCommand() : base(1304, "awr")
    {
    }
}
