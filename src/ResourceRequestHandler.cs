/// <summary>
/// Command type pairing MoveRequest with MoveResponse; its base receives 151 and a looked-up
/// string.
/// </summary>
public sealed class ResourceRequestHandler : CommandBase<MoveRequest, MoveResponse> {
    public ResourceRequestHandler() : base(151, MessageFactory.LookupString(1648953166)) {
    }
}
