// Stand-in for the game's server: the world it keeps in memory, read at start from world.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServer
{
    public sealed class World
    {
        public string About;
        public Account Account;
        public Continent Continent;
        public City City;
        public Guild Guild;
        public List<Mail> Mail;
        public List<Event> Events;
        public Dictionary<string, int> Tables;
        public string TableVersion;
        public List<Army> Armies = new List<Army>();
        public DateTime Started = DateTime.UtcNow;

        public static World Load(string path)
        {
            return JsonSerializer.Deserialize<World>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
        }

        public Cell GetCell(int x, int y)
        {
            return Continent.Cells.Find(cell => cell.X == x && cell.Y == y);
        }

        /// <summary>
        /// When the continent's maintenance starts, counted from the server's start; null without one.
        /// </summary>
        public DateTime? MaintenanceStart
        {
            get { return Continent.MaintenanceInSeconds == null ? null : Started.AddSeconds(Continent.MaintenanceInSeconds.Value); }
        }

        public bool IsUnderMaintenance(DateTime now)
        {
            return MaintenanceStart <= now && now < MaintenanceStart.Value.AddSeconds(Continent.MaintenanceSeconds);
        }

        public bool IsNearMaintenance(DateTime now)
        {
            return now < MaintenanceStart && (MaintenanceStart.Value - now).TotalSeconds <= Tables["MaintenanceNoticeSeconds"];
        }
    }

    public sealed class Account
    {
        public string PlayerId;
        public string DeviceKey;
        /// <summary>The id of the device that made the account; null until one did.</summary>
        public string Device;
        public string Name;
        public int Faction;
        public string Email;
        public DateTime LastSync;
    }

    public sealed class Continent
    {
        public string Name;
        public int Id;
        public int Width;
        public int Height;
        /// <summary>Seconds from the server's start to the continent's maintenance (negative: begun); null: none.</summary>
        public int? MaintenanceInSeconds;
        public int MaintenanceSeconds;
        public List<Cell> Cells;
    }

    public sealed class Cell
    {
        public int X;
        public int Y;
        public int Type;
        public int Level;
        public string Owner;
        public long Troops;
    }

    public sealed class City
    {
        public int X;
        public int Y;
        public long Gold;
        public long Crystal;
        public long Mithril;
        public long Gems;
        public List<Building> Buildings;
        public List<Troop> Troops;
        public Hero Hero;
        public List<Item> Items;
    }

    public sealed class Building
    {
        public long Id;
        public int Type;
        public int Level;
        public DateTime? UpgradeEnds;
    }

    public sealed class Troop
    {
        public int Type;
        public int Level;
        public long Amount;
    }

    public sealed class Hero
    {
        public int Level;
        public int SkillPoints;
    }

    public sealed class Item
    {
        public int Id;
        public int Amount;
    }

    public sealed class Guild
    {
        public long Id;
        public string Name;
        public long Points;
        public List<Member> Members;
    }

    public sealed class Member
    {
        public string PlayerId;
        public int Rank;
    }

    public sealed class Mail
    {
        public long Id;
        public string From;
        public bool Read;
    }

    public sealed class Event
    {
        public string Id;
        public string Category;
        public long EndsInSeconds;
    }

    public sealed class Army
    {
        public long Id;
        public int X;
        public int Y;
        public DateTime Arrives;
    }
}
