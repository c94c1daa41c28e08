/// <summary>
/// Saves the player's notification settings.
/// </summary>
public sealed class bai : CommandBase<BuildRequest, BuildResponse>
{
    public bai() : base(143, "bai")
    {
    }
}
