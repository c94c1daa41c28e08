/// <summary>
/// A MoveRequest-to-MoveResponse command built with code 106 and a looked-up string, keeping the
/// base defaults.
/// </summary>
public sealed class TroopMoveCommand : CommandBase<MoveRequest, MoveResponse>
{
	public TroopMoveCommand() : base(106, MessageFactory.LookupString(1648953732))
	{
	}
}
