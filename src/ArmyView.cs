/// <summary>
/// How a unit kind is shown; ProjectileLevel picks the projectile when an attack names none.
/// </summary>
public sealed class ArmyView
{
    public int ProjectileLevel;
    public string PrefabName;
    public float Scale;
    /// <summary>The sound the unit makes as it appears; empty for none.</summary>
    public string Sound;
    /// <summary>Which way the sprite faces as drawn: -1 any, 0 or 1 mirrored by facing.</summary>
    public int SpriteDefaultOrientation;
}
