/// <summary>
/// Command type pairing BattleRequestPayload with BattleResponsePayload; its base receives 506 and
/// a looked-up string.
/// </summary>
public sealed class TaskRequestHandler : CommandBase<BattleRequestPayload, BattleResponsePayload> {
    public TaskRequestHandler() : base(506, MessageFactory.LookupString(1648957259)) {
    }
}
