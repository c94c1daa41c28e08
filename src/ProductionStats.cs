/// <summary>
/// Data row holding id, level, base cost, base time, power and max level, read from columns A to F.
/// </summary>
public sealed class ProductionStats {
    [Column("A")]
    public int id;
    [Column("B")]
    public int level;
    [Column("C")]
    public int baseCost;
    [Column("D")]
    public int baseTime;
    [Column("E")]
    public int power;
    [Column("F")]
    public int maxLevel;
    public ProductionStats() {
    }
}
