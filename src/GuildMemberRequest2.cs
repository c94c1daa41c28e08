/// <summary>
/// Fetches the players applying to the guild Key names.
/// </summary>
public sealed class GuildMemberRequest2 : CommandBase<AlphaRecord, BetaRecord>
{
    public GuildMemberRequest2() : base(967, nameof(GuildMemberRequest2))
    {
    }
}
