/// <summary>
/// What an ItemDetailControl shows: its main and content prefabs, the keys of its bottom and top texts
/// and of the message a click shows.
/// </summary>
public sealed class ItemDetailContent
{
    public string ContentPrefab;
    public string MainPrefab;
    public string BottomTextKey;
    public string TopTextKey;
    public string ClickMessageKey;
}
