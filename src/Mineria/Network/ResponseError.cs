namespace Mineria.Network
{
    /// <summary>
    /// Why the server refused a command: Id is a ServerErrorCode value.
    /// </summary>
    public sealed class ResponseError
    {
        [Column("A")]
        public int Id;
    }
}
