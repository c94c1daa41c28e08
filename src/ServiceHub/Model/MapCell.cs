using System;
using Mineria.Data;
using UnityEngine;

namespace ServiceHub.Model
{
    /// <summary>
    /// A cell of a continent's map (a city, a resource, a camp, terrain) at map position X, Y, as the server
    /// sends it or the client makes it.
    /// </summary>
    public sealed class MapCell : ObservableEntity
    {
        [Column("A")]
        public string MapCellID;
        [Column("B")]
        public int Type;
        [Column("C")]
        public int X;
        [Column("D")]
        public int Y;
        [Column("E")]
        public int Tier;
        [Column("F")]
        public int Level;
        [Column("G")]
        public string ContinentID;
        [Column("H")]
        public long CityID;
        [Column("I")]
        public LordInfo Lord;
        [Column("J")]
        public bool IsThrone;
        [Column("K")]
        public bool IsUnderAttack;
        [Column("L")]
        public DateTime ProtectedUntil;
        [Column("M")]
        public DateTime LastSpy;
        [Column("N")]
        public DateTime AttackLock;
        [Column("O")]
        public ResourceLoot Loot;
        [Column("P")]
        public DateTime LastUpdate;

        [Column("Q")]
        public CellResource Resource;
        [Column("R")]
        public CellGift Gift;
        [Column("S")]
        public int OwnerFaction = -1;
        [Column("T")]
        public int Zone;
        [Column("U")]
        public bool IsInsideHomeland;
        [Column("V")]
        public bool IsInsideTempleArea;
        /// <summary>When a contest for the temple began and ends.</summary>
        [Column("W")]
        public DateTime ContestStart;
        [Column("X")]
        public DateTime ContestEnd;

        public Army Army;
        public int ChangeType;

        public string Name
        {
            get { return Info == null ? string.Empty : Info.Name; }
        }

        public string Coords
        {
            get { return X + "," + Y; }
        }

        public bool IsTempleContested
        {
            get { return ContestStart <= ServerClock.Now() && ServerClock.Now() < ContestEnd; }
        }

        public bool IsTempleProtected
        {
            get { return Type == 8 && IsProtected; }
        }

        public double ContestPeriodRemaining
        {
            get { return Math.Max(0d, (ContestEnd - ServerClock.Now()).TotalSeconds); }
        }

        public float ContestPeriodElapsedPercent
        {
            get { return Mathf.Clamp01((float)((ServerClock.Now() - ContestStart).TotalSeconds / Math.Max(1d, (ContestEnd - ContestStart).TotalSeconds))); }
        }

        public bool IsNextGiftAvailable
        {
            get { return Gift != null && Gift.NextGiftWaitSeconds > 0f; }
        }

        /// <summary>The region of the continent that holds the cell; null where the continent has no regions.</summary>
        public MapCell2 Section
        {
            get { return Continent.BorderMap == null ? null : Continent.BorderMap.GetBlock(X, Y); }
        }

        public TempleInfo SectionTempleInfo
        {
            get { return Section == null ? null : Section.TempleInfo; }
        }

        public bool IsOwnedByOtherFaction(PlayerState player)
        {
            return HasOwner && OwnerFaction != player.Faction;
        }

        public bool IsOwnedByGuildMember(PlayerState player)
        {
            return Lord != null && Lord.GuildInfo != null && player.GuildInfo != null && Lord.GuildInfo.gid == player.GuildInfo.gid;
        }

        public static string CreateMapCellID(string continentId, int x, int y)
        {
            return continentId + "/" + x + "/" + y;
        }

        public static MapCell Create(int type, int x, int y, int tier, string continentId)
        {
            return new MapCell { MapCellID = CreateMapCellID(continentId, x, y), Type = type, X = x, Y = y, Tier = tier, Level = tier, ContinentID = continentId };
        }

        /// <summary>A cell of that type and tier from its id (continent/x/y).</summary>
        public static MapCell Create(int type, int tier, string mapCellId)
        {
            string[] parts = mapCellId.Split('/');
            return Create(type, int.Parse(parts[1]), int.Parse(parts[2]), tier, parts[0]);
        }

        public string Key
        {
            get { return MapCellID; }
        }

        public string ItemID
        {
            get { return MapCellID; }
        }

        public Continent Continent
        {
            get { return BundleOffer.Current.GetContinentBy(ContinentID); }
        }

        public MapObjectData Info
        {
            get { return MapObjectData.FindByTypeAndSubType(Type, Tier); }
        }

        /// <summary>The side of the square the cell covers, in cells.</summary>
        public int Size
        {
            get { return Info == null ? 1 : Math.Max(1, Info.SelectionSize); }
        }

        public Vector2 MapLocation
        {
            get { return Continent.GetWorldPosition(new Vector2(X, Y)); }
        }

        /// <summary>The map position at the middle of the cell, as a vector, in world and as a point of its continent.</summary>
        public Vector2 Center
        {
            get { return new Vector2(X + (Size - 1) / 2f, Y + (Size - 1) / 2f); }
        }

        public Vector2 CenterMapLocation
        {
            get { return Continent.GetWorldPosition(Center); }
        }

        public LocatedPointF CenterMapPoint
        {
            get { return new LocatedPointF { Map = Continent, X = Center.x, Y = Center.y }; }
        }

        /// <summary>A cell whose resource can be gathered.</summary>
        public bool IsResource
        {
            get { return Resource != null; }
        }

        public Rectangle MapBoundingBox
        {
            get { return new Rectangle((long)MapLocation.x, (long)MapLocation.y, Size, Size); }
        }

        public bool HasOwner
        {
            get { return Lord != null; }
        }

        public bool IsProtected
        {
            get { return ProtectedUntil > ServerClock.Now(); }
        }

        /// <summary>Whether the map position lies on the cell.</summary>
        public bool Contains(Vector2 mapPosition)
        {
            return new Rectangle(X, Y, Size, Size).Contains(mapPosition);
        }

        /// <summary>Whether a touch at the map position hits the cell: within half a cell around it.</summary>
        public bool TouchContains(Vector2 mapPosition)
        {
            return X - 0.5f <= mapPosition.x && mapPosition.x < X + Size + 0.5f && Y - 0.5f <= mapPosition.y && mapPosition.y < Y + Size + 0.5f;
        }

        public bool IsOwnedBy(PlayerState player)
        {
            return Lord != null && player != null && Lord.UserID == player.lid;
        }
    }
}
