/// <summary>
/// Makes the attacks that units fire.
/// </summary>
public static class ActionFactory
{
    /// <summary>
    /// The attack deals its power once for each of the amount units that fire it, and its hit is
    /// booked with the battle's engine.
    /// </summary>
    public static IAttackEvent CreateAttack(IBattleContext map, int side, ArmyUnitData unitData, AttackData attack, UnitInfo projectile, IPositioned source, IPositioned target, int amount, long time)
    {
        AttackEvent attackEvent = new AttackEvent(map, side, attack, projectile, source, target, attack.Power * (Mineria.Data.Fix64)amount, time);
        map.Engine.Add(attackEvent);
        return attackEvent;
    }
}
