/*
 * Declares a BuildRequest/BuildResponse command under id 154 and path "shatal/buildToqueue".
 */
using Mineria.Network;

public sealed class ServerRequestA : CommandBase<BuildRequest, BuildResponse> {
    public ServerRequestA() : base(154, "shatal/buildToqueue") {
    }
}
