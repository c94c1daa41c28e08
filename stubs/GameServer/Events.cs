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
                reply.gpi = world.Events.Select(Info).ToArray();
                reply.gpj = world.Events.Select(each => new StatEntry { hpq = each.Id, RankingUploadCost = each.Points }).ToArray();
            }
            else if (id == 1300 && found != null)
            {
                if (request.Mode == 0 && !found.Standings.Any(standing => standing.Id == request.TargetId))
                {
                    Guild guild = world.Guild.Id.ToString() == request.TargetId ? world.Guild : null;
                    Lord lord = world.Lords.Find(each => each.PlayerId == request.TargetId);
                    found.Standings.Add(new Standing { Id = request.TargetId, Name = guild != null ? guild.Name : lord != null ? lord.Name : world.Account.Name, IsGuild = guild != null });
                }
                reply.gpi = new[] { Info(found) };
                reply.Entries = found.Standings.OrderByDescending(standing => standing.Score).Select(standing => new ListEntry { GroupId = standing.Id, Name = standing.Name, StatsValue = standing.Score, IsGuildGroup = standing.IsGuild }).ToArray();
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
            };
            return new TimedEventInfo { Id = each.Id, Name = each.Name, BaseStartTime = world.Started.AddSeconds(each.StartsInSeconds), BaseEndTime = world.Started.AddSeconds(each.EndsInSeconds), Rules = new EventRules { Name = each.Name, Symbol = each.Symbol, PriorityId = each.Priority }, Timing = timing };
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
            Item item = world.City.Items.Find(each => each.Id == quest.RewardItem);
            if (item == null)
            {
                world.City.Items.Add(item = new Item { Id = quest.RewardItem });
            }
            item.Amount += quest.Amount;
            world.Quests.RemoveAt(index);
            return new[] { 704 };
        }
    }
}
