/// <summary>
/// A region of a continent's map.
/// </summary>
public sealed class MapCell2
{
    public bool IsGuildHomeland;
    /// <summary>The region's ring from the centre (guild war), its element and its temple.</summary>
    public int Layer;
    public int ElementId;
    public TempleInfo TempleInfo;

    /// <summary>The region's place in the continent's grid of regions.</summary>
    public int cof, cog;

    /// <summary>The faction holding the region (0 to 3), -1 for none.</summary>
    public int coh = -1;

    /// <summary>The guild holding the region, null for none; its colour index (-1 for none) and how many of its members hold cells there.</summary>
    public GuildInfo cov;
    public int cot = -1;
    public int cou;

    /// <summary>The key shared by every region of one landmark (temple, fort …).</summary>
    public string ComplexMapCellID;

    /// <summary>The kind of the region's temple, and whether it is contested or held by a rival kingdom.</summary>
    public int coi;
    public bool IsContested;
    public bool TempleOwnedByRivalKingdom;
    public bool SectionOwnedByRivalKingdom;

    /// <summary>An arena region: whether arenas are on, whether this one is open, and the player levels it takes (coo to cop).</summary>
    public bool IsArena;
    public bool IsArenaEnabled;
    public bool IsArenaOpen;
    public int coo, cop;

    /// <summary>How the region stands to the player (PlayerState.GetRelationText): -1 unknown.</summary>
    public int FriendFoeType = -1;

    public UnityEngine.Color SectionColor
    {
        get { return PlayerState.GetGuildColor(cot); }
    }

    /// <summary>An empty region at the place given.</summary>
    public static MapCell2 CreateEmpty(string continentId, int x, int y)
    {
        return new MapCell2 { cof = x, cog = y, ComplexMapCellID = continentId + ":" + x + ":" + y };
    }

    /// <summary>Whether the guild holds the region.</summary>
    public bool IsHeldBy(GuildInfo guild)
    {
        return guild != null && cov != null && cov.gid == guild.gid;
    }

    /// <summary>Whether the region is the guild's homeland.</summary>
    public bool IsHomelandOf(GuildInfo guild)
    {
        return IsGuildHomeland && IsHeldBy(guild);
    }
}
