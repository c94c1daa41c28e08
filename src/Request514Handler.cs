/*
 * Binds command id 514, named DailyTaskReward, to the battle request and response payloads.
 */
using Mineria.Network;

public sealed class Request514Handler:CommandBase<BattleRequestPayload,BattleResponsePayload>{
public Request514Handler():base(514,"DailyTaskReward"){
}
}
