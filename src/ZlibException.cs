/// <summary>
/// Carries only a message, with no inner exception.
/// </summary>
public sealed class ZlibException : System.Exception
{
    public ZlibException(string message)
        : base(message)
    {
    }
}
