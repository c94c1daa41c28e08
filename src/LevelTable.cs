/// <summary>
/// One level of the hero: the experience it starts at, its attack, PvP and monster talent points,
/// energy cap and energy regained an hour.
/// </summary>
public sealed class LevelTable
{
    public long Experience;
    public float jgz;
    public int jha;
    public int jhb;
    public int jhc;
    public float jhd;
}
