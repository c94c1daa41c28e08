/// <summary>
/// CommandBase over BuildRequest and BuildResponse, built with 127 and a MessageFactory string.
/// </summary>
public sealed class TertiaryRecord : CommandBase<BuildRequest, BuildResponse>
{
    public TertiaryRecord() : base(127, MessageFactory.LookupString(1648956103))
    {
    }
}
