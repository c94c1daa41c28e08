/// <summary>
/// Links the account to an address and password.
/// </summary>
public sealed class SyncCommand : CommandBase<MoveRequest, MoveResponse>
{
    public SyncCommand() : base(162, "SyncCommand")
    {
    }
}
