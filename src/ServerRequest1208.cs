/*
 * Declares command 1208, which sends an ArmyRequestPayload and expects a BaseResponse.
 */
using Mineria.Network;

public sealed class ServerRequest1208 : CommandBase<ArmyRequestPayload, BaseResponse>
{
    public ServerRequest1208()
        : base(1208, "1208") { }
}
