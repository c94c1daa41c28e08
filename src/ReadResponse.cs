using Mineria.Network;

/// <summary>
/// The reply of the continent read command.
/// </summary>
public sealed class ReadResponse : BaseResponse
{
}
