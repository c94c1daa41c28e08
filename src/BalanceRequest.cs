public sealed class BalanceRequest : CommandBase<AlphaRecord, BetaRecord>
{
    /// <summary>
    /// This shares the record types with CatalogRequest and differs only in command number and
    /// decoded name.
    /// </summary>
    public BalanceRequest() : base(916, MessageFactory.fjm(1648952523)){ }
}
