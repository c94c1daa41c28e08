/// <summary>
/// The looks of an item badge in a grid (rn); the prefab gives the one look for each.
/// </summary>
public static class rm
{
    public enum rn { Default, Full }
}
