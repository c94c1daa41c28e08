/// <summary>
/// Command numbered 917 that sends an AlphaRecord and expects a BetaRecord.
/// </summary>
public sealed class ServerRequest917 : CommandBase<AlphaRecord, BetaRecord>
{
    //constructor
    public ServerRequest917() : base(917, MessageFactory.LookupString(1648952669)) {}
}
