// Stand-in for the game's server: the player's items, used and bought.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// Uses count items of the kind (an item used from the bag, 406, or a reward box opened, 107): takes them
        /// from the city and applies their effect (resources, a boost, a speed-up of the building under way);
        /// refused when the city holds fewer.
        /// </summary>
        private int[] UseItem(int type, int count, Mineria.Network.BaseResponse reply)
        {
            City city = world.City;
            Item held = city.Items.Find(item => item.Id == type);
            ItemRow row = world.ItemTable.Find(each => each.Id == type);
            if (held == null || row == null || held.Amount < count)
            {
                return Fail(reply, ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT);
            }
            held.Amount -= count;
            if (reply is DeltaRecord used)
            {
                used.Value = held.Amount;
            }
            int value;
            if (row.Attributes.TryGetValue(19, out value))
            {
                long gain = (long)row.Attributes[18] * count;
                switch (value)
                {
                    case 0: city.Gold += gain; break;
                    case 1: city.Crystal += gain; break;
                    default: city.Mithril += gain; break;
                }
            }
            if (row.Attributes.TryGetValue(8, out value))
            {
                city.Boosts.Add(new Boost { Id = value, Value = row.Attributes[15], Ends = DateTime.UtcNow.AddSeconds((double)row.Attributes[9] * count) });
            }
            if (row.Attributes.TryGetValue(17, out value))
            {
                foreach (Building building in city.Buildings.Where(each => each.UpgradeEnds != null))
                {
                    building.UpgradeEnds = building.UpgradeEnds.Value.AddSeconds(-(double)value * count);
                }
            }
            return new[] { 700 };
        }

        /// <summary>
        /// Spends the speed-up items of a batch action (216 upgrade, 217 training, 218 research: the item in
        /// Distance, the count in Casualties); the seconds they take off, count times the item's attribute 17,
        /// or 0 with the error when the city holds fewer.
        /// </summary>
        private long SpeedUp(BattleReport action, object reply)
        {
            Item held = world.City.Items.Find(item => item.Id == action.Distance);
            ItemRow row = world.ItemTable.Find(each => each.Id == action.Distance);
            int seconds;
            if (held == null || row == null || held.Amount < action.Casualties || !row.Attributes.TryGetValue(17, out seconds))
            {
                Fail(reply, ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT);
                return 0;
            }
            held.Amount -= action.Casualties;
            return (long)seconds * action.Casualties;
        }

        /// <summary>
        /// Buys one item of the kind for its gold price (attribute 11 of an item sold in the shop, 23):
        /// the city's gold falls and the item is added; refused when the kind is not sold or gold is short.
        /// </summary>
        private int[] BuyItem(int type, object reply)
        {
            City city = world.City;
            ItemRow row = world.ItemTable.Find(each => each.Id == type);
            if (row == null || !row.Attributes.ContainsKey(23))
            {
                return Fail(reply, ServerErrorCode.ERROR_PAYMENT_INVALID_ITEM);
            }
            if (city.Gold < row.Attributes[11])
            {
                return Fail(reply, ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
            }
            city.Gold -= row.Attributes[11];
            Give(type, 1);
            return new[] { 700 };
        }

        /// <summary>
        /// The player's bonuses in thousandths by bonus kind: the boosts in use and the bonuses of the player's guild.
        /// </summary>
        private int[] Bonuses()
        {
            int[] bonus = new int[world.BonusKinds.gmm.Max(kind => kind.jmj) + 1];
            foreach (Boost boost in world.City.Boosts.Where(each => each.Ends > DateTime.UtcNow))
                bonus[boost.Id] += boost.Value;
            Guild guild = GuildOf(world.Account.PlayerId);
            if (guild != null)
                foreach (KeyValuePair<int, int> each in guild.Bonuses)
                    bonus[each.Key] += each.Value;
            return bonus;
        }

        /// <summary>
        /// The hero's bonuses by bonus kind: each talent's BonusValue at the level it has, under its BonusId.
        /// </summary>
        private int[] HeroBonuses()
        {
            int[] bonus = new int[world.BonusKinds.gmm.Max(kind => kind.jmj) + 1];
            int[] talents = world.City.Hero.Talents;
            for (int i = 0; i < talents.Length; i++)
            {
                global::TalentLevelInfo level = world.HeroTables.Talents[i][talents[i]];
                bonus[level.BonusId] += (int)level.BonusValue;
            }
            return bonus;
        }

        /// <summary>
        /// The items the city holds, as the player's state carries them.
        /// </summary>
        private List<ServiceHub.Model.Item> Items()
        {
            return world.City.Items.Select((item, index) => new ServiceHub.Model.Item { Type = item.Id, Amount = item.Amount, Index = index }).ToList();
        }
    }
}
