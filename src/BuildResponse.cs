using Mineria.Network;

/// <summary>
/// The reply of the build, lord and reward commands.
/// </summary>
public sealed class BuildResponse : BaseResponse
{
}
