/// <summary>
/// Fetches the players the player referred.
/// </summary>
public sealed class ReferredPlayersCommand : CommandBase<BuildRequest, BuildResponse>
{
    public ReferredPlayersCommand() : base(141, "aao")
    {
    }
}
