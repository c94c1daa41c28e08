/*
 * Declares command 144, which sends a BaseRequest and expects a BaseResponse.
 */
using Mineria.Network;

public sealed class ServerRequest144 : CommandBase<BaseRequest, BaseResponse>
{
    public ServerRequest144()
        : base(144, "144") { }
}
