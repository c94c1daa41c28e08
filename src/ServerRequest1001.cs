/// <summary>
/// Command numbered 1001 that sends a ReadRequest and expects a ReadResponse.
/// </summary>
public sealed class ServerRequest1001 : CommandBase<ReadRequest, ReadResponse>
{
	//constructor
	public ServerRequest1001() : base(1001, MessageFactory.LookupString(1648954760)) {}
}
