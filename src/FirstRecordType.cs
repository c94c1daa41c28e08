public sealed class FirstRecordType : CommandBase<AlphaRecord, BetaRecord> {
    /// <summary>
    /// Fixed code 924 pairs an AlphaRecord request with a BetaRecord response.
    /// </summary>
    public FirstRecordType() : base(924, MessageFactory.LookupString(1648951338)) {
    }
}
