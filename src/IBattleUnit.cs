/// <summary>
/// Declares two unrelated contracts. IBlockTransform offers block and final transforms, each either
/// without arguments or over input and output buffers with offsets and a count, all returning an
/// int. IBattleUnit is a positioned, change-notifying view of one unit in battle.
/// </summary>
public interface IBlockTransform {
    int TransformBlock();
    int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
    int TransformFinal();
    int TransformFinal(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);
}
/// <summary>
/// Inheriting INotifyPropertyChanged and IPositioned means every unit also carries a
/// PropertyChanged event and a fixed-point Position besides the members below.
/// </summary>
public interface IBattleUnit : System.ComponentModel.INotifyPropertyChanged, IPositioned {
    string UnitName {
        get;
    }
    int UnitType {
        get;
    }
    int UnitLevel {
        get;
    }
    int UnitAmount {
        get;
    }
    int AliveUnitAmount {
        get;
    }
    OwnerKind OwnerType {
        get;
    }
    ArmyView ArmyViewInfo {
        get;
    }
    ArmyUnitData ArmyUnitInfo {
        get;
    }
    bool IsInvincible {
        get;
    }
    bool IsUpgrading {
        get;
    }
    bool HasStationedUnits {
        get;
    }
    /// <summary>
    /// IsSelected is the only property here with a setter; all other properties are read-only.
    /// </summary>
    bool IsSelected {
        get;
        set;
    }
    bool IsShielded {
        get;
    }
    bool IsSuddenDeath {
        get;
    }
    Mineria.Data.Fix64 Health {
        get;
    }
    long Capacity {
        get;
    }
    float Honor {
        get;
    }
    bool ShowArmyCampOnIdle {
        get;
    }
    bool ShowLoadingCircle {
        get;
    }
    BuildingInfo BuildingData {
        get;
    }
    CoatOfArms GuildCoA {
        get;
    }
    IBattleUnit Opponent {
        get;
    }
    UnitAction Action {
        get;
    }
    IPositioned Target {
        get;
    }
    float ArrivalTime {
        get;
    }
    /// <summary>
    /// Subscribe and Unsubscribe come in matching pairs, one taking a handler and one
    /// parameterless; the fifth overload takes a fixed-point value and a tick instead.
    /// </summary>
    void Subscribe(UnitEventHandler handler);
    void Unsubscribe(UnitEventHandler handler);
    void Subscribe();
    void Unsubscribe();
    void Subscribe(Mineria.Data.Fix64 value, int tick);
}
