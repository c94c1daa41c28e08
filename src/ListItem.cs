using UnityEngine;

/// <summary>
/// One tab of a ScrollList: its id, title, symbol sprite (shown on the child named IconName, moved by
/// Position, sized SymbolSize where given) and a badge count.
/// </summary>
public class ListItem
{
    public string ItemId;
    public string Title;
    public string Symbol;
    public Vector2 Position;
    public int ItemCount;
    public string IconName;
    public Vector2 SymbolSize;
}
