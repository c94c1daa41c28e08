/*
 * Declares two request commands, each tying a request and response record pair to a numeric code
 * and a looked-up string.
 */
using Mineria.Network;

public sealed class ShopRequest : CommandBase<AlphaRecord, BetaRecord>
{
    public ShopRequest() : base(920, MessageFactory.LookupString(1648952077))
    {

    }
}
public sealed class MailRequest : CommandBase<GammaRecord, DeltaRecord>
{
    public MailRequest() : base(410, MessageFactory.LookupString(1648954119))
    {

    }
}
