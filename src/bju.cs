/// <summary>
/// Claims a referral reward.
/// </summary>
public sealed class bju : CommandBase<BuildRequest, BuildResponse>
{
    public bju() : base(145, "bju")
    {
    }
}
