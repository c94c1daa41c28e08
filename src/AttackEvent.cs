using System.Collections.Generic;
using Mineria.Data;

/// <summary>
/// An attack in flight. It hits when its projectile has covered the distance to the target.
/// </summary>
public sealed class AttackEvent : IAttackEvent
{
    private readonly IBattleContext map;
    private readonly int side;
    private readonly Fix64 damage;

    public AttackEvent(IBattleContext map, int side, AttackData attack, UnitInfo projectile, IPositioned source, IPositioned target, Fix64 damage, long time)
    {
        this.map = map;
        this.side = side;
        this.damage = damage;
        AttackInfo = attack;
        Info = projectile;
        Source = source;
        Target = target;
        AttackSegment = new Fix64Segment { Start = source.Position, End = target.Position };
        long flight = projectile.Speed > 0 ? (long)(Fix64Point.Distance(source.Position, target.Position) * (Fix64)1000 / (Fix64)projectile.Speed) : 0;
        HitTime = time + flight;
        ArrivalTime = ServerClock.GetSecondsSinceStart() + flight / 1000f;
    }

    public UnitInfo Info { get; }
    public AttackData AttackInfo { get; }
    public float ArrivalTime { get; }
    public IPositioned Source { get; }
    public IPositioned Target { get; }
    public Fix64Segment AttackSegment { get; }
    public long HitTime { get; }

    /// <summary>
    /// A unit target takes the damage itself. An attack aimed at a position hurts every unit of
    /// the other side, of the kinds it may hit, within the projectile's radius of that position.
    /// </summary>
    public void Hit()
    {
        IBattleUnit unit = Target as IBattleUnit;
        List<IBattleUnit> units = unit != null
            ? new List<IBattleUnit> { unit }
            : map.Find(ArmyUnit.MirrorSide(side), AttackInfo.TargetType, Target.Position, (Fix64)Info.Radius);
        foreach (IBattleUnit hit in units)
        {
            if (hit.Health > Fix64.Zero && !hit.IsInvincible)
            {
                hit.Subscribe(damage, Info.DamageType);
            }
        }
    }
}
