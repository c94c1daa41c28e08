/// <summary>
/// Present in a session reply when the server accepts this build of the client; its members come with
/// the jobs that use them.
/// </summary>
public sealed class ShopState
{
}
