/// <summary>
/// Unit types below TroopTypeBase are buildings; a troop's unit type is TroopTypeBase plus its troop type.
/// </summary>
public static class StatHelper
{
    public const int TroopTypeBase = 1000;

    public static bool IsBuilding(IBattleUnit unit)
    {
        return unit.UnitType < TroopTypeBase;
    }

    /// <summary>The target kind a troop type is: bit 1, a troop.</summary>
    public static int GetTargetType(int troopType)
    {
        return 1;
    }

    public static int ToTroopType(int unitType)
    {
        return unitType - TroopTypeBase;
    }
}
