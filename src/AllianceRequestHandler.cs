/// <summary>
/// Command type pairing BuildRequest with BuildResponse; its base receives 126 and a looked-up
/// string.
/// </summary>
public sealed class AllianceRequestHandler : CommandBase<BuildRequest, BuildResponse> {
    public AllianceRequestHandler() : base(126, MessageFactory.LookupString(1648954886)) {
    }
}
