/// <summary>
/// Where a troop looks for targets: the whole field, or the zone its side holds.
/// </summary>
public enum TargetStrategy
{
    Global,
    Zone,
}
