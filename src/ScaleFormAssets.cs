/// <summary>
/// Names of shared sprites.
/// </summary>
public static class ScaleFormAssets
{
    public const string UnKnownTech = "UnKnownTech";
}
