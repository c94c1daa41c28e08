/// <summary>
/// Fetches the members of the guild Key names, as players.
/// </summary>
public sealed class GuildInfoRequest : CommandBase<AlphaRecord, BetaRecord>
{
    public GuildInfoRequest() : base(966, nameof(GuildInfoRequest))
    {
    }
}
