/*
 * Declares a command sending BattleRequestPayload under id 519, expecting only BaseResponse.
 */
using Mineria.Network;

public sealed class BattleRequest : CommandBase<BattleRequestPayload, BaseResponse> {
    public BattleRequest() : base(519, "actionPlan/upgradeNoResponse") {
    }
}
