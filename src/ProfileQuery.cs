/// <summary>
/// Binds MoveRequest to MoveResponse, passing 150 and a looked-up name to the base.
/// </summary>
public sealed class ProfileQuery : CommandBase<MoveRequest, MoveResponse>
{
    public ProfileQuery()
        : base(150, MessageFactory.LookupString(1648953670)) { }
}
