/// <summary>
/// The temple that rules a region.
/// </summary>
public sealed class TempleInfo
{
    public string Name;

    /// <summary>The prefab of the temple's icon.</summary>
    public string IconUI;
}
