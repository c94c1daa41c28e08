using Mineria.Network;
using Mineria.Utils;

/// <summary>
/// Command id 137, "PayloadPurchase", also calls SetAutoRetry(false) when it is constructed.
/// </summary>
public sealed class Request137Handler:CommandBase<BaseRequest,BaseResponse>{
public Request137Handler():base(137,"PayloadPurchase"){
this.SetAutoRetry(false);
}
}
