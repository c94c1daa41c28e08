// Stand-in for the game's server: the world it keeps in memory, read at start from world.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        /// <summary>The other guilds of the continent.</summary>
        public List<Guild> Guilds = new List<Guild>();
        /// <summary>The players' public profiles (the account's too), by PlayerId.</summary>
        public List<Lord> Lords = new List<Lord>();
        public List<Mail> Mail;
        public List<Event> Events;
        public List<Quest> Quests = new List<Quest>();
        /// <summary>The server's notice to the players (NoticeFetchRequest).</summary>
        public string Notice;
        /// <summary>The page the game's help opens (the game data's WebHelpKey).</summary>
        public string HelpUrl;
        public Referral Referral = new Referral();
        public ArenaState Arena = new ArenaState();
        public Dictionary<string, int> Tables;
        public List<global::ResourceAmounts> DonationOptions;
        /// <summary>The coat of arms tables (shapes, symbols, colours), as the game-data reply carries them.</summary>
        public global::DailyDeals CoatOfArms;
        public List<ItemRow> ItemTable;
        /// <summary>The hero's level and talent tables, as the game-data reply carries them.</summary>
        public global::Maintenance HeroTables;
        /// <summary>The technologies and the research building's trees; the bonus kinds.</summary>
        public global::NotificationList Research;
        public global::GuildData BonusKinds;
        public string TableVersion;
        /// <summary>The building kinds by type and level, and the gem prices, as the game-data reply carries them.</summary>
        public global::ChestList Chests;
        /// <summary>The app store's products the shop offers.</summary>
        public global::StoreProduct[] Store;
        /// <summary>The troop kinds by type and level (name and power), as the game-data reply carries them.</summary>
        public global::CurrencyList Troops;
        public global::PlayerStats Stats;
        public List<Army> Armies = new List<Army>();
        /// <summary>The map objects (cells' kinds) that the game-data reply carries.</summary>
        public List<global::MapObjectData> MapObjects;
        public DateTime Started = DateTime.UtcNow;
        /// <summary>The other ready kingdoms, and the accounts not signed in now, each with its kingdom, city and armies.</summary>
        public List<Continent> Kingdoms = new List<Continent>();
        public List<Account> Accounts = new List<Account>();
        /// <summary>The file that keeps the accounts' devices and keys from one start to the next; null: none.</summary>
        public string DevicesFile;

        public static World Load(string path)
        {
            return JsonSerializer.Deserialize<World>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true, Converters = { new FigureConverter() } });
        }

        /// <summary>A fixed-point figure of the tables (a health, a power), written in the file as a plain number.</summary>
        private sealed class FigureConverter : System.Text.Json.Serialization.JsonConverter<Mineria.Data.Fix64>
        {
            public override Mineria.Data.Fix64 Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                return (Mineria.Data.Fix64)reader.GetDouble();
            }

            public override void Write(Utf8JsonWriter writer, Mineria.Data.Fix64 value, JsonSerializerOptions options)
            {
                writer.WriteNumberValue((double)value);
            }
        }

        /// <summary>Makes the account the one signed in; the one signed in before keeps its kingdom, city and armies.</summary>
        public void SignIn(Account account)
        {
            if (account == Account)
            {
                return;
            }
            Account.Kingdom = Continent.Name;
            Account.City = City;
            Account.Armies = Armies;
            Accounts.Add(Account);
            Kingdoms.Add(Continent);
            Accounts.Remove(account);
            Continent = Kingdoms.Find(kingdom => kingdom.Name == account.Kingdom);
            Kingdoms.Remove(Continent);
            Account = account;
            City = account.City;
            Armies = account.Armies;
        }

        /// <summary>The signed-in account first, then the others.</summary>
        public List<Account> AllAccounts
        {
            get { return new List<Account> { Account }.Concat(Accounts).ToList(); }
        }

        /// <summary>Gives the accounts the devices and keys that the file kept, and keeps them there from now on.</summary>
        public void LoadDevices(string path)
        {
            DevicesFile = path;
            if (!File.Exists(path))
            {
                return;
            }
            foreach (Account kept in JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true }))
            {
                Account account = AllAccounts.Find(each => each.PlayerId == kept.PlayerId);
                if (account != null)
                {
                    account.Device = kept.Device;
                    account.DeviceKey = kept.DeviceKey;
                }
            }
        }

        public void SaveDevices()
        {
            if (DevicesFile != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(DevicesFile)));
                File.WriteAllText(DevicesFile, JsonSerializer.Serialize(AllAccounts.Select(each => new { each.PlayerId, each.Device, each.DeviceKey })));
            }
        }

        public Cell GetCell(int x, int y)
        {
            return Continent.Cells.Find(cell => cell.X == x && cell.Y == y);
        }

        /// <summary>The cell of the player's city; null if the player has none.</summary>
        public Cell CityOf(string playerId)
        {
            return Continent.Cells.Find(cell => cell.Type == 1 && cell.Owner == playerId);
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
        /// <summary>The address the last code was issued for, and the code.</summary>
        public string CodeAddress;
        public string Code;
        /// <summary>While another account is signed in: this one's kingdom (by name), city and armies.</summary>
        public string Kingdom;
        public City City;
        public List<Army> Armies;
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
        /// <summary>On a kingdom of Kingdoms, the city that an account made there gets.</summary>
        public City City;
    }

    public sealed class Cell
    {
        public int X;
        public int Y;
        public int Type;
        public int Level;
        public string Owner;
        public long Troops;
        /// <summary>What a resource cell has left; null until first gathered (then ResourcePerLevel a level).</summary>
        public long? Stock;
    }

    public sealed class City
    {
        public int X;
        public int Y;
        public long Gold;
        public long Crystal;
        public long Mithril;
        public long Gems;
        /// <summary>How many upgrades may run at once, and how much of each resource the city stores.</summary>
        public int Builders;
        public long Storage;
        public long TroopCapacity;
        public List<Building> Buildings;
        public List<Troop> Troops;
        public Hero Hero;
        /// <summary>Each technology's level, by id; the one being researched (-1: none) and when it ends.</summary>
        public int[] Technologies;
        public int ResearchId = -1;
        public DateTime ResearchEnds;
        /// <summary>The troops saved at each training-station tier; null where none are.</summary>
        public ServiceHub.Model.Troop[][] TierTroops = new ServiceHub.Model.Troop[3][];
        public List<Item> Items;
        public List<Boost> Boosts = new List<Boost>();
    }

    public sealed class Building
    {
        /// <summary>The troops in training, in order, the first one's clock running since TrainingStart.</summary>
        public List<ServiceHub.Model.Troop> Training = new List<ServiceHub.Model.Troop>();
        public DateTime TrainingStart;
        public long Id;
        public int Type;
        public int Level;
        public DateTime? UpgradeEnds;
        public long X;
        public long Y;
        public DateTime LastHarvest = DateTime.UtcNow;
        /// <summary>A damaged defence's health (null: full); while it is repaired, its health when the repair began.</summary>
        public float? Health;
        /// <summary>When the running repair ends (null: none); it began at LastHarvest, as the client keeps it.</summary>
        public DateTime? RepairEnds;
    }

    public sealed class Troop
    {
        public int Type;
        public int Level;
        public long Amount;
    }

    public sealed class Hero
    {
        public string Name;
        public int Type;
        public long Experience;
        public int Energy;
        /// <summary>Each talent's level, by talent index.</summary>
        public int[] Talents;
    }

    public sealed class Item
    {
        public int Id;
        public int Amount;
    }

    /// <summary>
    /// A row of the item table: the item's attributes by id (0 its type, 8 the boost, 9 its seconds,
    /// 15 its value, 17 the seconds a speed-up saves, 18 and 19 the resource amount and kind, 11 and
    /// 23 the shop price and listing); a row without a type names a kind of item.
    /// </summary>
    public sealed class ItemRow
    {
        public int Id;
        public string Name;
        public Dictionary<int, int> Attributes;
    }

    public sealed class Boost
    {
        public int Id;
        public int Value;
        public DateTime Ends;
    }

    public sealed class Guild
    {
        public long Id;
        public string Name;
        public long Points;
        public List<Member> Members;
        public string ShortCode;
        /// <summary>0: a player joins at once; 1: a player applies.</summary>
        public int JoinType;
        public int Faction;
        public List<string> Applicants = new List<string>();
        /// <summary>The rank a joining player gets.</summary>
        public int JoinRank;
        /// <summary>What the guild gives its members, in thousandths by bonus kind.</summary>
        public Dictionary<int, int> Bonuses = new Dictionary<int, int>();
        /// <summary>By rank (0 to 5), the bits of what its members may do: 8 change ranks, 4 remove members.</summary>
        public int[] RankPermissions = new int[6];
    }

    public sealed class Lord
    {
        public string PlayerId;
        public long Lid;
        public string Name;
        public int Faction;
        /// <summary>The gift passes received.</summary>
        public int Gifts;
        /// <summary>The donation clock: each guild donation moves it one cooldown on.</summary>
        public DateTime LastDonation;
        /// <summary>Lord level, VIP level, rank, icons and three more, in the profile's order.</summary>
        public long[] Stats;
        /// <summary>The lord's power, as the lord's details (420) give it.</summary>
        public long Power;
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
        public string To;
        public string Title;
        public string Text;
        public DateTime Sent;
        public bool Starred;
    }

    public sealed class Event
    {
        public string Id;
        public string Category;
        public long EndsInSeconds;
        public string Name;
        public string Symbol;
        public int Priority;
        public long StartsInSeconds;
        /// <summary>The event's kind, as ModeInfo reads it (2: a guild event).</summary>
        public int ModeFlags;
        /// <summary>The points at which each reward is reached.</summary>
        public int[] RewardPoints;
        /// <summary>The account's points in the event.</summary>
        public long Points;
        /// <summary>Who joined the event's group, with their scores.</summary>
        public List<Standing> Standings = new List<Standing>();
    }

    public sealed class Standing
    {
        public string Id;
        public string Name;
        public long Score;
        public bool IsGuild;
    }

    /// <summary>
    /// The account's referrals: its points, the players it referred, and the continent's reward for them.
    /// </summary>
    /// <summary>The continent's arena: today's cycle and day, how long after the start its signup and its
    /// tournament (for the factions that have one) run, and who signed up (players' and guilds' ids).</summary>
    public sealed class ArenaState
    {
        public int CycleId;
        public int DayId;
        public int SignupSeconds;
        public int[] TournamentFactions = new int[0];
        public int TournamentSignupSeconds;
        public int TournamentSeconds;
        public List<string> Signed = new List<string>();
    }

    public sealed class Referral
    {
        public long Points;
        public List<Lord> Referred = new List<Lord>();
        public long RewardId;
        public List<Item> Reward = new List<Item>();
        public bool Claimed;
        /// <summary>The gift the account got for joining through another's referral; null for none.</summary>
        public ReferralGift Gift;
    }

    public sealed class ReferralGift
    {
        public long Id;
        /// <summary>The player who sent it.</summary>
        public string From;
        public List<Item> Items = new List<Item>();
        public bool Claimed;
    }

    public sealed class Quest
    {
        public string Title;
        public int Count;
        public int Target;
        public int RewardItem;
        public int Amount;
    }

    public sealed class Army
    {
        public long Id;
        public int X;
        public int Y;
        public DateTime Arrives;
        /// <summary>Where the march set out, when, what it does there (the ArmyState it holds on the way), its troops, its hero and what it carries.</summary>
        public int FromX;
        public int FromY;
        public DateTime Departs;
        public int Kind;
        public int State;
        public ServiceHub.Model.Troop[] Troops = new ServiceHub.Model.Troop[0];
        public ServiceHub.Model.Troop Hero;
        public long Carried;
        public string Name;
    }
}
