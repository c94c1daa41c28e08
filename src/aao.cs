/// <summary>
/// Fetches the players the player referred.
/// </summary>
public sealed class aao : CommandBase<BuildRequest, BuildResponse>
{
    public aao() : base(141, "aao")
    {
    }
}
