/// <summary>
/// Configures `CommandBase` with `GammaRecord`/`DeltaRecord`, command number 406 and a name looked
/// up by `MessageFactory`.
/// </summary>
public sealed class InventoryRequest : CommandBase<GammaRecord, DeltaRecord>
{
    public InventoryRequest() : base(406, MessageFactory.LookupString(1648954852)){}
}
