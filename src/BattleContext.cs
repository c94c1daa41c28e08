using System;
using System.Collections.Generic;
using Mineria.Data;

/// <summary>
/// The field a battle runs on: its engine with the units of each side, the grid they walk on, the
/// troop, building and projectile definitions, and the spatial queries the units make. Side 1
/// attacks and side 2 defends. A filter holds the kinds of units to find: bit 1 troops, bit 2
/// buildings. A battle report's replay comes as one: its report (hzm) and the troops each side
/// brought, which Deploy puts on an open field.
/// </summary>
public sealed class BattleContext : IBattleContext
{
    private readonly PathCalculator calculator = new PathCalculator();
    private int nextUnitId = 1;

    public BattleContext(IGrid grid, int seed, int tickLength, IResourceStatus armyLoad)
    {
        Engine = new BattleEngine(seed, tickLength);
        DefenderGrid = grid;
        calculator.SetGrid(grid);
        ArmyLoad = armyLoad;
    }

    /// <summary>
    /// An open 20 by 20 field with 100 ms ticks, the same seed for every replay.
    /// </summary>
    public BattleContext() : this(OpenField(), 7, 100, new BattleLoot(0, 0))
    {
    }

    public BattleReport2 hzm;
    public ServiceHub.Model.Troop[] Attackers;
    public ServiceHub.Model.Troop[] Defenders;

    public readonly Dictionary<(int, int), GridCell> Troops = new Dictionary<(int, int), GridCell>();
    public readonly Dictionary<(int, int), BuildingDefinition> Buildings = new Dictionary<(int, int), BuildingDefinition>();
    public readonly Dictionary<int, UnitInfo> Projectiles = new Dictionary<int, UnitInfo>();
    /// <summary>
    /// The zone each side holds; a side's troops search only theirs, grown by ZoneMargin.
    /// </summary>
    public readonly Dictionary<int, Fix64Rect> Zones = new Dictionary<int, Fix64Rect>();

    public BattleEngine Engine { get; }
    public IGrid DefenderGrid { get; }
    public IResourceStatus ArmyLoad { get; }
    public IGrid AttackerGrid { get; set; }
    public int CommandDelay { get; set; }
    public int ViewOffsetX { get; set; }
    public int ViewOffsetY { get; set; }
    public float AttackerPowerToHonorRatio { get; set; }
    public int MaxUnitsOnBattleField { get; set; }
    public int ZoneMargin { get; set; }
    /// <summary>
    /// The unit space a station releases at once.
    /// </summary>
    public int DeploySpace { get; set; }

    private static BoolGrid OpenField()
    {
        BoolGrid grid = new BoolGrid(20, 20);
        for (int x = 0; x < 20; x++)
            for (int y = 0; y < 20; y++)
                grid[x, y] = true;
        return grid;
    }

    /// <summary>
    /// Puts the attackers on the field's left and the defenders on its right, a row a troop kind.
    /// Every kind has the same figures, scaled by its level (health 100, power 10, one cell's
    /// range, a shot a second, 2 cells a second), as the server weighs the troops when it decides.
    /// </summary>
    public void Deploy()
    {
        Projectiles[0] = new UnitInfo { Speed = 10, DamageType = 2 };
        for (int side = 1; side <= 2; side++)
        {
            ServiceHub.Model.Troop[] troops = side == 1 ? Attackers : Defenders;
            for (int i = 0; i < troops.Length; i++)
            {
                int type = troops[i].Type, level = troops[i].Level;
                Troops[(type, level)] = new GridCell
                {
                    TypeId = type,
                    Power = level,
                    Stats = Figures(level),
                    ArmyViewInfo = new ArmyView { PrefabName = "Battle/Troop" + type, Scale = 1f },
                };
                Query(type, level, (int)troops[i].Amount, side == 1 ? 2 : 17, 4 + 3 * i, side);
            }
        }
    }

    /// <summary>
    /// A troop kind's figures at a level, the same for every kind; the troop table's rows take them
    /// too, as their Fix64 values do not come with the game data.
    /// </summary>
    public static ArmyUnitData Figures(int level)
    {
        return new ArmyUnitData { UnitHealth = (Fix64)(100 * level), MoveSpeed = 2, DefaultAttackInfo = new AttackData { Power = (Fix64)(10 * level), Range = 1, Cooldown = 1000, TargetType = 3 } };
    }

    /// <summary>
    /// Steps the engine until side 1 or side 2 has no unit left, or until timeLimit milliseconds
    /// have passed. Returns the side left standing, or 0.
    /// </summary>
    public int Run(long timeLimit)
    {
        while (IsFighting(timeLimit))
        {
            Engine.Step();
        }
        return Find(2) == 0 && Find(1) > 0 ? 1 : Find(1) == 0 && Find(2) > 0 ? 2 : 0;
    }

    /// <summary>
    /// Whether both sides still have units and timeLimit milliseconds have not passed.
    /// </summary>
    public bool IsFighting(long timeLimit)
    {
        return Find(1) > 0 && Find(2) > 0 && Engine.CurrentTick() < timeLimit;
    }

    /// <summary>
    /// Puts amount troops of a type and level on the field at x, y, for a side.
    /// </summary>
    public void Query(int type, int level, int amount, int x, int y, int side)
    {
        GridCell troop = Query(type, level, side);
        Engine.Add(new ArmyUnit(nextUnitId++, side, StatHelper.TroopTypeBase + type, level, amount, troop.ArmyViewInfo, troop.Stats, x, y, 0, false, null, this));
    }

    /// <summary>
    /// The units whose footprint lies within radius of center; a negative radius finds all.
    /// </summary>
    public List<IBattleUnit> Find(int side, int filter, Fix64Point center, Fix64 radius)
    {
        Fix64Circle circle = new Fix64Circle { Center = center, Radius = radius };
        return Select(side, filter, unit => radius < Fix64.Zero || circle.IntersectWith(new Fix64Rect
        {
            Center = unit.Position,
            Width = (Fix64)unit.ArmyUnitInfo.TileSize,
            Height = (Fix64)unit.ArmyUnitInfo.TileSize
        }));
    }

    public List<IBattleUnit> Query(int side, int filter, Fix64Point center, Fix64 radius)
    {
        return Find(side, filter, center, radius);
    }

    public List<IBattleUnit> Query(int side, int filter, Fix64Rect area)
    {
        return Select(side, filter, unit => area.Left <= unit.Position.X && unit.Position.X <= area.Right && area.Bottom <= unit.Position.Y && unit.Position.Y <= area.Top);
    }

    private List<IBattleUnit> Select(int side, int filter, Func<IBattleUnit, bool> where)
    {
        List<IBattleUnit> units = new List<IBattleUnit>();
        foreach (IUnitRecord record in Engine.GetUnits(side).Values)
        {
            IBattleUnit unit = record as IBattleUnit;
            if (unit != null && (filter & (StatHelper.IsBuilding(unit) ? 2 : 1)) != 0 && where(unit))
            {
                units.Add(unit);
            }
        }
        return units;
    }

    /// <summary>
    /// The number of units of a side on the field.
    /// </summary>
    public int Find(int side)
    {
        return Engine.GetUnits(side).Count;
    }

    public int Resolve(int side)
    {
        return DeploySpace;
    }

    /// <summary>
    /// Asks for a path from one cell to another in unit coordinates; PollPath hands it to the
    /// listener, keeping every step-th cell and the last.
    /// </summary>
    public object Query(int fromX, int fromY, int toX, int toY, int limitX, int limitY, int step, IMovementListener listener)
    {
        return calculator.BeginCalculate(fromX + ViewOffsetX, fromY + ViewOffsetY, toX + ViewOffsetX, toY + ViewOffsetY, limitX, limitY, (listener, step));
    }

    /// <summary>
    /// Delivers a finished path, returning false when it is empty; a path still being computed
    /// stays pending.
    /// </summary>
    public bool PollPath(object request)
    {
        IAsyncResult handle = (IAsyncResult)request;
        if (!handle.IsCompleted)
        {
            return true;
        }
        (IMovementListener listener, int step) = ((IMovementListener, int))handle.AsyncState;
        List<Point> points = calculator.EndCalculate(handle);
        List<Fix64Point> path = new List<Fix64Point>();
        for (int i = 0; points != null && i < points.Count; i++)
        {
            if ((i + 1) % step == 0 || i == points.Count - 1)
            {
                path.Add(new Fix64Point(points[i].X - ViewOffsetX, points[i].Y - ViewOffsetY));
            }
        }
        listener.ReportMovement(this, Engine.CurrentTick(), path);
        return path.Count > 0;
    }

    public GridCell Query(int type, int level, int side)
    {
        return Troops[(type, level)];
    }

    public BuildingDefinition QueryBuilding(int type, int level, int side)
    {
        return Buildings[(type, level)];
    }

    public UnitInfo QueryProjectile(int index)
    {
        return Projectiles[index];
    }

    public TargetStrategy QueryStrategy(int troopType, int side)
    {
        return Zones.ContainsKey(side) ? TargetStrategy.Zone : TargetStrategy.Global;
    }

    public Fix64Rect QueryArea(int side)
    {
        return Zones[side];
    }

    public int QueryMargin(int side)
    {
        return ZoneMargin;
    }
}
