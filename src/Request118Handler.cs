/*
 * Binds command id 118, named RewardClaim, to the MoveRequest and MoveResponse types.
 */
using Mineria.Network;

public sealed class Request118Handler:CommandBase<MoveRequest,MoveResponse>{
public Request118Handler():base(118,"RewardClaim"){
}
}
