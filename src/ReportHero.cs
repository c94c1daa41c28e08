/// <summary>
/// A side's hero in a battle report: the hero as a troop (its type and level), the experience it
/// gained (cuz) and the part of it that came from a bonus (cva).
/// </summary>
public sealed class ReportHero
{
    public ServiceHub.Model.Troop cux;
    public long cuz;
    public long cva;
}
