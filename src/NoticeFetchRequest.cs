using Mineria;
using Mineria.Data;
using Mineria.Network;
/// <summary>
/// Requests the notices from the server.
/// </summary>
public sealed class NoticeFetchRequest : CommandBase<AlphaRecord, BetaRecord> {
    /// <summary>
    /// Takes no arguments. Every instance passes the same fixed values to the base.
    /// </summary>
    public NoticeFetchRequest() : base(919, k.chj.bat.baq) { }
}
