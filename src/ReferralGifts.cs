using System.Collections.Generic;
using Mineria.Data;

/// <summary>
/// The player's referral rewards: the points earned by referring players, the reward for joining, and
/// the gifts by referred player and by kind.
/// </summary>
public sealed class ReferralGifts : ObservableEntity
{
    [Column("A")]
    public long ReferralPoints;

    [Column("B")]
    public RewardKind JoiningReward;

    [Column("C")]
    public Dictionary<string, RewardKind[]> ByPlayer = new Dictionary<string, RewardKind[]>();

    [Column("D")]
    public Dictionary<int, RewardKind[]> ByType = new Dictionary<int, RewardKind[]>();

    /// <summary>
    /// The gifts that referring the player of that id gave; null for none.
    /// </summary>
    public RewardKind[] GetPlayerGifts(string playerId)
    {
        RewardKind[] gifts;
        return ByPlayer.TryGetValue(playerId, out gifts) ? gifts : null;
    }

    public RewardKind[] GetTypeGifts(int type)
    {
        RewardKind[] gifts;
        return ByType.TryGetValue(type, out gifts) ? gifts : null;
    }
}
