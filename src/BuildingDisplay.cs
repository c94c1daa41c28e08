/// <summary>
/// How a building kind looks and sounds in the city view.
/// </summary>
public sealed class BuildingDisplay
{
    /// <summary>The view's prefab.</summary>
    public string hus;
    /// <summary>The sound of a tap on it.</summary>
    public string huv;
    /// <summary>How its weapon turns: -1 by the weapon's direction, else a fixed pose.</summary>
    public int huw;
    /// <summary>The prefab of its icon.</summary>
    public string IconPrefab;
}
