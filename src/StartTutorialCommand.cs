/// <summary>
/// Starts the tutorial session, or resumes the account when one exists.
/// </summary>
public sealed class StartTutorialCommand : CommandBase<MoveRequest, MoveResponse>
{
    public StartTutorialCommand() : base(104, "bah")
    {
    }
}
