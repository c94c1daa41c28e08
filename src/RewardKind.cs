/// <summary>
/// A kind of reward that the game's tables hand out.
/// </summary>
public sealed class RewardKind
{
    /// <summary>The items it gives.</summary>
    public ServiceHub.Model.Item[] Items;

    /// <summary>When the reward was given (a referral gift: when its player was referred).</summary>
    public System.DateTime gkf;
}
