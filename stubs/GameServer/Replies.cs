// Stand-in for the game's server: the reply to each command, computed from its request and the world.
using System;
using System.Collections.Generic;
using System.Linq;
using Mineria.Network;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// Fills the reply and changes the world as the command asks; returns the push ids whose state
        /// changed.
        /// </summary>
        private int[] Reply(int id, object request, object response)
        {
            City city = world.City;
            switch (request)
            {
                case BulkDataRequest session:
                    Login(id, session, (SessionResponse)response);
                    return None;
                case MoveRequest move:
                    MoveResponse account = (MoveResponse)response;
                    if (id == 103)
                    {
                        // A device keeps its key for each account it makes; on another kingdom the account is a new one.
                        string key = world.AllAccounts.Where(each => each.Device == move.DeviceId).Select(each => each.DeviceKey).FirstOrDefault() ?? Guid.NewGuid().ToString("N");
                        Continent kingdom = world.Kingdoms.Find(each => each.Name == move.Kingdom);
                        if (kingdom != null)
                        {
                            world.SignIn(NewAccount(kingdom));
                        }
                        else
                        {
                            world.Account.Faction = move.mpm;
                        }
                        world.Account.DeviceKey = key;
                        world.Account.Device = move.DeviceId;
                        world.SaveDevices();
                        Player(account);
                    }
                    else if (id == 102 || id == 150)
                    {
                        Account named = world.AllAccounts.Find(each => each.PlayerId == move.PlayerId);
                        if (named == null)
                        {
                            return Fail(response, ServerErrorCode.ERROR_USER_CANNOT_LOGIN);
                        }
                        world.SignIn(named);
                        Player(account);
                    }
                    else if (id == 104)
                    {
                        // The device that made an account resumes it; any other starts the tutorial.
                        Account known = world.AllAccounts.Find(each => move.DeviceId != null && each.Device == move.DeviceId);
                        if (known != null)
                        {
                            world.SignIn(known);
                            Player(account);
                        }
                        else
                        {
                            account.Player = new PlayerState { Continent = new global::Continent { Code = "tutorial", IsSystem = true, IsTutorial = true }, MainCity = new SlotInfo() };
                            return None;
                        }
                    }
                    else if (id == 151)
                    {
                        account.Accounts = world.AllAccounts.Where(each => each.Email != null && each.Email == world.Account.Email).Select(Listed).ToArray();
                    }
                    else if (id == 161)
                    {
                        // The code goes to the address as a mail would; the log shows it.
                        world.Account.CodeAddress = move.Address;
                        world.Account.Code = Random.Shared.Next(100000, 1000000).ToString();
                        Console.WriteLine("code {0} for {1}", world.Account.Code, move.Address);
                    }
                    else if (id == 107)
                    {
                        return UseItem(move.mpl, 1, account);
                    }
                    else if (id == 118)
                    {
                        return ClaimQuest(move.mpl, response);
                    }
                    else if (id == 162)
                    {
                        if (world.Account.Code == null || move.Address != world.Account.CodeAddress || move.Password != world.Account.Code)
                        {
                            return Fail(response, ServerErrorCode.ERROR_USER_INVALID_VERIFICATION_CODE);
                        }
                        world.Account.Email = move.Address;
                        world.Account.LastSync = DateTime.UtcNow;
                        Player(account);
                    }
                    account.DeviceKey = world.Account.DeviceKey;
                    account.CooldownTime = world.Account.LastSync;
                    return None;
                case BattleRequestPayload march:
                    if (id == 519)
                    {
                        city.TierTroops[march.BarracksTier] = march.lal;
                        return None;
                    }
                    if (march.ContinentCode == null && march.ArmyId != 0)
                    {
                        return Combat(march.ArmyId, (BattleResponsePayload)response);
                    }
                    if (march.ContinentCode == null)
                    {
                        return None;
                    }
                    if (march.ContinentCode != world.Continent.Name || march.TargetX < 0 || march.TargetY < 0 || march.TargetX >= world.Continent.Width || march.TargetY >= world.Continent.Height)
                    {
                        return Fail(response, ServerErrorCode.ERROR_INVALID_TROOP_OPERATION_TARGET);
                    }
                    Army army = world.Armies.Find(moving => moving.Id.ToString() == march.SourceArmyId);
                    if (army == null)
                    {
                        army = Depart(id, march, (BattleResponsePayload)response);
                        if (army == null)
                        {
                            return None;
                        }
                    }
                    else if (id == 514)
                    {
                        return Recall(army, (BattleResponsePayload)response);
                    }
                    else
                    {
                        // An army standing in the field sets out from there (scouting for 509) and stands where it arrives.
                        army.FromX = army.X;
                        army.FromY = army.Y;
                        army.Departs = DateTime.UtcNow;
                        army.Kind = ArmyState.Reinforcing;
                        army.State = id == 509 ? ArmyState.Scouting : ArmyState.Marching;
                    }
                    double seconds = MarchSeconds(army.X, army.Y, march.TargetX, march.TargetY);
                    army.X = march.TargetX;
                    army.Y = march.TargetY;
                    army.Arrives = DateTime.UtcNow.AddSeconds(seconds);
                    ((BattleResponsePayload)response).Army = ArmyOf(army);
                    return new[] { 701 };
                case BatchPayload batch:
                    return Batch(batch, response);
                case BuildRequest build:
                    if (id == 141 || id == 145 || id == 146)
                    {
                        return Referral(id, build, (BuildResponse)response);
                    }
                    if (id == 121)
                    {
                        return Stats(build, (BuildResponse)response);
                    }
                    if (id == 129)
                    {
                        return GiftPass(build, (BuildResponse)response);
                    }
                    if (id == 140)
                    {
                        ((BuildResponse)response).entries = city.Items.Select(item => new ItemData { Count = item.Amount, TitleKey = "item." + item.Id }).ToArray();
                        return None;
                    }
                    if (id != 116 && id != 154)
                    {
                        return None;
                    }
                    Building building = city.Buildings.Find(each => each.Id == build.Value);
                    long cost = world.Tables["UpgradeGold"] * (building == null ? 1 : building.Level);
                    if (building == null)
                    {
                        return Fail(response, ServerErrorCode.ERROR_BUILDING_NOT_EXISTS);
                    }
                    if (building.UpgradeEnds != null)
                    {
                        return Fail(response, ServerErrorCode.ERROR_BUILDING_QUEUE_FULL);
                    }
                    if (city.Gold < cost)
                    {
                        return Fail(response, ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                    }
                    city.Gold -= cost;
                    building.UpgradeEnds = DateTime.UtcNow.AddSeconds(world.Tables["UpgradeSeconds"] * building.Level);
                    return new[] { 700 };
                case GammaRecord place:
                    DeltaRecord found = (DeltaRecord)response;
                    if (id == 412)
                    {
                        Cell cell = place.ContinentCode == world.Continent.Name ? world.GetCell(place.cen, place.ceo) : null;
                        found.Value = cell == null ? 0 : cell.Troops;
                    }
                    else if (id == 423)
                    {
                        return Relocate(place, found);
                    }
                    else if (id == 410)
                    {
                        return Sections(place.ContinentCode, found);
                    }
                    else if (id == 406 && place.Amount > 0)
                    {
                        return UseItem(place.cen, place.Amount, found);
                    }
                    else if (id == 406)
                    {
                        found.Value = city.Items.Sum(item => item.Amount);
                    }
                    else if (id == 420)
                    {
                        Lord lord = world.Lords.Find(each => each.Lid == place.Lord);
                        found.Value = lord == null ? 0 : lord.Power;
                    }
                    else if (place.Amount > 0)
                    {
                        city.Gold += place.Amount;
                        return new[] { 700 };
                    }
                    else
                    {
                        Cell cell = world.GetCell(place.X, place.Y);
                        found.Value = cell == null ? 0 : cell.Level;
                    }
                    return None;
                case AlphaRecord guild:
                    if (id == 1304)
                    {
                        return Ranking(guild, (BetaRecord)response);
                    }
                    if (id == 966 || id == 967)
                    {
                        return GuildPlayers(id, guild, (BetaRecord)response);
                    }
                    if (id == 919)
                    {
                        ((BetaRecord)response).Message = world.Notice;
                        return None;
                    }
                    if (id == 930)
                    {
                        return Players((BetaRecord)response);
                    }
                    if (id == 927 || id == 923 || id == 964 || id == 965)
                    {
                        return GuildCommand(id, guild, (BetaRecord)response);
                    }
                    if (id == 938)
                    {
                        return Donate(guild, (BetaRecord)response);
                    }
                    if (id == 920)
                    {
                        return BuyItem(guild.Type, response);
                    }
                    if (!string.IsNullOrEmpty(guild.Key) && guild.Key != world.Guild.Id.ToString())
                    {
                        return Fail(response, ServerErrorCode.ERROR_UNKNOWN);
                    }
                    return None;
                case StatusRequest status:
                    Item2 used = (Item2)response;
                    Item stone = city.Items.Find(item => item.Id == 257);
                    if (stone == null || stone.Amount <= 0)
                    {
                        used.retval = (int)ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT;
                        return None;
                    }
                    stone.Amount--;
                    return new[] { 706 };
                case ArmyRequestPayload hero:
                    if (id == 228)
                    {
                        city.Hero.Talents[hero.SkillIndex]++;
                        return new[] { 700 };
                    }
                    return None;
                case MessageRequest message:
                    return Message(message, (MailResponse)response);
                case TranslationRequest translation:
                    return Translate(translation, (MailResponse)response);
                case ReadRequest read when id == 1001:
                    return Block(read, (ReadResponse)response);
                case EventsRequest signup when id == 1302:
                    return ArenaSignup(signup);
                case EventsRequest events:
                    return Events(id, events, (EventsResponse)response);
                case UpdateRequest replay when id == 1310:
                    return Replay(replay, (ArmyListResponse)response);
                case BaseRequest when id == 1303:
                    return Lists((ListsResponse)response);
            }
            return None;
        }

        private static readonly int[] None = new int[0];

        /// <summary>
        /// Puts the account's player, with its armies, into a reply.
        /// </summary>
        private void Player(MoveResponse reply)
        {
            reply.Player = new PlayerState { Technologies = Technologies(), PlayerId = world.Account.PlayerId, Name = world.Account.Name, Faction = world.Account.Faction, BoundEmail = world.Account.Email, Continent = Listed(), MainCity = MainCity(), MainHero = MainHero(), TierTroops = world.City.TierTroops, MaxMarks = world.Tables["MaxMarks"], Permissions = world.Tables["Permissions"] };
            reply.Player.cpm = Items();
            Profile(reply.Player);
            reply.Player.MainCity.ID = reply.Player.lid;
            reply.Player.Gem = world.City.Gems;
            reply.Player.Bonus = Bonuses();
            reply.Player.MainHero.HeroBonus = HeroBonuses();
            reply.Player.Mail.Inbox = world.Mail.Where(mail => mail.To == world.Account.PlayerId || mail.From == world.Account.PlayerId).Select(Entry).ToArray();
            reply.Player.Gifts.ReferralPoints = world.Referral.Points;
            (reply.Player.Continent.cco ??= new ContinentRules()).eyt = world.Referral.RewardId;
            reply.Player.ReferredUserCount = world.Referral.Referred.Count;
            ReferralGift gift = world.Referral.Gift;
            if (gift != null && !gift.Claimed)
                reply.Player.Gifts.JoiningReward = new RewardKind { Items = AsItems(gift.Items), gkc = gift.Id, gkh = gift.From, gkf = world.Started };
            reply.Player.Quests = new QuestList { Quests = world.Quests.Select(quest => new global::Quest { definition = new RawRecord { Icon = quest.Title }, currentCount = quest.Count, targetCount = quest.Target, rewardAmount = quest.Amount }).ToArray() };
            reply.Armies = world.Armies.Select(ArmyOf).ToArray();
            reply.Player.Report.Reports = Reports();
            ArenaInto(reply.Player);
        }

        private global::Hero MainHero()
        {
            Hero hero = world.City.Hero;
            Army march = world.Armies.Find(army => army.Hero != null);
            return new global::Hero { Id = "h1", ArmyID = march == null ? null : march.Id.ToString(), Name = hero.Name, HeroId = hero.Type, Experience = hero.Experience, BaseEnergy = hero.Energy, LastUpdate = DateTime.UtcNow, Units = hero.Talents.Select((level, index) => new TalentNode { TalentIndex = index, Level = level }).ToArray() };
        }

        /// <summary>
        /// The world's continent as the client knows it: its code, this server's address, whether its
        /// maintenance is under way or near.
        /// </summary>
        private global::Continent Listed()
        {
            return Listed(world.Continent);
        }

        /// <summary>A kingdom as the client knows it; it is ready while it holds a city for a new account.</summary>
        private global::Continent Listed(Continent kingdom)
        {
            DateTime now = DateTime.UtcNow;
            bool signedIn = kingdom == world.Continent;
            return new global::Continent { Code = kingdom.Name, Name = kingdom.Name, Address = address, OtherAddresses = new string[0], IsUnderMaintenance = signedIn && world.IsUnderMaintenance(now), IsNearMaintenance = signedIn && world.IsNearMaintenance(now), IsReady = kingdom.City != null, Number = kingdom.Id, ContinentWidth = kingdom.Width, ContinentHeight = kingdom.Height, SectionWidth = world.Tables["SectionSize"], SectionHeight = world.Tables["SectionSize"] };
        }

        /// <summary>An account as the account list shows it: its player and kingdom.</summary>
        private PlayerState Listed(Account each)
        {
            return new PlayerState { PlayerId = each.PlayerId, lid = Lid(each.PlayerId), Name = each.Name, Faction = each.Faction, Continent = Listed(each == world.Account ? world.Continent : world.Kingdoms.Find(kingdom => kingdom.Name == each.Kingdom)) };
        }

        /// <summary>
        /// A new account of the signed-in player, made on another kingdom: it gets the kingdom's city (and its cell
        /// there), a lord of its own and the address the player has linked.
        /// </summary>
        private Account NewAccount(Continent kingdom)
        {
            long lid = world.Lords.Max(lord => lord.Lid) + 1;
            Account made = new Account { PlayerId = "p" + lid, Name = world.Account.Name, Faction = world.Account.Faction, Email = world.Account.Email, Kingdom = kingdom.Name, City = kingdom.City, Armies = new List<Army>() };
            world.Lords.Add(new Lord { PlayerId = made.PlayerId, Lid = lid, Name = made.Name, Faction = made.Faction, Stats = new long[7] });
            kingdom.Cells.Add(new Cell { X = kingdom.City.X, Y = kingdom.City.Y, Type = 1, Level = 1, Owner = made.PlayerId });
            kingdom.City = null;
            return made;
        }

        private static int[] Fail(object response, ServerErrorCode code)
        {
            ((BaseResponse)response).Error = new ResponseError { Id = (int)code };
            return None;
        }

        /// <summary>
        /// Runs twice a second: finishes the upgrades and marches whose time has come.
        /// </summary>
        private int[] Advance()
        {
            DateTime now = DateTime.UtcNow;
            bool built = false;
            // The client releases trained troops on its own clock: no push for them.
            foreach (Building building in world.City.Buildings)
                FinishTraining(building, now);
            built |= FinishResearch(now);
            built |= FinishRepairs(now);
            foreach (Building building in world.City.Buildings.Where(each => each.UpgradeEnds <= now))
            {
                building.Level++;
                building.UpgradeEnds = null;
                built = true;
            }
            int arrived = Marches(now);
            return (built ? new[] { 700 } : None).Concat(arrived > 0 ? new[] { 701 } : None).ToArray();
        }
    }
}
