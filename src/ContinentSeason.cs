using System;

/// <summary>
/// A continent's season: when it began, its modes and when the throne can next teleport.
/// </summary>
public sealed class ContinentSeason
{
    [Column("A")]
    public DateTime StartTime;
    [Column("B")]
    public DateTime ThroneTeleportTime;
    [Column("C")]
    public bool EnableCrownWar;
    [Column("D")]
    public bool IsElementResourceMode;

    public bool IsThroneTeleportAvailable
    {
        get { return ThroneTeleportTime > ServerClock.Now(); }
    }
}
