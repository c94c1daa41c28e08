/// <summary>
/// The looks of an item badge in a grid (rn); the prefab gives the one look callers ask for.
/// </summary>
public static class rm
{
    public enum rn { Default }
}
