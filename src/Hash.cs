/// <summary>
/// The base of OutputStreamAdapter; nothing calls a member of it.
/// </summary>
public abstract class Hash
{
}
