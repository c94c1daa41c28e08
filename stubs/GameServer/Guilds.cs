// Stand-in for the game's server: the guilds (join, apply) and the players' profiles and stats.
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
        /// Joins (Type 0) or applies to (Type 1) the guild whose id kiy holds, for the account's player.
        /// </summary>
        private int[] Join(AlphaRecord request, BetaRecord reply)
        {
            string player = world.Account.PlayerId;
            Guild guild = AllGuilds.FirstOrDefault(each => each.Id.ToString() == request.kiy);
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
                guild.Members.Add(new Member { PlayerId = player, Rank = 1 });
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
            Lord self = world.Lords.Find(lord => lord.PlayerId == player.coy);
            player.lid = self == null ? 0 : self.Lid;
            player.GuildInfo = Info(GuildOf(player.coy));
        }
    }
}
