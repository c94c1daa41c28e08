/// <summary>
/// Maps entries and retry, timeout and cache settings to columns A–D; 28800 seconds is eight hours.
/// </summary>
public sealed class ClientConfig {
    [Column("A")]
    public ConfigEntry[] Entries = null;
    [Column("B")]
    public int RetryCount = 30;
    [Column("C")]
    public int TimeoutSeconds = 900;
    [Column("D")]
    public int CacheSeconds = 28800;
}
