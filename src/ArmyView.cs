/// <summary>
/// How a unit kind is shown; ProjectileLevel picks the projectile when an attack names none.
/// </summary>
public sealed class ArmyView
{
    public int ProjectileLevel;
    public string PrefabName;
    public float Scale;
}
