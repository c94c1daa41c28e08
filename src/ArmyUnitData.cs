using Mineria.Data;

/// <summary>
/// The battle stats of a unit kind: health per unit, movement, footprint and its attacks.
/// </summary>
public sealed class ArmyUnitData
{
    public Fix64 UnitHealth;
    /// <summary>Cells per second; 0 keeps the unit in place.</summary>
    public int MoveSpeed;
    public int StepTile = 1;
    public int TileSize = 1;
    public AttackData DefaultAttackInfo;
    public AttackData[] AttackInfos;
    public bool IsArmyStation;
    public bool IsSuicide;
    public bool IsTrap;
    /// <summary>Chance in 1000 that a dead shield saves the last unit, held for ShieldDuration milliseconds.</summary>
    public int ShieldChance;
    public int ShieldDuration;
    public int Defense;
    public Fix64 Attack_Power { get { return DefaultAttackInfo.Power; } }
    /// <summary>The default attack's power against a target kind (bit 1 troops, bit 2 buildings); 0 where it cannot hit that kind.</summary>
    public Fix64 GetPowerAgainst(int targetType)
    {
        return (DefaultAttackInfo.TargetType & targetType) != 0 ? DefaultAttackInfo.Power : Fix64.Zero;
    }
    public float Health { get { return (float)UnitHealth; } }
    /// <summary>The damage of the default attack per second.</summary>
    public float DPS { get { return DefaultAttackInfo.Cooldown <= 0 ? 0f : (float)DefaultAttackInfo.Power * 1000f / DefaultAttackInfo.Cooldown; } }
    public string AttackType_String { get { return Localization.Get("AttackType" + DefaultAttackInfo.AttackType); } }
    public string AttackTarget_String { get { return Localization.Get("AttackTarget" + DefaultAttackInfo.TargetType); } }
    public string AttackPreference_String { get { return Localization.Get("AttackPreference" + DefaultAttackInfo.Preference); } }
}
