public sealed class ConfigEntry {
    [Column("A")]
    public int categoryId;
    [Column("B")]
    public int minLevel;
    [Column("C")]
    public int tier;
    [Column("D")]
    public int sortOrder;
    [Column("E")]
    public string nameKey;
    [Column("F")]
    public string descriptionKey;
    [Column("G")]
    public string iconKey;
    [Column("H")]
    public long requirement;
    /// <summary>
    /// Each option becomes one donation button: Beta picks the resource, Gamma the cost, Delta the
    /// points.
    /// </summary>
    [Column("I")]
    public ResourceAmounts[] options;
    public ConfigEntry() {
    }
    [Exposed]
    public string Name {
        get {
            return Localization.Get(nameKey);
        }
    }
}
