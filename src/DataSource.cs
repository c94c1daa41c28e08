/// <summary>
/// How far a deflate or inflate call flushes: not at all, to a byte boundary, or to the end.
/// </summary>
public enum DataSource
{
    None,
    Sync,
    Finish
}
