/// <summary>
/// Pair of strings read from columns A and B as key and value.
/// </summary>
public sealed class KeyValueEntry
{
    [Column("A")]
    public string Key;

    [Column("B")]
    public string Value;
}
