using Mineria.Network;

/// <summary>
/// The reply of the build, lord and reward commands.
/// </summary>
public sealed class BuildResponse : BaseResponse
{
    public PlayerStats2 SelfStats;
    public OpponentStats TargetStats;
    /// <summary>The players the player referred (ReferredPlayersCommand).</summary>
    public PlayerState[] dde;
    /// <summary>The reward a claim gave.</summary>
    public RewardKind Reward;

    /// <summary>The counts of a list (a map cell's items, BuildCommand).</summary>
    public ItemData[] entries;
}
