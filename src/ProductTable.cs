/// <summary>
/// Command type with AlphaRecord and BetaRecord, built with 929 and a looked-up name.
/// </summary>
public sealed class ProductTable : CommandBase<AlphaRecord, BetaRecord>
{
    public ProductTable() : base(929, MessageFactory.LookupString(1648951965)) {}
}
