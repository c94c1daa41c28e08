namespace Mineria.Network
{
    /// <summary>
    /// The payload a command sends; its [Column] fields go on the wire.
    /// </summary>
    public class BaseRequest
    {
    }
}
