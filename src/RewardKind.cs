/// <summary>
/// A kind of reward that the game's tables hand out.
/// </summary>
public sealed class RewardKind
{
    /// <summary>The items it gives.</summary>
    public ServiceHub.Model.Item[] Items;

    /// <summary>When the reward was given (a referral gift: when its player was referred).</summary>
    public System.DateTime gkf;

    /// <summary>A referral gift's id to claim it with, the player who sent it (null for none) and the deal it came with.</summary>
    public long gkc;
    public string gkh;
    public string gki;

    /// <summary>Whether the referral gift's claim time (ReferralRewardDuration from gkf) is over.</summary>
    public bool IsReferralGiftExpired
    {
        get { return ServerClock.GetNow() > gkf.AddSeconds(ConfigData.Current.ReferralRewardDuration); }
    }
}
