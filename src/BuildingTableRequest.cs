using Mineria.Network;

/// <summary>
/// The request of the building table command.
/// </summary>
public sealed class BuildingTableRequest : BaseRequest
{
}
