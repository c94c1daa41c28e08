/// <summary>
/// Registers command 113, sending a MoveRequest and expecting a MoveResponse.
/// </summary>
public sealed class ResourceTable : CommandBase<MoveRequest, MoveResponse>
{
	public ResourceTable() : base(113, MessageFactory.LookupString(1648953544))
	{
	}
}
