/// <summary>
/// A troop entry of a region's record (its units and reinforcements); its members come with the jobs
/// that use them.
/// </summary>
public sealed class Troop2
{
}
