/// <summary>
/// Gives the member lordId of guild gid the rank gRank.
/// </summary>
public sealed class GuildMemberChangeRankRequest : CommandBase<AlphaRecord, BetaRecord>
{
    public GuildMemberChangeRankRequest() : base(964, nameof(GuildMemberChangeRankRequest))
    {
    }
}
