/// <summary>
/// Looks up UnitInfo by an integer unit type through one method.
/// </summary>
public interface IUnitInfoProvider {
    UnitInfo GetUnitInfo(int unitType);
}
