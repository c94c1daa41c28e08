/*
 * Declares command 164, which sends a MoveRequest and expects a MoveResponse.
 */
using Mineria.Network;

public sealed class ServerRequest164 : CommandBase<MoveRequest, MoveResponse>
{
    public ServerRequest164()
        : base(164, "164") { }
}
