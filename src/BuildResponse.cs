using Mineria.Network;

/// <summary>
/// The reply of the build, lord and reward commands.
/// </summary>
public sealed class BuildResponse : BaseResponse
{
    public PlayerStats2 SelfStats;
    public OpponentStats TargetStats;
}
