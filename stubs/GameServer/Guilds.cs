// Stand-in for the game's server: the guilds (join, apply) and the players' profiles and stats.
using System;
using System.Linq;
using Mineria.Network;

namespace GameServer
{
    public sealed partial class Server
    {
        private System.Collections.Generic.IEnumerable<Guild> AllGuilds
        {
            get { return new[] { world.Guild }.Concat(world.Guilds); }
        }

        private Guild GuildOf(string playerId)
        {
            return AllGuilds.FirstOrDefault(guild => guild.Members.Any(member => member.PlayerId == playerId));
        }

        private static GuildInfo Info(Guild guild)
        {
            return guild == null ? null : new GuildInfo { gid = guild.Id, Name = guild.Name, ShortCode = guild.ShortCode };
        }

        /// <summary>
        /// The guild with its members and what each rank may do.
        /// </summary>
        private GuildInfo Full(Guild guild)
        {
            GuildInfo info = Info(guild);
            info.RankPermissions = guild.RankPermissions;
            info.Members = guild.Members.Select(member =>
            {
                ServiceHub.Model.LordInfo lord = LordInfo(member.PlayerId);
                return new ListEntry { lord = lord.UserID, Name = lord.Name, GuildRank = member.Rank, Lord = lord };
            }).ToList();
            return info;
        }

        /// <summary>
        /// The guild as lists show it.
        /// </summary>
        private ContinentData Listed(Guild guild)
        {
            Member leader = guild.Members.Find(member => member.Rank == 5);
            return new ContinentData { gid = guild.Id, Name = guild.Name, ShortCode = guild.ShortCode, Leader = leader == null ? null : LordInfo(leader.PlayerId).Name, MemberCount = guild.Members.Count, JoinType = guild.JoinType, Faction = guild.Faction, Continent = Listed(), GuildStatsValue = guild.Points, Researches = Researches(guild) };
        }

        /// <summary>
        /// The players of the continent (the account's own left out), as another player's city shows them.
        /// </summary>
        private int[] Players(BetaRecord reply)
        {
            reply.Players = world.Lords.Where(lord => lord.PlayerId != world.Account.PlayerId).Select(lord =>
            {
                Cell city = world.CityOf(lord.PlayerId);
                return new PlayerState { PlayerId = lord.PlayerId, lid = lord.Lid, Name = lord.Name, Faction = lord.Faction, Continent = Listed(), GuildInfo = Info(GuildOf(lord.PlayerId)), create = city != null, MainCity = new SlotInfo { X = city == null ? 0 : city.X, Y = city == null ? 0 : city.Y, ContinentID = world.Continent.Name } };
            }).ToArray();
            return None;
        }

        private long Lid(string playerId)
        {
            Lord lord = world.Lords.Find(each => each.PlayerId == playerId);
            return lord == null ? 0 : lord.Lid;
        }

        /// <summary>
        /// The guild commands on guild Key or gid: join or apply (927), the guild itself (923), a member's new
        /// rank (964), a member's removal (965). Ranks and removals need the permission of the account's rank
        /// and a higher rank than the member's.
        /// </summary>
        private int[] GuildCommand(int id, AlphaRecord request, BetaRecord reply)
        {
            if (id == 927)
            {
                return Join(request, reply);
            }
            if (id == 923 && string.IsNullOrEmpty(request.Key))
            {
                reply.Targets = AllGuilds.Select(Listed).ToArray();
                return None;
            }
            long gid = string.IsNullOrEmpty(request.Key) ? request.gid : long.Parse(request.Key);
            Guild guild = AllGuilds.FirstOrDefault(each => each.Id == gid);
            if (guild == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            if (id == 923)
            {
                reply.PrimaryTarget = Listed(guild);
                reply.Guild = Full(guild);
                return None;
            }
            Member self = guild.Members.Find(member => member.PlayerId == world.Account.PlayerId);
            Member target = guild.Members.Find(member => Lid(member.PlayerId) == request.lordId);
            int permission = id == 964 ? 8 : 4;
            if (self == null || target == null || (guild.RankPermissions[self.Rank] & permission) == 0 || self.Rank <= target.Rank || request.gRank > self.Rank)
            {
                return Fail(reply, ServerErrorCode.ERROR_GUILD_NO_PERMISSION);
            }
            if (id == 964)
            {
                target.Rank = request.gRank;
            }
            else
            {
                guild.Members.Remove(target);
            }
            return new[] { 703 };
        }

        /// <summary>
        /// A gift pass to the player numbered lordId.
        /// </summary>
        private int[] GiftPass(BuildRequest request, BuildResponse reply)
        {
            Lord lord = world.Lords.Find(each => each.Lid == request.lordId);
            if (lord == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            lord.Gifts++;
            return None;
        }

        /// <summary>
        /// Joins (Type 0) or applies to (Type 1) the guild whose id Key holds, for the account's player.
        /// </summary>
        private int[] Join(AlphaRecord request, BetaRecord reply)
        {
            string player = world.Account.PlayerId;
            Guild guild = AllGuilds.FirstOrDefault(each => each.Id.ToString() == request.Key);
            if (guild == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            if (GuildOf(player) != null)
            {
                return Fail(reply, ServerErrorCode.ERROR_GUILD_ALREADY_JOINED);
            }
            if (request.Type == 0)
            {
                if (guild.JoinType != 0)
                {
                    return Fail(reply, ServerErrorCode.ERROR_GUILD_JOIN_CLOSED);
                }
                guild.Applicants.Remove(player);
                guild.Members.Add(new Member { PlayerId = player, Rank = guild.JoinRank });
                reply.Guild = Info(guild);
                return new[] { 703 };
            }
            if (guild.Applicants.Contains(player))
            {
                return Fail(reply, ServerErrorCode.ERROR_GUILD_ALREADY_APPLIED);
            }
            guild.Applicants.Add(player);
            reply.Accepted = true;
            return None;
        }

        /// <summary>
        /// The account's stats beside those of the player numbered UserId.
        /// </summary>
        private int[] Stats(BuildRequest request, BuildResponse reply)
        {
            Lord self = world.Lords.Find(lord => lord.PlayerId == world.Account.PlayerId);
            Lord target = world.Lords.Find(lord => lord.Lid == request.UserId);
            if (self == null || target == null)
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            long[] a = self.Stats, b = target.Stats;
            reply.SelfStats = new PlayerStats2 { LordLevel = a[0], VipLevel = a[1], Rank = a[2], Icon = a[3], Value5 = a[4], Value6 = a[5], Value7 = a[6] };
            reply.TargetStats = new OpponentStats { LordLevel = b[0], VipLevel = b[1], Rank = b[2], Icon = b[3], Value5 = b[4], Value6 = b[5], Value7 = b[6] };
            return None;
        }

        /// <summary>
        /// Puts the account's number and guild into the player sent at login.
        /// </summary>
        private void Profile(PlayerState player)
        {
            Lord self = world.Lords.Find(lord => lord.PlayerId == player.PlayerId);
            player.lid = self == null ? 0 : self.Lid;
            player.GuildInfo = Info(GuildOf(player.PlayerId));
            player.IsGiftPassEnabled = true;
            player.LastGuildDonation = self == null ? default(DateTime) : self.LastDonation;
            player.Continent.GuildDonateMaxCount = world.Tables["GuildDonateMaxCount"];
            player.Continent.GuildDonateCooldown = world.Tables["GuildDonateCooldown"];
            player.Continent.GuildMaxSize = world.Tables["GuildMaxSize"];
        }
    }
}
