/// <summary>
/// Fetches a ranking: the entries of the ranking Key names (an event's id), with the kind of ranking SetRanking gives.
/// </summary>
public sealed class RankingCommand : CommandBase<AlphaRecord, BetaRecord>
{
    public RankingCommand() : base(1304, "awr")
    {
    }
}
