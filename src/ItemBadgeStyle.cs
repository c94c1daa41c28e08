/// <summary>
/// The looks of an item badge in a grid (Kind); the prefab gives the one look for each.
/// </summary>
public static class ItemBadgeStyle
{
    public enum Kind { Default, Full }
}
