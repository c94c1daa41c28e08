public sealed class ThirdRecordType : CommandBase<BuildRequest, BuildResponse> {
    /// <summary>
    /// Fixed code 135 pairs a BuildRequest with a BuildResponse.
    /// </summary>
    public ThirdRecordType() : base(135, MessageFactory.LookupString(1648956186)) {
    }
}
