/*
 * Command 228 named "AddSkillPoints", sending ArmyRequestPayload and receiving BaseResponse.
 */
using Mineria.Network;

public sealed class SyncRequest : CommandBase<ArmyRequestPayload, BaseResponse>
{
	public SyncRequest() : base(228, "AddSkillPoints")
	{
	}
}
