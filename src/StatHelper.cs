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

    public static int ToTroopType(int unitType)
    {
        return unitType - TroopTypeBase;
    }
}
