/// <summary>
/// A projectile: its speed in cells per second (0 hits at once), the radius it hits around a
/// position it is aimed at, and the damage type passed to the units it hits.
/// </summary>
public sealed class UnitInfo
{
    public int Speed;
    public float Radius;
    public int DamageType;
}
