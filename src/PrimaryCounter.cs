/// <summary>
/// CommandBase over GammaRecord and DeltaRecord, built with 417 and a MessageFactory string.
/// </summary>
public sealed class PrimaryCounter : CommandBase<GammaRecord, DeltaRecord>
{
    public PrimaryCounter() : base(417, MessageFactory.LookupString(1648954347))
    {
    }
}
