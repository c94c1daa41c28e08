/// <summary>
/// CommandBase over AlphaRecord and BetaRecord, built with 912 and a MessageFactory string.
/// </summary>
public sealed class SecondaryRecord : CommandBase<AlphaRecord, BetaRecord>
{
    public SecondaryRecord() : base(912, MessageFactory.LookupString(1648952096))
    {
    }
}
