/// <summary>
/// Claims the continent's reward.
/// </summary>
public sealed class ClaimContinentRewardCommand : CommandBase<BuildRequest, BuildResponse>
{
    public ClaimContinentRewardCommand() : base(146, "bkh")
    {
    }
}
