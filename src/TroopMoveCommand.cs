public sealed class TroopMoveCommand : CommandBase<MoveRequest, MoveResponse>
{
	/// <summary>
	/// Uses command id 106 with MoveRequest and MoveResponse payloads.
	/// </summary>
	public TroopMoveCommand() : base(106, MessageFactory.DecodeString(1648953732))
	{
	}
}
