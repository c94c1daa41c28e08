/// <summary>
/// Fetches the events and their stats.
/// </summary>
public sealed class RequestBuilder : CommandBase<EventsRequest, EventsResponse>
{
    public RequestBuilder() : base(1301, "RequestBuilder")
    {
    }
}
