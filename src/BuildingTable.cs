/// <summary>
/// Command type with BuildingTableRequest and BuildingTableResponse, built with 304 and a looked-up
/// name.
/// </summary>
public sealed class BuildingTable : CommandBase<BuildingTableRequest, BuildingTableResponse>
{
    public BuildingTable() : base(304, MessageFactory.LookupString(1648956739)) {}
}
