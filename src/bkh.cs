/// <summary>
/// Claims the continent's reward.
/// </summary>
public sealed class bkh : CommandBase<BuildRequest, BuildResponse>
{
    public bkh() : base(146, "bkh")
    {
    }
}
