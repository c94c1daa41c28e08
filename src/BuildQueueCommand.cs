/// <summary>
/// A BuildRequest-to-BuildResponse command built with code 116 and a looked-up string, with
/// auto-retry turned off.
/// </summary>
public sealed class BuildQueueCommand : CommandBase<BuildRequest, BuildResponse>
{
	public BuildQueueCommand() : base(116, MessageFactory.LookupString(1648955623))
	{
		this.SetAutoRetry(false);
	}
}
