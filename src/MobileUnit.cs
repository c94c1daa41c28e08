using System;
using System.Collections.Generic;
using Mineria.Data;

/// <summary>
/// A unit that walks about its city from point to point: at lastPoint, it walks to the waypoints one
/// after another (Walk, arriving at ArrivalTime on the server clock), then stands (Idle) since idleSince.
/// bubble holds the bubble it shows. UpdateState runs it each step of its dispatcher; false once it has nothing left to do.
/// </summary>
public abstract class MobileUnit : ObservableEntity, IPositioned
{
    protected SlotInfo city;
    protected Fix64Point lastPoint;
    protected readonly List<Fix64Point> waypoints = new List<Fix64Point>();
    protected int bubble;
    protected DateTime idleSince = DateTime.UtcNow;
    public ArmyView ArmyViewInfo;
    protected ArmyUnitData stats;
    protected UnitAction action;
    protected IPositioned destination;
    protected readonly DisposableEvent attackPerformed = new DisposableEvent();
    private Fix64Point walkTarget;
    private float walkStart;

    public float ArrivalTime;

    protected MobileUnit(SlotInfo city, int type)
    {
        this.city = city;
        GridCell cell = city.GetCell(type, 1);
        if (cell != null)
        {
            ArmyViewInfo = cell.ArmyViewInfo;
            stats = cell.Stats;
        }
    }

    public UnitAction Action { get { return action; } }

    /// <summary>Where the unit is now: on a walk, that far along its way.</summary>
    public Fix64Point Position
    {
        get
        {
            if (action != UnitAction.Walk || ArrivalTime <= walkStart)
                return lastPoint;
            float done = Math.Min(1f, (ServerClock.GetSecondsSinceStart() - walkStart) / (ArrivalTime - walkStart));
            return Fix64Point.Lerp(lastPoint, walkTarget, (Fix64)done);
        }
    }

    public abstract bool UpdateState();

    /// <summary>Reaches the waypoint walked to, if walking; then walks to the next one or stands.</summary>
    protected void NextWaypoint()
    {
        if (action == UnitAction.Walk)
            lastPoint = walkTarget;
        BeginUpdate();
        if (waypoints.Count > 0)
        {
            walkTarget = waypoints[0];
            waypoints.RemoveAt(0);
            walkStart = ServerClock.GetSecondsSinceStart();
            float speed = stats == null || stats.MoveSpeed <= 0 ? 1f : stats.MoveSpeed;
            ArrivalTime = walkStart + (float)Fix64Point.Distance(lastPoint, walkTarget) / speed;
            _SetProperty("Action", ref action, UnitAction.Walk);
        }
        else
        {
            idleSince = DateTime.UtcNow;
            _SetProperty("Action", ref action, UnitAction.Idle);
        }
        EndUpdate();
    }

    /// <summary>Sets out for a point beside the building.</summary>
    protected void WalkTo(Building target)
    {
        Point point = target.FindSpawnPoint();
        destination = new MapPositionNode(new Fix64Point(point.X, point.Y));
        waypoints.Clear();
        waypoints.Add(new Fix64Point(point.X, point.Y));
        if (action != UnitAction.Walk)
            NextWaypoint();
    }

    /// <summary>Plans a walk to the cell if it lies on the city's free ground (the grid); false otherwise.</summary>
    protected bool PlanWalk(Point cell, bool[,] grid)
    {
        if (cell.X < 0 || cell.Y < 0 || cell.X >= grid.GetLength(0) || cell.Y >= grid.GetLength(1) || !grid[cell.X, cell.Y])
            return false;
        waypoints.Clear();
        waypoints.Add(new Fix64Point(cell.X, cell.Y));
        return true;
    }

    protected override void _DisposeInternal()
    {
        attackPerformed.Dispose();
        base._DisposeInternal();
    }
}
