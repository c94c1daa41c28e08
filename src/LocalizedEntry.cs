/// <summary>
/// One translation override: a key and its texts.
/// </summary>
public sealed class LocalizedEntry
{
    [Column("A")]
    public string Key;

    [Column("B")]
    public string[] Texts;
}
