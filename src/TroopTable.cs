/// <summary>
/// Registers command 1302, sending an EventsRequest and expecting an EventsResponse.
/// </summary>
public sealed class TroopTable : CommandBase<EventsRequest, EventsResponse>
{
	public TroopTable() : base(1302, MessageFactory.LookupString(1648951511))
	{
	}
}
