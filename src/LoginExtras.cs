/// <summary>
/// The player's data that comes with a login beside the player's state, kept in Current; its members come
/// with the jobs that use them.
/// </summary>
public sealed class LoginExtras
{
    public static LoginExtras Current;
}
