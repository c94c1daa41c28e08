/*
 * Declares a command sending ArmyRequestPayload under id 1204 and path "generals/autoAllocate".
 */
using Mineria.Network;

public sealed class ArmyRequest : CommandBase<ArmyRequestPayload, BaseResponse> {
    public ArmyRequest() : base(1204, "generals/autoAllocate") {
    }
}
