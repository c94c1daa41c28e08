/// <summary>
/// Binds BuildRequest to BuildResponse, passing 142 and a looked-up name to the base.
/// </summary>
public sealed class GuildQuery : CommandBase<BuildRequest, BuildResponse>
{
    public GuildQuery()
        : base(142, MessageFactory.LookupString(1648955556)) { }
}
