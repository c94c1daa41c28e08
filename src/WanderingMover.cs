/// <summary>
/// A unit that walks to points beside a building.
/// </summary>
public sealed class WanderingMover : MobileUnit
{
	private Building _building;

	// Constructor
	public WanderingMover(SlotInfo worker, int turns, Mineria.Data.Point location, Building building, int stage)
		: base(worker, turns)
	{
		// The whole-number start point is converted to fixed-point coordinates.
		lastPoint.X = (Mineria.Data.Fix64)location.X;
		lastPoint.Y = (Mineria.Data.Fix64)location.Y;
		bubble = stage;
		_building = building;
		// Re-registers on every building update so a new destination is picked each time;
		// _DisposeInternal removes it.
		city.AddChangedHandler(_onBuildingUpdated);
		// Picks a first destination straight away instead of waiting for the first update.
		_onBuildingUpdated();
	}

	// Updates the active job
	public override bool UpdateState()
	{
		switch (Action)
		{
			case UnitAction.Idle:
				// Returning false reports that an idle unit has nothing left to update.
				return false;
			case UnitAction.Walk:
				// Arrival is measured against the server clock, not the local frame time.
				if (ArrivalTime <= ServerClock.GetSecondsSinceStart())
				{
					NextWaypoint();
				}
				break;
		}
		return true;
	}

	// Unregisters the building update handler
	protected override void _DisposeInternal()
	{
		if (city != null)
		{
			city.RemoveChangedHandler(_onBuildingUpdated);
		}
		base._DisposeInternal();
	}

	// Picks a new point beside the building
	private void _onBuildingUpdated(object sender, System.EventArgs e)
	{
		_onBuildingUpdated();
	}

	// Picks a new point beside the building
	private void _onBuildingUpdated()
	{
		if (_building != null)
		{
			// The integer overload excludes the upper bound, so each side is picked with roughly
			// even odds.
			switch (UnityEngine.Random.Range(0, 2))
			{
				case 0:
					{
						// Building at (10, 10) with kpk 4 gives cell (10, 8) and waypoint (10,
						// 8.2).
						var point = new Mineria.Data.Point()
						{
							X = _building.X,
							Y = _building.Y - _building.Info.Model.TileSize / 2
						};
						// The waypoint is added only when PlanWalk accepts the point on city.Grid;
						// otherwise the unit keeps its current path.
						if (PlanWalk(point, city.Grid))
						{
							waypoints.Add(new Mineria.Data.Fix64Point(_building.X, _building.Y - _building.Info.Model.TileSize / 2 + 0.2f));
							NextWaypoint();
						}
					}
					break;
				default:
					{
						// Same as above, on the X axis: building at (10, 10) with kpk 4 gives cell
						// (8, 10) and waypoint (8.2, 10).
						var point = new Mineria.Data.Point()
						{
							X = _building.X - _building.Info.Model.TileSize / 2,
							Y = _building.Y
						};
						if (PlanWalk(point, city.Grid))
						{
							waypoints.Add(new Mineria.Data.Fix64Point(_building.X - _building.Info.Model.TileSize / 2 + 0.2f, _building.Y));
							NextWaypoint();
						}
					}
					break;
			}
		}
	}

}
