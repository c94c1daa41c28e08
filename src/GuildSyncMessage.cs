/// <summary>
/// Binds CommandBase to AlphaRecord and BetaRecord with code 923 and a looked-up name.
/// </summary>
public sealed class GuildSyncMessage : CommandBase<AlphaRecord, BetaRecord>
{
    public GuildSyncMessage() : base(923, MessageFactory.LookupString(1648952263))
    {
    }
}
