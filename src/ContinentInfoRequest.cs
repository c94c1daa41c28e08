public sealed class ContinentInfoRequest : CommandBase<AlphaRecord, BetaRecord>
{
    /// <summary>
    /// Command 930. Every instance calls SetAutoRetry(false) on construction.
    /// </summary>
    public ContinentInfoRequest() : base(930, MessageFactory.LookupString(1648952589))
    {
        this.SetAutoRetry(false);
    }
}
