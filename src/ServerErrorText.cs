using Mineria.Network;

/// <summary>
/// The text shown for a server error: the localized text of its code's name.
/// </summary>
public static class ServerErrorText
{
    public static string Get(ServerErrorCode code)
    {
        return Localization.Get(code.ToString());
    }

    public static string Get(ResponseError error)
    {
        return Get((ServerErrorCode)error.Id);
    }
}
