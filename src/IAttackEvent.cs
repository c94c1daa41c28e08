/// <summary>
/// Declares IPositioned, a read-only fixed-point Position, and IAttackEvent, which exposes unit and
/// attack data, an arrival time, source and target positions, and a fixed-point segment.
/// </summary>
public interface IPositioned {
    Mineria.Data.Fix64Point Position {
        get;
    }
}
public interface IAttackEvent {
    UnitInfo Info {
        get;
    }
    AttackData AttackInfo {
        get;
    }
    float ArrivalTime {
        get;
    }
    IPositioned Source {
        get;
    }
    IPositioned Target {
        get;
    }
    Mineria.Data.Fix64Segment AttackSegment {
        get;
    }
}
