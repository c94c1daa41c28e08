/// <summary>
/// Command typed on GammaRecord and DeltaRecord, built with code 419 and a looked-up name.
/// </summary>
public sealed class WorldDataMessage : CommandBase<GammaRecord, DeltaRecord>
{
    public WorldDataMessage() : base(419, MessageFactory.LookupString(1648953890))
    {
    }
}
