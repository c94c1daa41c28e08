/// <summary>
/// One translation override: the key lhj and its texts lhk.
/// </summary>
public sealed class LocalizedEntry
{
    [Column("A")]
    public string lhj;

    [Column("B")]
    public string[] lhk;
}
