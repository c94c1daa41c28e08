/// <summary>
/// Configures `CommandBase` with `AlphaRecord`/`BetaRecord`, command number 916 and a name looked
/// up by `MessageFactory`.
/// </summary>
public sealed class BalanceRequest : CommandBase<AlphaRecord, BetaRecord>
{
    public BalanceRequest() : base(916, MessageFactory.LookupString(1648952523)){ }
}
