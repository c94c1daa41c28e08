/// <summary>
/// Logs the player in on the current continent.
/// </summary>
public sealed class ze : CommandBase<MoveRequest, MoveResponse>
{
    public ze() : base(102, "ze")
    {
    }
}
