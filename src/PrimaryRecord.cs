/// <summary>
/// CommandBase over AlphaRecord and BetaRecord, built with 938 and a MessageFactory string.
/// </summary>
public sealed class PrimaryRecord : CommandBase<AlphaRecord, BetaRecord>
{
    public PrimaryRecord() : base(938, MessageFactory.LookupString(1648952213))
    {
    }
}
