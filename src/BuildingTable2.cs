public sealed class BuildingTable2 : CommandBase<BuildRequest, BuildResponse>
{
	/// <summary>
	/// Registers command 121 for building; also calls SetAutoRetry(false) at construction.
	/// </summary>
	public BuildingTable2() : base(121, MessageFactory.LookupString(1648955446))
	{
		SetAutoRetry(false);
	}
}
