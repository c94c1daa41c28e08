using Mineria.Network;

/// <summary>
/// The text shown for a server error: the localized text of its code's name.
/// </summary>
public static class ast
{
    public static string jnc(ServerErrorCode code)
    {
        return Localization.Get(code.ToString());
    }

    public static string jnc(ResponseError error)
    {
        return jnc((ServerErrorCode)error.Id);
    }
}
