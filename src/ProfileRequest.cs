using Mineria;
using Mineria.Data;
using Mineria.Network;
/// <summary>
/// Requests the profile data from the server.
/// </summary>
public sealed class ProfileRequest : CommandBase<GammaRecord, DeltaRecord> {
    /// <summary>
    /// fnx(false) is applied to every instance right after the base constructor.
    /// </summary>
    public ProfileRequest() : base(404, k.chj.bap) {
        fnx(false);
    }
}
