/*
 * Command 509 named "GetOfferAccounts", sending BattleRequestPayload and receiving
 * BattleResponsePayload.
 */
using Mineria.Network;

public sealed class ActionRequest : CommandBase<BattleRequestPayload, BattleResponsePayload>
{
	public ActionRequest() : base(509, "GetOfferAccounts")
	{
	}
}
