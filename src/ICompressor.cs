/// <summary>
/// Declares three unrelated contracts. ICompressor offers Process and Compute overloads over a
/// single byte, a whole array, or an offset and count; each form either returns a new array or
/// writes into an output array at an offset and returns an int. It also has a Process overload
/// taking a flag and a BinaryBlobBase, and overloads that take only a length. ITimeScaler sets a
/// float time scale, and IBattleContext exposes battle settings, grids for both sides, and lookup
/// methods.
/// </summary>
public interface ICompressor {
    void Process(bool flag, BinaryBlobBase source);
    int Process(int length);
    int Compute(int length);
    byte[] Process(byte input);
    int Process(byte input, byte[] output, int outputOffset);
    byte[] Process(byte[] input);
    byte[] Process(byte[] input, int offset, int count);
    int Process(byte[] input, byte[] output, int outputOffset);
    int Process(byte[] input, int offset, int count, byte[] output, int outputOffset);
    byte[] Compute(byte[] input);
    byte[] Compute(byte[] input, int offset, int count);
    int Process(byte[] output, int outputOffset);
    int Compute(byte[] input, byte[] output, int outputOffset);
    int Compute(byte[] input, int offset, int count, byte[] output, int outputOffset);
}
public interface ITimeScaler {
    void SetTimeScale(float scale);
}
/// <summary>
/// Most area queries take a side and a filter integer, then describe the area as a plain rectangle,
/// a fixed-point center and radius, or a Fix64Rect.
/// </summary>
public interface IBattleContext {
    BattleEngine Engine {
        get;
    }
    int CommandDelay {
        get;
    }
    IGrid AttackerGrid {
        get;
    }
    IGrid DefenderGrid {
        get;
    }
    int ViewOffsetX {
        get;
    }
    int ViewOffsetY {
        get;
    }
    float AttackerPowerToHonorRatio {
        get;
    }
    int MaxUnitsOnBattleField {
        get;
    }
    IResourceStatus ArmyLoad {
        get;
    }
    void Query(int side, int filter, int x, int y, int width, int height);
    System.Collections.Generic.List<IBattleUnit> Query(int side, int filter, Mineria.Data.Fix64Point center, Mineria.Data.Fix64 radius);
    System.Collections.Generic.List<IBattleUnit> Find(int side, int filter, Mineria.Data.Fix64Point center, Mineria.Data.Fix64 radius);
    System.Collections.Generic.List<IBattleUnit> Query(int side, int filter, Mineria.Data.Fix64Rect area);
    int Find(int id);
    int Resolve(int id);
    /// <summary>
    /// This overload returns a plain object and also receives an IMovementListener; PollPath takes
    /// an object and returns a bool.
    /// </summary>
    object Query(int side, int filter, int fromX, int fromY, int toX, int toY, int speed, IMovementListener listener);
    bool PollPath(object request);
    GridCell Query(int type, int level, int side);
    BuildingDefinition QueryBuilding(int type, int level, int side);
    TargetStrategy QueryStrategy(int troopType, int side);
    Mineria.Data.Fix64Rect QueryArea(int side);
    int QueryMargin(int side);
    UnitInfo QueryProjectile(int index);
}
