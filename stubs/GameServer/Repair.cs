// Stand-in for the game's server: the repair of a damaged defence, as the client's batches carry it, priced from the
// building table as the client prices it.
using System;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>
        /// Applies a repair action: 222 repair over time (the missing resources refuse it), 223 finish the repair,
        /// 224 repair at once for gems (the resources taken as far as the city holds them); false if it was refused.
        /// </summary>
        private bool Repair(int code, Building building, object response, DateTime now)
        {
            City city = world.City;
            global::Cost cost = RepairCost(building);
            long missing = Shortfall(city, cost);
            switch (code)
            {
                case 222:
                    if (missing > 0)
                    {
                        Fail(response, ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                        return false;
                    }
                    Spend(city, cost);
                    building.LastHarvest = now;
                    building.RepairEnds = now.AddSeconds(cost.costTime);
                    break;
                case 224:
                    long gems = GemPrice(missing, cost);
                    if (city.Gems < gems)
                    {
                        Fail(response, ServerErrorCode.ERROR_NOT_ENOUGH_GEM);
                        return false;
                    }
                    city.Gems -= gems;
                    Spend(city, cost);
                    building.Health = null;
                    break;
                case 223:
                    building.Health = null;
                    building.RepairEnds = null;
                    break;
            }
            return true;
        }

        /// <summary>
        /// The repair's price: the level's cost in the share of health missing, its resources at the config's
        /// WallBonusRate and its time at its CriticalHitRate, each rounded up (in floats, as the client's figures).
        /// </summary>
        private global::Cost RepairCost(Building building)
        {
            global::BuildingDefinition definition = world.Chests.GetBuilding(building.Type, building.Level);
            global::ConfigData config = new global::ConfigData();
            float ratio = 1 - (building.Health ?? definition.Model.Health) / definition.Model.Health;
            global::Cost cost = definition.Cost;
            return new global::Cost
            {
                costMetal = (long)Math.Ceiling(cost.costMetal * ratio * config.WallBonusRate), costMineral = (long)Math.Ceiling(cost.costMineral * ratio * config.WallBonusRate),
                costEnergy = (long)Math.Ceiling(cost.costEnergy * ratio * config.WallBonusRate), costTime = (long)Math.Ceiling(cost.costTime * ratio * config.CriticalHitRate), costGem = cost.costGem
            };
        }

        /// <summary>Restores the health of the defences whose repair time has come; true if one was.</summary>
        private bool FinishRepairs(DateTime now)
        {
            Building[] done = world.City.Buildings.Where(each => each.RepairEnds <= now).ToArray();
            foreach (Building building in done)
            {
                building.Health = null;
                building.RepairEnds = null;
            }
            return done.Length > 0;
        }
    }
}
