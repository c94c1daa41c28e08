/// <summary>
/// Declares three network commands, each binding a request and response record type to a numeric
/// command id and a looked-up name; the gift pass command turns automatic retry off.
/// </summary>
public sealed class GuildMemberRequest : CommandBase<AlphaRecord, BetaRecord> {
  public GuildMemberRequest() : base( 927, MessageFactory.LookupString( 1648951352 ) ) {
  }
}

public sealed class CityRequest : CommandBase<GammaRecord, DeltaRecord> {
  public CityRequest() : base( 421, MessageFactory.LookupString( 1648953374 ) ) {
  }
}

public sealed class GiftPassRequest : CommandBase<BuildRequest, BuildResponse> {
  public GiftPassRequest() : base( 129, MessageFactory.LookupString( 1648956257 ) ) {
    SetAutoRetry( false );
  }
}
