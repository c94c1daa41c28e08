/// <summary>
/// Claims a referral reward.
/// </summary>
public sealed class ClaimReferralRewardCommand : CommandBase<BuildRequest, BuildResponse>
{
    public ClaimReferralRewardCommand() : base(145, "bju")
    {
    }
}
