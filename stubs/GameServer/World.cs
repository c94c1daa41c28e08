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
        public List<Army> Armies = new List<Army>();

        public static World Load(string path)
        {
            return JsonSerializer.Deserialize<World>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
        }

        public Cell GetCell(int x, int y)
        {
            return Continent.Cells.Find(cell => cell.X == x && cell.Y == y);
        }
    }

    public sealed class Account
    {
        public string PlayerId;
        public string DeviceKey;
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
