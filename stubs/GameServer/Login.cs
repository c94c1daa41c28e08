// Stand-in for the game's server: the session and game data replies of the login chain.
using System.Linq;
namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// 100 opens the session: the account, the suggested continent and faction, the continents;
        /// 101 sends the game data: every table, the world's own where it keeps one, each at the world's
        /// table version.
        /// </summary>
        private void Login(int id, BulkDataRequest request, SessionResponse reply)
        {
            string version = world.TableVersion;
            if (id == 100)
            {
                reply.Account = new AccountInfo();
                reply.Achievements = new AchievementList { languageCode = request.DataPartC, entries = new LocalizedEntry[0] };
                reply.ServerMessage = world.Continent.Name;
                reply.Revision = world.Account.Faction;
                reply.Shop = new ShopState();
                reply.Bundles = new BundleOffer { Version = version, Continents = new[] { world.Continent }.Concat(world.Kingdoms).Select(Listed).ToArray() };
                return;
            }
            MaintenanceInfo[] maintenances = world.MaintenanceStart == null ? new MaintenanceInfo[0] : new[] { new MaintenanceInfo { Continent = world.Continent.Name, StartTime = world.MaintenanceStart.Value } };
            reply.Gifts = new GiftTable { Version = version, Maintenances = maintenances };
            (reply.Chests = world.Chests ?? new ChestList()).ljp = version;
            reply.Season = new SeasonPass { fgd = version, ObjectTable = Enumerable.Range(0, world.MapObjects.Max(data => data.typeId) + 1).Select(type => world.MapObjects.Where(data => data.typeId == type).OrderBy(data => data.tier).ToArray()).ToArray() };
            (reply.Currencies = world.Troops ?? new CurrencyList()).eeu = version;
            reply.Events = new EventSchedule { mfn = version };
            reply.Rewards = new RewardTable { lhf = version, items = world.ItemTable.Select(row => new ItemDefinition { id = row.Id, nameKey = row.Name }).ToArray() };
            (reply.Stats = world.Stats ?? new PlayerStats()).dcv = version;
            reply.Stats.Info = world.ItemTable.Where(row => row.Attributes.ContainsKey(0)).Select(row => new ItemData2 { ItemId = row.Id, NameKey = row.Name, Effects = row.Attributes.Select(pair => new ItemAttribute { Id = pair.Key, Value = pair.Value }).ToArray() }).ToList();
            reply.Matches = new MatchHistory { itc = version, itd = world.Store ?? new StoreProduct[0] };
            reply.Friends = new FriendList { jck = version };
            (reply.Notices = world.Research ?? new NotificationList()).chq = version;
            (reply.GuildInfo = world.BonusKinds ?? new GuildData()).gml = version;
            reply.Ranking = new Leaderboard { knk = version };
            reply.Config = new ConfigData { ServerUrl = version, ResourceTierLimits = new long[] { world.Tables["MarchGold"] }, ResourceTierRewards = new long[] { world.Tables["MarchGold"] }, MarchTimeTable = new[] { new long[] { 0, world.Tables["MarchSecondsPerCell"] } }, ReinforceTimeTable = new[] { new[] { 0L, 1L } }, RankingBaseScore = world.Tables["RelocateGems"] };
            reply.Config.WebHelpKey = world.HelpUrl;
            // The camp (type 17) trains at its troops' own cost and time, as the batch charges and times its training.
            reply.Config.ResearchDiscountRate = reply.Config.DodgeRate = 1f;
            reply.Promos = new Promotions { dfs = version };
            (reply.Daily = world.CoatOfArms ?? new DailyDeals()).ket = version;
            reply.Weekly = new WeeklyDeals { kfd = version };
            reply.Tournament = new TournamentData { iyk = version };
            reply.Banner = new Banners { fcy = version };
            (reply.Downtime = world.HeroTables ?? new Maintenance()).ghh = version;
            reply.Standings = new Rankings { kxo = version };
            reply.SeasonList = new SeasonData { goz = version };
            reply.Mail = new Mailbox { hzt = version };
            reply.ErrorCode = 0;
        }
    }
}
