/// <summary>
/// A building kind at one level; its other members come with the jobs that use them.
/// </summary>
public sealed class BuildingDefinition
{
    public string Name;
    public bool IsDefense;
    public float DefenseHonor;
    public int Kind;
}
