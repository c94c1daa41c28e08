/// <summary>
/// Logs the player in on the current continent.
/// </summary>
public sealed class LoginCommand : CommandBase<MoveRequest, MoveResponse>
{
    public LoginCommand() : base(102, "ze")
    {
    }
}
