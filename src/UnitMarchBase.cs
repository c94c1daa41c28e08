/*
 * Drives a unit that marches from a source building to a target building, fights it, and walks
 * back when the target stops being valid. The constructor takes view and stats from the slot's
 * grid cell, marks the source as working and subscribes to map changes. UpdateState is then called
 * repeatedly. It returns false once the unit is idle with no target, after releasing the source.
 */
using System;
using Mineria.Data;

public abstract class UnitMarchBase : MobileUnit {
  protected Building sourceObject;
  protected Building targetObject;
  protected DateTime lastAttackTime;

  protected abstract bool HasValidTarget();

  public UnitMarchBase( SlotInfo slot, Building source, Building target, int level, bool startAtSource ) : base( slot, 9 ) {
    GridCell cell = slot.GetCell( 9, level );
    ArmyViewInfo = cell.ArmyViewInfo;
    stats = cell.Stats;

    Point start;
    if ( startAtSource ) {
      start = source.FindSpawnPoint();
    } else {
      start = target.FindSpawnPoint();
    }
    lastPoint.X = (Fix64)start.X;
    lastPoint.Y = (Fix64)start.Y;

    sourceObject = source;
    sourceObject.IsWorking = true;
    city.AddChangedHandler( _OnMapChanged );
    SetTarget( target );
  }

  public void SetTarget( Building target ) {
    targetObject = target;
    // MinValue lets the first attack on a new target fire without waiting for a cooldown.
    lastAttackTime = DateTime.MinValue;
    WalkTo( targetObject );
  }

  public void ClearTarget() {
    targetObject = null;
    WalkTo( sourceObject );
  }

  public override bool UpdateState() {
    switch ( Action ) {
    case UnitAction.Idle:
      if ( targetObject != null ) {
        if ( HasValidTarget() ) {
          Fix64Point targetPosition = new Fix64Point( targetObject.X, targetObject.Y );
          // Attack range is one and a half half-tiles: a TileSize of 4 gives 3 units.
          if ( Fix64Point.Distance( lastPoint, targetPosition ) < (Fix64)( targetObject.Info.Model.TileSize / 2.0 * 1.5 ) ) {
            BeginUpdate();
            _SetProperty<UnitAction>( MessageFactory.LookupString( 1648895502 ), ref action, UnitAction.Attack );
            _SetProperty<IPositioned>( MessageFactory.LookupString( 1648973414 ), ref destination, new MapPositionNode( targetPosition ) );
            EndUpdate();
          } else {
            WalkTo( targetObject );
          }
        } else {
          ClearTarget();
        }
      } else {
        sourceObject.IsWorking = false;
        return false;
      }
      break;
    case UnitAction.Walk:
      if ( targetObject != null && !HasValidTarget() ) {
        ClearTarget();
      } else if ( ArrivalTime <= ServerClock.GetSecondsSinceStart() ) {
        NextWaypoint();
      }
      break;
    case UnitAction.Attack:
      if ( targetObject != null ) {
        if ( !HasValidTarget() ) {
          ClearTarget();
        } else if ( lastAttackTime.AddMilliseconds( stats.DefaultAttackInfo.Cooldown ) < DateTime.UtcNow ) {
          lastAttackTime = DateTime.UtcNow;
          attackPerformed.Invoke( this, null );
          // Range with int arguments excludes the upper bound, so this matches one value in ten: a
          // 10% chance per attack to walk toward the target again.
          if ( UnityEngine.Random.Range( 0, 10 ) == 5 ) {
            WalkTo( targetObject );
          }
        }
      } else {
        ClearTarget();
      }
      break;
    }
    return true;
  }

  public bool IsAvailable {
    get {
      return !HasValidTarget();
    }
  }

  protected override void _DisposeInternal() {
    // Unsubscribes the handler added in the constructor.
    if ( city != null ) {
      city.RemoveChangedHandler( _OnMapChanged );
    }
    base._DisposeInternal();
  }

  void _OnMapChanged( object sender, EventArgs e ) {
    // Any map change re-plans the walk to the target or sends the unit back to its source.
    if ( targetObject != null && HasValidTarget() ) {
      WalkTo( targetObject );
    } else {
      ClearTarget();
    }
  }
}
