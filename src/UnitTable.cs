/// <summary>
/// Command type with GammaRecord and DeltaRecord, built with 412 and a looked-up name.
/// </summary>
public sealed class UnitTable : CommandBase<GammaRecord, DeltaRecord>
{
    public UnitTable() : base(412, MessageFactory.LookupString(1648954082)) {}
}
