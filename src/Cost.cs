using System;

/// <summary>
/// The price of a building level or a research: crystal, mithril, gold, seconds, gems and an item,
/// and the building type and level it needs first.
/// </summary>
public sealed class Cost : ICloneable
{
    [Column("A")]
    public long costMetal;
    [Column("B")]
    public long costMineral;
    [Column("C")]
    public long costEnergy;
    [Column("D")]
    public long costTime;
    [Column("E")]
    public long costGem;
    [Column("F")]
    public ServiceHub.Model.Item costItem;
    [Column("G")]
    public long unlockType = -1;
    [Column("H")]
    public long unlockLevel;
    /// <summary>The power the level adds.</summary>
    [Column("I")]
    public long Points;

    /// <summary>A copy, the item shared.</summary>
    public object Clone()
    {
        return MemberwiseClone();
    }

    /// <summary>
    /// A copy with the resources and the time scaled, each rounded up.
    /// </summary>
    public Cost ScaleBy(float resourceRatio, float timeRatio)
    {
        Cost cost = (Cost)MemberwiseClone();
        cost.costMetal = (long)Math.Ceiling(costMetal * resourceRatio);
        cost.costMineral = (long)Math.Ceiling(costMineral * resourceRatio);
        cost.costEnergy = (long)Math.Ceiling(costEnergy * resourceRatio);
        cost.costTime = (long)Math.Ceiling(costTime * timeRatio);
        return cost;
    }

    /// <summary>
    /// Gems for the resources the city lacks.
    /// </summary>
    public double GetShortfallGemCost(SlotInfo city)
    {
        long missing = Math.Max(0, costMetal - city.CrystalAvailable) + Math.Max(0, costMineral - city.MithrilAvailable) + Math.Max(0, costEnergy - city.GoldAvailable);
        return missing * PlayerStats.Current.GemsPerResource;
    }

    /// <summary>
    /// Gems to have it at once: the lacking resources, the time and the gem price.
    /// </summary>
    public double GetGemCost(SlotInfo city)
    {
        return GetShortfallGemCost(city) + PlayerStats.Current.GetTimeGemCost(costTime) + costGem;
    }

    /// <summary>
    /// Buys with gems the resources the city lacks for it.
    /// </summary>
    public void BuyShortfall(SlotInfo city)
    {
        city.BuyResources(PlayerState.Current, Math.Max(0, costMetal - city.CrystalAvailable), Math.Max(0, costMineral - city.MithrilAvailable), Math.Max(0, costEnergy - city.GoldAvailable));
    }
}
