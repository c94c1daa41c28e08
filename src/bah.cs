/// <summary>
/// Starts the tutorial session, or resumes the account when one exists.
/// </summary>
public sealed class bah : CommandBase<MoveRequest, MoveResponse>
{
    public bah() : base(104, "bah")
    {
    }
}
