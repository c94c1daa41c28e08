// Stand-in for the game's server: the events with their groups and standings, and the quests' rewards.
using System;
using System.Linq;
using Mineria.Network;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// 1301 lists the events and the account's stats; 1300 joins TargetId to the group of the event
        /// Category names (Mode 0; Mode 1 only looks) and lists the group's standings, best first.
        /// </summary>
        private int[] Events(int id, EventsRequest request, EventsResponse reply)
        {
            Event found = world.Events.Find(each => each.Id == request.Category || each.Category == request.Category);
            if (!string.IsNullOrEmpty(request.Category) && found == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            if (id == 1301)
            {
                reply.Events = world.Events.Select(Info).ToArray();
                reply.Stats = world.Events.Select(each => new StatEntry { hpq = each.Id, RankingUploadCost = each.Points }).ToArray();
            }
            else if (id == 1300 && found != null)
            {
                if (request.Mode == 0 && !found.Standings.Any(standing => standing.Id == request.TargetId))
                {
                    Guild guild = world.Guild.Id.ToString() == request.TargetId ? world.Guild : null;
                    Lord lord = world.Lords.Find(each => each.PlayerId == request.TargetId);
                    found.Standings.Add(new Standing { Id = request.TargetId, Name = guild != null ? guild.Name : lord != null ? lord.Name : world.Account.Name, IsGuild = guild != null });
                }
                reply.Events = new[] { Info(found) };
                reply.Entries = found.Standings.OrderByDescending(standing => standing.Score).Select(Entry).ToArray();
            }
            return None;
        }

        /// <summary>
        /// The event as the client reads it: its times counted from the server's start, its kind, its
        /// reward steps and one rank group of its id and those who joined.
        /// </summary>
        private TimedEventInfo Info(Event each)
        {
            ModeInfo timing = new ModeInfo
            {
                ModeFlags = each.ModeFlags,
                Rewards = new RewardTable { ranges = (each.RewardPoints ?? new int[0]).Select(points => new RewardTable.Range { minLevel = points, maxLevel = int.MaxValue }).ToArray() },
                RankGroups = new[] { new[] { each.Id }.Concat(each.Standings.Select(standing => standing.Id)).ToArray() },
                RewardInfo = new EventRewardTable
                {
                    Entries = (each.RewardPoints ?? new int[0]).Select((points, index) => new EventReward { Name = each.Name + ".reward" + index, Score = points }).ToArray(),
                    Milestones = (each.RewardPoints ?? new int[0]).Select(points => new EventMilestone { Score = points }).ToArray(),
                },
                TitleKey = each.Name,
                SubtitleKey = each.Category,
                IconPrefab = each.Symbol,
            };
            timing.Category = each.Category;
            return new TimedEventInfo { Id = each.Id, Name = each.Name, BaseStartTime = world.Started.AddSeconds(each.StartsInSeconds), BaseEndTime = world.Started.AddSeconds(each.EndsInSeconds), Rules = new EventRules { Name = each.Name, Symbol = each.Symbol, PriorityId = each.Priority }, Timing = timing };
        }

        /// <summary>
        /// The standings (RequestSender): the players and guilds of the account's faction, then those of the
        /// other factions; guilds by points, best first.
        /// </summary>
        private int[] Lists(ListsResponse reply)
        {
            int faction = world.Account.Faction;
            Func<Guild, ContinentData> guild = each => Listed(each);
            reply.Players = world.Lords.Where(lord => lord.Faction == faction).Select(AsPlayer).ToArray();
            reply.OtherPlayers = world.Lords.Where(lord => lord.Faction != faction).Select(AsPlayer).ToArray();
            reply.Items = AllGuilds.Where(each => each.Faction == faction).OrderByDescending(each => each.Points).Select(guild).ToArray();
            reply.OtherItems = AllGuilds.Where(each => each.Faction != faction).OrderByDescending(each => each.Points).Select(guild).ToArray();
            return None;
        }

        /// <summary>
        /// 141 lists the players the account referred; 146 claims the continent's referral reward once,
        /// 145 the account's joining gift once, their items going to the city.
        /// </summary>
        private int[] Referral(int id, BuildRequest request, BuildResponse reply)
        {
            Referral referral = world.Referral;
            if (id == 141)
            {
                reply.dde = referral.Referred.Select(AsPlayer).ToArray();
                return None;
            }
            if (id == 145)
            {
                ReferralGift gift = referral.Gift;
                if (gift == null || gift.Claimed || request.Value != gift.Id)
                {
                    return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
                }
                gift.Claimed = true;
                gift.Items.ForEach(item => Give(item.Id, item.Amount));
                return new[] { 704 };
            }
            if (request.Value != referral.RewardId || referral.Claimed)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            referral.Claimed = true;
            foreach (Item gift in referral.Reward)
            {
                Give(gift.Id, gift.Amount);
            }
            reply.Reward = new RewardKind { Items = AsItems(referral.Reward) };
            return new[] { 704 };
        }

        private static ServiceHub.Model.Item[] AsItems(System.Collections.Generic.List<Item> items)
        {
            return items.Select(item => new ServiceHub.Model.Item { Type = item.Id, Amount = item.Amount }).ToArray();
        }

        private void Give(int itemId, int amount)
        {
            Item item = world.City.Items.Find(each => each.Id == itemId);
            if (item == null)
            {
                world.City.Items.Add(item = new Item { Id = itemId });
            }
            item.Amount += amount;
        }

        /// <summary>
        /// The ranking of the event Key names (RankingCommand): who joined its group, with their points.
        /// </summary>
        private int[] Ranking(AlphaRecord request, BetaRecord reply)
        {
            Event found = world.Events.Find(each => each.Id == request.Key);
            if (found == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            reply.PrimaryTarget = new ContinentData { Name = found.Name, MembersArray = found.Standings.Select(Entry).ToArray() };
            return None;
        }

        private static ListEntry Entry(Standing standing)
        {
            return new ListEntry { GroupId = standing.Id, Name = standing.Name, StatsValue = standing.Score, IsGuildGroup = standing.IsGuild };
        }

        /// <summary>
        /// The members (966) or the applicants (967) of the guild Key names, as players.
        /// </summary>
        private int[] GuildPlayers(int id, AlphaRecord request, BetaRecord reply)
        {
            Guild guild = AllGuilds.FirstOrDefault(each => each.Id.ToString() == request.Key);
            if (guild == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            System.Collections.Generic.IEnumerable<string> ids = id == 966 ? guild.Members.Select(member => member.PlayerId) : guild.Applicants;
            reply.Players = ids.Select(playerId => world.Lords.Find(lord => lord.PlayerId == playerId)).Where(lord => lord != null).Select(AsPlayer).ToArray();
            return None;
        }

        private static PlayerState AsPlayer(Lord lord)
        {
            return new PlayerState { PlayerId = lord.PlayerId, lid = lord.Lid, Name = lord.Name, Faction = lord.Faction };
        }

        /// <summary>
        /// Gives a completed quest's reward items to the city and takes the quest off the list.
        /// </summary>
        private int[] ClaimQuest(int index, object response)
        {
            Quest quest = index >= 0 && index < world.Quests.Count ? world.Quests[index] : null;
            if (quest == null || quest.Count < quest.Target)
            {
                return Fail(response, ServerErrorCode.ERROR_UNKNOWN);
            }
            Give(quest.RewardItem, quest.Amount);
            world.Quests.RemoveAt(index);
            return new[] { 704 };
        }
    }
}
