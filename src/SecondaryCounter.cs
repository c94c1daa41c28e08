/// <summary>
/// CommandBase over GammaRecord and DeltaRecord, built with 408 and a MessageFactory string.
/// </summary>
public sealed class SecondaryCounter : CommandBase<GammaRecord, DeltaRecord>
{
    public SecondaryCounter() : base(408, MessageFactory.LookupString(1648954171))
    {
    }
}
