/// <summary>
/// Binds CommandBase to GammaRecord and DeltaRecord with code 423 and a looked-up name.
/// </summary>
public sealed class CityStatusMessage : CommandBase<GammaRecord, DeltaRecord>
{
    public CityStatusMessage() : base(423, MessageFactory.LookupString(1648954329))
    {
    }
}
