/// <summary>
/// Binds CommandBase to BuildRequest and BuildResponse with code 167 and a looked-up name.
/// </summary>
public sealed class TroopStatusMessage : CommandBase<BuildRequest, BuildResponse>
{
    public TroopStatusMessage() : base(167, MessageFactory.LookupString(1648956208))
    {
    }
}
