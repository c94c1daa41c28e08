/*
 * Command 133 named "GetArena", sending BuildRequest and receiving BuildResponse.
 */
using Mineria.Network;

public sealed class ListRequest : CommandBase<BuildRequest, BuildResponse>
{
	public ListRequest() : base(133, "GetArena")
	{
	}
}
