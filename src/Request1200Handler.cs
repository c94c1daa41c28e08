/*
 * Binds command id 1200, named SwapBurdens, to ArmyRequestPayload and BaseResponse.
 */
using Mineria.Network;

public sealed class Request1200Handler:CommandBase<ArmyRequestPayload,BaseResponse>{
public Request1200Handler():base(1200,"SwapBurdens"){
}
}
