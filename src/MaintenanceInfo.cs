using System;

/// <summary>
/// A continent's coming maintenance: the continent's code and the time it starts.
/// </summary>
public sealed class MaintenanceInfo
{
    [Column("A")]
    public string Continent;

    [Column("B")]
    public DateTime StartTime;
}
