/// <summary>
/// Asks for a verification code to the given address.
/// </summary>
public sealed class IssueCodeCommand : CommandBase<MoveRequest, MoveResponse>
{
    public IssueCodeCommand() : base(161, "IssueCodeCommand")
    {
    }
}
