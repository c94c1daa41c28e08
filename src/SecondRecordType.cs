public sealed class SecondRecordType : CommandBase<GammaRecord, DeltaRecord> {
    /// <summary>
    /// Fixed code 416 pairs a GammaRecord request with a DeltaRecord response.
    /// </summary>
    public SecondRecordType() : base(416, MessageFactory.LookupString(1648953378)) {
    }
}
