/// <summary>
/// Fetches the item list of a cell's detail view.
/// </summary>
public sealed class BuildCommand : CommandBase<BuildRequest, BuildResponse>
{
    public BuildCommand() : base(140, "BuildCommand")
    {
    }
}
