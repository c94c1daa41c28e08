// Stand-in for the game's server: donations to a guild's research (resources or gems spent, points raised,
// the donation clock moved on).
using System;
using System.Linq;
using Mineria.Network;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// The guild's research 0: its points and the donation options of its configuration.
        /// </summary>
        private GuildResearch[] Researches(Guild guild)
        {
            return new[] { new GuildResearch { Points = guild.Points, Config = new ConfigEntry { options = world.DonationOptions.ToArray() } } };
        }

        /// <summary>
        /// Donates the options Ids to the account's guild: each spends its resource (Beta: 0 crystal, 1 mithril,
        /// 2 gold, 3 gems) by Gamma and raises the guild's points by Delta, while the donation clock allows.
        /// </summary>
        private int[] Donate(AlphaRecord request, BetaRecord reply)
        {
            Guild guild = GuildOf(world.Account.PlayerId);
            Lord self = world.Lords.Find(lord => lord.PlayerId == world.Account.PlayerId);
            int[] ids = request.Ids ?? new int[0];
            ResourceAmounts[] options = ids.Select(id => world.DonationOptions.Find(option => option.Alpha == id)).ToArray();
            if (guild == null || options.Contains(null))
            {
                return Fail(reply, ServerErrorCode.ERROR_UNKNOWN);
            }
            int max = world.Tables["GuildDonateMaxCount"], cooldown = world.Tables["GuildDonateCooldown"];
            DateTime now = DateTime.UtcNow;
            if (Math.Min(max, (now - self.LastDonation).TotalSeconds / cooldown) < ids.Length)
            {
                return Fail(reply, ServerErrorCode.ERROR_GUILD_DONATION_IN_COOLDOWN);
            }
            City city = world.City;
            long[] spent = new long[4];
            foreach (ResourceAmounts option in options)
            {
                spent[option.Beta] += option.Gamma;
            }
            if (city.Crystal < spent[0] || city.Mithril < spent[1] || city.Gold < spent[2])
            {
                return Fail(reply, ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
            }
            if (city.Gems < spent[3])
            {
                return Fail(reply, ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
            }
            city.Crystal -= spent[0];
            city.Mithril -= spent[1];
            city.Gold -= spent[2];
            city.Gems -= spent[3];
            guild.Points += options.Sum(option => (long)option.Delta);
            DateTime earliest = now.AddSeconds(-(max - ids.Length) * cooldown);
            DateTime next = self.LastDonation.AddSeconds(cooldown * ids.Length);
            self.LastDonation = next < earliest ? earliest : next;
            reply.ServerTime = self.LastDonation;
            return new[] { 700, 703 };
        }
    }
}
