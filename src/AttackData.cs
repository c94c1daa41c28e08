using Mineria.Data;

/// <summary>
/// One attack of a unit: damage per unit, reach in cells, cooldown in milliseconds, the target
/// kinds it may hit (bit 1 troops, bit 2 buildings) and its weight among the unit's attacks.
/// </summary>
public sealed class AttackData
{
    public Fix64 Power;
    public int Range;
    public int Cooldown;
    public int TargetType;
    public int AttackType;
    public int BulletInfoIndex;
    public int Prob;
    public bool IsSequential;
    public bool HasSecondaryAttack;
    /// <summary>The target kind the unit goes for first; 0 for none.</summary>
    public int Preference;
}
