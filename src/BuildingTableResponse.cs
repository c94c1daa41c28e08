using Mineria.Network;

/// <summary>
/// The reply of the building table command.
/// </summary>
public sealed class BuildingTableResponse : BaseResponse
{
}
