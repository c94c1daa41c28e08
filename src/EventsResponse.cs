using Mineria.Network;

/// <summary>
/// The reply of the event commands.
/// </summary>
public sealed class EventsResponse : BaseResponse
{
}
