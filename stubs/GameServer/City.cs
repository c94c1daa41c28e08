// Stand-in for the game's server: the player's city as the client keeps it, and the building
// actions the client's batches carry, each applied to the world from the building table.
using System;
using System.Linq;
using Mineria.Network;

namespace GameServer
{
    public sealed partial class Server
    {
        private global::SlotInfo MainCity()
        {
            City city = world.City;
            return new global::SlotInfo
            {
                X = city.X, Y = city.Y, ContinentID = world.Continent.Name, MaxMarchQueue = world.Tables["MaxMarchQueue"], MaxArmySize = world.Tables["MaxArmySize"], State = global::SlotInfo.CityMode.Local, Builders = city.Builders,
                Crystal = city.Crystal, Mithril = city.Mithril, Gold = city.Gold, TotalTroopCapacity = city.TroopCapacity, CrystalStorage = city.Storage, MithrilStorage = city.Storage, GoldStorage = city.Storage,
                Troops = city.Troops.Select(each => new ServiceHub.Model.Troop { Type = each.Type, Level = each.Level, Amount = each.Amount }).ToArray(),
                BuildingArray = city.Buildings.Select(each => new global::Building
                {
                    BuildingId = each.Id, BuildingTypeId = each.Type, Level = each.Level, X = each.X, Y = each.Y, State = each.UpgradeEnds != null ? 0 : each.RepairEnds != null ? 2 : 1,
                    Health = each.Health ?? world.Chests.GetBuilding(each.Type, each.Level).Model.Health, Inventory = (long)(each.Health ?? 0),
                    UpgradeReady = each.UpgradeEnds ?? each.RepairEnds ?? DateTime.UtcNow, LastHarvest = each.Training.Count > 0 ? each.TrainingStart : each.LastHarvest, StartTime = each.Training.Count > 0 ? each.TrainingStart : each.LastHarvest, TroopsArray = ServiceHub.Model.Troop.CopyTroops(each.Training).ToArray()
                }).ToArray()
            };
        }

        /// <summary>
        /// Applies each action of the batch: 201 build, 205 upgrade, 215 upgrade at once for gems,
        /// 202 finish for gems, 236 finish free, 207 cancel, 203 harvest, 230 demolish.
        /// </summary>
        private int[] Batch(BatchPayload batch, object response)
        {
            City city = world.City;
            DateTime now = DateTime.UtcNow;
            foreach (TimedEntry entry in batch.Entries)
            {
                BattleReport action = DataSerializer.Deserialize<BattleReport>(entry.Label);
                if (entry.Priority == 204)
                {
                    if (!BuyResources(action.Loot, response))
                        return None;
                    continue;
                }
                Building building = city.Buildings.Find(each => each.Id == action.StartTicks);
                if (building == null && entry.Priority != 201)
                    return Fail(response, ServerErrorCode.ERROR_BUILDING_NOT_EXISTS);
                switch (entry.Priority)
                {
                    case 201:
                    case 205:
                    case 215:
                        if (building == null)
                            city.Buildings.Add(building = new Building { Id = action.StartTicks, Type = (int)action.EndTicks, X = action.ElapsedTicks, Y = action.TotalTicks });
                        global::Cost cost = world.Chests.GetBuilding(building.Type, building.Level + 1).Cost;
                        if (building.UpgradeEnds != null)
                            return Fail(response, ServerErrorCode.ERROR_BUILDING_QUEUE_FULL);
                        long missing = Shortfall(city, cost);
                        long gems = entry.Priority == 215 ? GemPrice(missing, cost) : cost.costGem;
                        if ((entry.Priority != 215 && missing > 0) || city.Gems < gems)
                            return Fail(response, entry.Priority == 215 ? ServerErrorCode.ERROR_NOT_ENOUGH_GEM : ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                        city.Gems -= gems;
                        Spend(city, cost);
                        if (building.Level == 0)
                            building.LastHarvest = now;
                        if (entry.Priority == 215)
                            building.Level++;
                        else
                            building.UpgradeEnds = now.AddSeconds(cost.costTime);
                        break;
                    case 202:
                    case 236:
                        if (building.UpgradeEnds != null)
                        {
                            if (entry.Priority == 202)
                                city.Gems -= FinishPrice(building.UpgradeEnds.Value, now);
                            building.UpgradeEnds = now;
                        }
                        break;
                    case 207:
                        building.UpgradeEnds = null;
                        break;
                    case 208:
                    case 209:
                    case 210:
                        if (!Training(entry.Priority, action, building, response, now))
                            return None;
                        break;
                    case 211:
                    case 212:
                    case 213:
                    case 214:
                        if (!Research(entry.Priority, action, response, now))
                            return None;
                        break;
                    case 203:
                        Harvest(city, building, now);
                        break;
                    case 216:
                    case 217:
                    case 218:
                        long saved = SpeedUp(action, response);
                        if (saved == 0)
                            return None;
                        if (entry.Priority == 216 && building.UpgradeEnds != null)
                            building.UpgradeEnds = building.UpgradeEnds.Value.AddSeconds(-saved);
                        else if (entry.Priority == 217)
                            building.TrainingStart = building.TrainingStart.AddSeconds(-saved);
                        else if (entry.Priority == 218 && city.ResearchId == action.TroopCount)
                            city.ResearchEnds = city.ResearchEnds.AddSeconds(-saved);
                        break;
                    case 222:
                    case 223:
                    case 224:
                        if (!Repair(entry.Priority, building, response, now))
                            return None;
                        break;
                    case 230:
                        city.Buildings.Remove(building);
                        break;
                }
            }
            return None;
        }

        /// <summary>Batch action 204: buys the resources for gems at the world's rate; false, with the error, when the gems are short.</summary>
        private bool BuyResources(ResourceLoot bought, object response)
        {
            City city = world.City;
            long gems = (long)Math.Ceiling((bought.Crystal + bought.Mithril + bought.Gold) * world.Stats.GemsPerResource);
            if (city.Gems < gems)
            {
                Fail(response, ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
                return false;
            }
            city.Gems -= gems;
            city.Crystal += bought.Crystal;
            city.Mithril += bought.Mithril;
            city.Gold += bought.Gold;
            return true;
        }

        /// <summary>What the city lacks of the cost's crystal, mithril and gold.</summary>
        private static long Shortfall(City city, global::Cost cost)
        {
            return Math.Max(0, cost.costMetal - city.Crystal) + Math.Max(0, cost.costMineral - city.Mithril) + Math.Max(0, cost.costEnergy - city.Gold);
        }

        /// <summary>The gems that pay a cost at once: its missing resources, its time and its own gems.</summary>
        private long GemPrice(long missing, global::Cost cost)
        {
            return (long)Math.Ceiling(missing * world.Stats.GemsPerResource) + world.Stats.GetTimeGemCost(cost.costTime) + cost.costGem;
        }

        /// <summary>Takes the cost's resources from the city, as far as it holds them.</summary>
        private static void Spend(City city, global::Cost cost)
        {
            city.Crystal -= Math.Min(cost.costMetal, city.Crystal);
            city.Mithril -= Math.Min(cost.costMineral, city.Mithril);
            city.Gold -= Math.Min(cost.costEnergy, city.Gold);
        }

        /// <summary>The gems that finish at once what would end at ends.</summary>
        private long FinishPrice(DateTime ends, DateTime now)
        {
            return world.Stats.GetTimeGemCost((long)(ends - now).TotalSeconds);
        }

        /// <summary>
        /// Pays what a producer made since its last harvest, its output an hour up to its capacity,
        /// as far as the storage takes it.
        /// </summary>
        private void Harvest(City city, Building building, DateTime now)
        {
            global::BuildingDefinition definition = world.Chests.GetBuilding(building.Type, building.Level);
            if (definition.Category != 1)
                return;
            long made = (long)Math.Min(definition.Capacity, (now - building.LastHarvest).TotalHours * definition.Output);
            long free = city.Storage - (building.Type == 1 ? city.Crystal : building.Type == 2 ? city.Mithril : city.Gold);
            if (free >= made)
                building.LastHarvest = now;
            else if (free > 0)
                building.LastHarvest = building.LastHarvest.AddHours((double)(made = free) / definition.Output);
            else
                return;
            if (building.Type == 1)
                city.Crystal += made;
            else if (building.Type == 2)
                city.Mithril += made;
            else
                city.Gold += made;
        }
    }
}
