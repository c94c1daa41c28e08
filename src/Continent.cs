using Mineria.Network;

/// <summary>
/// A continent (kingdom) of the world, as the session reply lists them in BundleOffer. Its Code also
/// names the connection to its server; its other members come with the jobs that use them.
/// </summary>
public sealed class Continent
{
    [Column("A")]
    public string Code;

    /// <summary>The continent's name as players see it.</summary>
    public string Name;

    /// <summary>How many guild donations the donation clock allows at most, and the seconds each moves it on.</summary>
    public int GuildDonateMaxCount;
    public int GuildDonateCooldown;
    /// <summary>How many members a guild may have.</summary>
    public int GuildMaxSize;

    /// <summary>The address of the continent's server, tried first; OtherAddresses holds the others.</summary>
    [Column("B")]
    public string Address;

    [Column("C")]
    public string[] OtherAddresses;

    /// <summary>The address the client pings once the player is in.</summary>
    [Column("D")]
    public string PingAddress;

    public ContinentRules cco;

    [Column("E")]
    public bool IsSystem;

    [Column("F")]
    public bool IsTutorial;

    [Column("G")]
    public bool IsUnderMaintenance;

    /// <summary>Whether the continent takes new accounts.</summary>
    [Column("S")]
    public bool IsReady;

    /// <summary>A kingdom players hold: neither a system nor a tutorial continent.</summary>
    public bool IsKingdom { get { return !IsSystem && !IsTutorial; } }

    public string KingdomNameWithID { get { return Name + " #" + Number; } }

    [Column("H")]
    public bool IsNearMaintenance;

    /// <summary>
    /// The continent whose connection commands go out on: the one chosen with PropertyChange.SetCurrent.
    /// </summary>
    public static Continent Current
    {
        get { return BundleOffer.Current == null || PropertyChange.GetCurrent() == null ? null : BundleOffer.Current.FindByCode(PropertyChange.GetCurrent().GetName()); }
    }

    /// <summary>The continent's size in cells, its regions' size, and its place in the world (in loading sections).</summary>
    [Column("I")]
    public int ContinentWidth;
    [Column("J")]
    public int ContinentHeight;
    [Column("K")]
    public int SectionWidth;
    [Column("L")]
    public int SectionHeight;
    [Column("M")]
    public int StartSectionX;
    [Column("N")]
    public int StartSectionY;

    /// <summary>The continent's number, as players name it.</summary>
    [Column("P")]
    public int Number;

    public SectionMap BorderMap;
    public GuildArea GuildArea;
    public bool IsUnderGuildWar;
    public bool ShowFactionBorder;
    public bool ShowRegionBorder;
    public bool IsCityHidden;
    public bool IsShown;
    public readonly Mineria.Data.ObservableItemSet<ServiceHub.Model.Army> MarchingArmies = new Mineria.Data.ObservableItemSet<ServiceHub.Model.Army>(army => army.ArmyID);

    /// <summary>Whether armies from other continents may march here now.</summary>
    public bool IsCurrentlyOpenForWar;

    public string ID
    {
        get { return Code; }
    }

    public int Id
    {
        get { return Number; }
    }

    public Mineria.Data.Point MapOffset
    {
        get { return new Mineria.Data.Point((long)StartSectionX * BundleOffer.Current.LoadingSectionWidth, (long)StartSectionY * BundleOffer.Current.LoadingSectionHeight); }
    }

    /// <summary>The continent's cells in world coordinates.</summary>
    public Mineria.Data.Rectangle BoundingBox
    {
        get { return new Mineria.Data.Rectangle(MapOffset.X, MapOffset.Y, ContinentWidth, ContinentHeight); }
    }

    public UnityEngine.Vector2 GetMapPosition(UnityEngine.Vector2 world)
    {
        return new UnityEngine.Vector2(world.x - MapOffset.X, world.y - MapOffset.Y);
    }

    public UnityEngine.Vector2 WorldToMap(UnityEngine.Vector2 world)
    {
        return GetMapPosition(world);
    }

    public UnityEngine.Vector2 GetWorldPosition(UnityEngine.Vector2 map)
    {
        return new UnityEngine.Vector2(map.x + MapOffset.X, map.y + MapOffset.Y);
    }

    /// <summary>The region (in map cells) that holds the map position.</summary>
    public Mineria.Data.Rectangle GetBlockRectangle(int x, int y)
    {
        return new Mineria.Data.Rectangle(x / SectionWidth * SectionWidth, y / SectionHeight * SectionHeight, SectionWidth, SectionHeight);
    }

    /// <summary>The regions that can be viewed, in regions.</summary>
    public Mineria.Data.Rectangle GetViewSectionRectangle()
    {
        return new Mineria.Data.Rectangle(0, 0, ContinentSectionWidth, ContinentSectionHeight);
    }

    /// <summary>Whether a faction wall runs through the map position (the edges that the map draws as walls).</summary>
    public bool IsWallBlock(int x, int y)
    {
        if (BorderMap == null || BorderMap.FactionBorders == null)
            return false;
        foreach (Mineria.Data.Rectangle border in BorderMap.FactionBorders)
        {
            long wallX = border.Left == 0 ? border.Right : border.Left, wallY = border.Top == 0 ? border.Bottom : border.Top;
            if ((x == wallX && border.Top <= y && y < border.Bottom) || (y == wallY && border.Left <= x && x < border.Right))
                return true;
        }
        return false;
    }

    public void ShowContinentInfo(bool force = false)
    {
        IsShown = true;
    }

    public void HideContinentInfo()
    {
        IsShown = false;
    }

    /// <summary>The continent's own counts of map objects, by type and then tier (from 1); null where it has none.</summary>
    [Column("O")]
    public CounterSet[][] Counters;

    public CounterSet GetCounters(int typeId, int tier)
    {
        return Counters != null && typeId < Counters.Length && Counters[typeId] != null && 0 < tier && tier <= Counters[typeId].Length ? Counters[typeId][tier - 1] : null;
    }

    /// <summary>The war rules of the continent; null outside a war.</summary>
    public ClientVersion War;

    /// <summary>The continent's season (its timers and modes) and its ruler; null without one.</summary>
    [Column("Q")]
    public ContinentSeason Season;
    [Column("R")]
    public ContinentRuler Ruler;

    /// <summary>The continent's regions and borders: the terrain its region map draws (ccv and Map name it too).</summary>
    public SectionMap ccv
    {
        get { return BorderMap; }
        set { BorderMap = value; }
    }

    public SectionMap Map
    {
        get { return BorderMap; }
    }

    /// <summary>The regions that can be seen, in regions; null for all of them.</summary>
    public Mineria.Data.Rectangle ccq;

    /// <summary>How many regions the continent has across.</summary>
    public int ContinentSectionWidth
    {
        get { return ContinentWidth / SectionWidth; }
    }

    /// <summary>How many regions the continent has down.</summary>
    public int ContinentSectionHeight
    {
        get { return ContinentHeight / SectionHeight; }
    }

    /// <summary>The continent's place in the grid of continents.</summary>
    public int GridX
    {
        get { return StartSectionX; }
    }

    public int GridY
    {
        get { return StartSectionY; }
    }

    /// <summary>How many blocks the continent's terrain is turned by in the map source (MapTerrainData).</summary>
    public int cci;

    /// <summary>The landmarks, in regions: shrine, temple, hideout, mercenary camp, fort; empty where there is none.</summary>
    public Mineria.Data.Rectangle[] Landmarks = { new Mineria.Data.Rectangle(), new Mineria.Data.Rectangle(), new Mineria.Data.Rectangle(), new Mineria.Data.Rectangle(), new Mineria.Data.Rectangle() };

    public Mineria.Data.Rectangle GetShrine() { return Landmarks[0]; }
    public Mineria.Data.Rectangle GetTemple() { return Landmarks[1]; }
    public Mineria.Data.Rectangle GetHideout() { return Landmarks[2]; }
    public Mineria.Data.Rectangle GetMercenaryCamp() { return Landmarks[3]; }
    public Mineria.Data.Rectangle GetFort() { return Landmarks[4]; }

    /// <summary>The region given, in regions.</summary>
    public Mineria.Data.Rectangle GetSectionRectangle(int x, int y)
    {
        return new Mineria.Data.Rectangle(x, y, 1, 1);
    }

    /// <summary>Whether the map position lies within that many cells of the continent's edge.</summary>
    public bool IsNearEdge(int x, int y, int distance)
    {
        return x < distance || y < distance || x >= ContinentWidth - distance || y >= ContinentHeight - distance;
    }

    /// <summary>Whether a landmark stands on the map position.</summary>
    public bool HasLandmark(int x, int y)
    {
        return GetAreaRect(x / SectionWidth, y / SectionHeight) != null;
    }

    /// <summary>Whether the map position lies in a landmark's area (the well's among them).</summary>
    public bool LandNearWell(int x, int y)
    {
        return HasLandmark(x, y);
    }

    /// <summary>The landmark area that holds the region given, in regions; null for none.</summary>
    public Mineria.Data.Rectangle GetAreaRect(int x, int y)
    {
        return System.Array.Find(Landmarks, area => area.Contains(x, y));
    }

    /// <summary>The map object of the landmark that holds the region given; null for none.</summary>
    public MapObjectData GetMapObjectData(int x, int y)
    {
        int landmark = System.Array.FindIndex(Landmarks, area => area.Contains(x, y));
        return landmark < 0 ? null : MapObjectData.FindByTypeAndSubType(8, landmark == 0 && cco != null ? cco.eyu : 3);
    }

    /// <summary>The map position of the world point.</summary>
    public UnityEngine.Vector2 ToMapPosition(UnityEngine.Vector2 world)
    {
        return GetMapPosition(world);
    }

    /// <summary>Whether it is the same continent.</summary>
    public bool IsSame(Continent other)
    {
        return other != null && other.Code == Code;
    }

    /// <summary>The world point of the map position, as the mini map places it.</summary>
    public UnityEngine.Vector2 ToMinimapPosition(UnityEngine.Vector2 map)
    {
        return GetWorldPosition(map);
    }

    public UnityEngine.Vector2 ToLocalPosition(UnityEngine.Vector2 world)
    {
        return GetMapPosition(world);
    }

    /// <summary>Who occupies the continent (its ruler's seat); null for nobody.</summary>
    public ContinentRuler Occupation;

    /// <summary>The continent's arena; null where it has none.</summary>
    public Arena Arena;
}
