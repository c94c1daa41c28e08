/*
 * Declares a BuildRequest/BuildResponse command under id 132 and path "model/buildPath".
 */
using Mineria.Network;

public sealed class ServerRequestB : CommandBase<BuildRequest, BuildResponse> {
    public ServerRequestB() : base(132, "model/buildPath") {
    }
}
