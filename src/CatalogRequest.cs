/// <summary>
/// Uses the same `AlphaRecord`/`BetaRecord` pair as `BalanceRequest`, but with command number 908
/// and another lookup key.
/// </summary>
public sealed class CatalogRequest : CommandBase<AlphaRecord, BetaRecord>
{
    public CatalogRequest() : base(908, MessageFactory.LookupString(1648952707)){}
}
