using System;
using System.Collections.Generic;

/// <summary>
/// Runs a battle's records in time order, one tick at a time. A record is due once its UpdateTime
/// is reached and books its next step through it; one that books none is finished and leaves the
/// field. The random stream comes from the seed, so the same battle always plays out the same way.
/// </summary>
public sealed class BattleEngine
{
    private readonly Dictionary<int, Dictionary<int, IUnitRecord>> sides = new Dictionary<int, Dictionary<int, IUnitRecord>>();
    private readonly List<IUnitRecord> queue = new List<IUnitRecord>();
    private readonly List<AttackEvent> attacks = new List<AttackEvent>();
    private readonly Random random;
    private readonly int tickLength;
    private long now;

    /// <summary>
    /// tickLength is in milliseconds.
    /// </summary>
    public BattleEngine(int seed, int tickLength)
    {
        random = new Random(seed);
        this.tickLength = tickLength;
    }

    public int NextRandom()
    {
        return random.Next();
    }

    /// <summary>
    /// The battle time in milliseconds.
    /// </summary>
    public long CurrentTick()
    {
        return now;
    }

    public int TickLength()
    {
        return tickLength;
    }

    public string VersionTag()
    {
        return ArmyUnit.BATTLE_ENGINE_VERSION;
    }

    /// <summary>
    /// The records of one side still on the field, by unit ID.
    /// </summary>
    public Dictionary<int, IUnitRecord> GetUnits(int side)
    {
        Dictionary<int, IUnitRecord> units;
        if (!sides.TryGetValue(side, out units))
        {
            sides[side] = units = new Dictionary<int, IUnitRecord>();
        }
        return units;
    }

    public IUnitRecord FindUnit(int id)
    {
        IUnitRecord record = null;
        foreach (Dictionary<int, IUnitRecord> units in sides.Values)
        {
            if (units.TryGetValue(id, out record))
            {
                break;
            }
        }
        return record;
    }

    public void Add(IUnitRecord record)
    {
        GetUnits(record.UnitTag)[record.UnitID] = record;
        Insert(record);
    }

    public void Add(AttackEvent attack)
    {
        attacks.Add(attack);
    }

    /// <summary>
    /// Puts a record whose UpdateTime was changed outside its own step back in its place.
    /// </summary>
    public void Reschedule(IUnitRecord record)
    {
        if (queue.Remove(record))
        {
            Insert(record);
        }
    }

    private void Insert(IUnitRecord record)
    {
        int index = queue.BinarySearch(record);
        queue.Insert(index < 0 ? ~index : index, record);
    }

    /// <summary>
    /// One tick: attacks that arrive hit first, so the units they kill leave in this tick; then
    /// every record moves, and every due record takes its step.
    /// </summary>
    public void Step()
    {
        now += tickLength;
        Predicate<AttackEvent> due = a => a.HitTime <= now;
        List<AttackEvent> hits = attacks.FindAll(due);
        attacks.RemoveAll(due);
        foreach (AttackEvent attack in hits)
        {
            attack.Hit();
        }
        foreach (IUnitRecord record in queue)
        {
            record.Refresh(now);
        }
        while (queue.Count > 0 && queue[0].UpdateTime <= now)
        {
            IUnitRecord record = queue[0];
            queue.RemoveAt(0);
            record.SetUpdateTime(now);
            if (record.UpdateTime > now)
            {
                Insert(record);
            }
            else
            {
                GetUnits(record.UnitTag).Remove(record.UnitID);
            }
        }
    }
}
