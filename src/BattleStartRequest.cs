/*
 * Declares id 516, the only command in these files that calls SetBlocking(false).
 */
using Mineria.Network;

public sealed class BattleStartRequest : CommandBase<BattleRequestPayload, BattleResponsePayload> {
    public BattleStartRequest() : base(516, "actionPlan/getUpgradesOf") {
        this.SetBlocking(false);
    }
}
