using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// A link to a map position (a mark, a plot, a place named in a message): the continent's code and the cell.
/// </summary>
public sealed class MapLocationLink
{
    [Column("A")]
    public string Id;
    [Column("B")]
    public int Type;
    [Column("C")]
    public string ContinentCode;
    [Column("D")]
    public int X;
    [Column("E")]
    public int Y;
    [Column("F")]
    public bool IsRead;

    /// <summary>How a message's text names a map position: {map:CONTINENT:X:Y}.</summary>
    private static readonly Regex Link = new Regex(@"\{map:(\w+):(\d+):(\d+)\}");

    public static List<MapLocationLink> ParseAllLinks(string text)
    {
        List<MapLocationLink> links = new List<MapLocationLink>();
        foreach (Match match in Link.Matches(text ?? string.Empty))
            links.Add(new MapLocationLink { Id = match.Value, ContinentCode = match.Groups[1].Value, X = int.Parse(match.Groups[2].Value), Y = int.Parse(match.Groups[3].Value) });
        return links;
    }

    /// <summary>The text with each link shown as its underlined continent and coordinates.</summary>
    public static string ReplaceLinks(string text)
    {
        return Link.Replace(text ?? string.Empty, "[u]$1 $2,$3[/u]");
    }
}
