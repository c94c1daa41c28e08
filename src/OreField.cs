/// <summary>
/// The ores a war city harvests: how much an hour, and how much a harvest can take at most.
/// </summary>
public sealed class OreField
{
    public long Production;
    public long HarvestCapacity;
}
