/// <summary>
/// Removes the member lordId from guild gid.
/// </summary>
public sealed class GuildMemberKickRequest : CommandBase<AlphaRecord, BetaRecord>
{
    public GuildMemberKickRequest() : base(965, nameof(GuildMemberKickRequest))
    {
    }
}
