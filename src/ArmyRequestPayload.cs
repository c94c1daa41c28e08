using Mineria.Network;

/// <summary>
/// The request of the hero and army setup commands.
/// </summary>
public sealed class ArmyRequestPayload : BaseRequest
{
}
