using Mineria.Network;

/// <summary>
/// The request of the continent read commands.
/// </summary>
public sealed class ReadRequest : BaseRequest
{
}
