using System;

/// <summary>
/// A resource cell's stock (Inventory) and the harvest of the army on it: Production per hour since
/// LastHarvest, up to HarvestCapacity.
/// </summary>
public sealed class CellResource
{
    [Column("A")]
    public long Inventory;
    [Column("B")]
    public long Production;
    [Column("C")]
    public long HarvestCapacity;
    [Column("D")]
    public DateTime LastHarvest;
    [Column("E")]
    public long Capacity;

    public float CalculateAccumulatedResource()
    {
        return (float)Math.Min(Math.Min(HarvestCapacity, Inventory), Production * (ServerClock.Now() - LastHarvest).TotalHours);
    }
}
