using Mineria;
using Mineria.Data;
using Mineria.Network;
/// <summary>
/// Requests the profile data from the server.
/// </summary>
public sealed class ProfileRequest : CommandBase<GammaRecord, DeltaRecord> {
    /// <summary>
    /// SetAutoRetry(false) is applied to every instance right after the base constructor.
    /// </summary>
    public ProfileRequest() : base(404, k.chj.bap) {
        SetAutoRetry(false);
    }
}
