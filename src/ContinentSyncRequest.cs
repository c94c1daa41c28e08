/// <summary>
/// Command 1002 request that sends a ReadRequest and expects a ContinentSyncResponse.
/// </summary>
public sealed class ContinentSyncRequest : CommandBase<ReadRequest, ContinentSyncResponse>
{
    public ContinentSyncRequest() : base(1002, MessageFactory.LookupString(1648954813))
    {
    }
}
