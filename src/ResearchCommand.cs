/// <summary>
/// A command for BattleRequestPayload and BattleResponsePayload, built with code 508 and a
/// looked-up string.
/// </summary>
public sealed class ResearchCommand : CommandBase<BattleRequestPayload, BattleResponsePayload>
{
	public ResearchCommand() : base(508, MessageFactory.LookupString(1648957110))
	{
	}
}
