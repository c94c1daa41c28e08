using System.Collections.Generic;
using Mineria.Data;

/// <summary>
/// The player's marked cells (Marks) and the plots registered by the player's guild.
/// </summary>
public sealed class MapMarks : ObservableEntity
{
    public readonly ObservableList<MapLocationLink> Marks = new ObservableList<MapLocationLink>();
    public readonly List<MapLocationLink> RegisteredGuildPlots = new List<MapLocationLink>();
}
