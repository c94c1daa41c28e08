/// <summary>
/// Comparable, batchable unit record exposing hash, ID, tag, update time and view awareness, with
/// time-based refresh, stamp and reset methods; IUnitFactory creates records from an ID and a name.
/// </summary>
public interface IUnitRecord : System.IComparable<IUnitRecord>, Mineria.Data.IBatchableUpdate {
    int Hash {
        get;
    }
    int UnitID {
        get;
    }
    int UnitTag {
        get;
    }
    long UpdateTime {
        get;
    }
    bool IsViewAware {
        get;
    }
    void Refresh(long time);
    void SetUpdateTime(long time);
    bool Refresh(long time, string source);
    void Stamp(long time);
    void Reset(long time);
}
public interface IUnitFactory {
    IUnitRecord CreateRecord(int unitId, string name);
}
