// Stand-in for the game's server: research, as the client's batches carry it, from the technology table.
using System;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        private global::BuildingState[] Technologies()
        {
            return world.City.Technologies.Select((level, id) => new global::BuildingState { TypeId = id, Level = level, State = world.City.ResearchId == id ? 1 : 0, UpgradeReady = world.City.ResearchId == id ? world.City.ResearchEnds : DateTime.UtcNow }).ToArray();
        }

        /// <summary>
        /// Applies a research action (the technology in TroopCount): 211 start, 214 start paid in gems
        /// (done at once), 213 finish for gems, 212 stop; false if it was refused.
        /// </summary>
        private bool Research(int code, BattleReport action, object response, DateTime now)
        {
            City city = world.City;
            int id = action.TroopCount;
            switch (code)
            {
                case 211:
                case 214:
                    global::Cost cost = world.Research.GetTechnology(id, city.Technologies[id] + 1).Requirements;
                    long missing = Shortfall(city, cost);
                    long gems = GemPrice(missing, cost);
                    if (city.ResearchId >= 0 || (code == 211 && missing > 0) || (code == 214 && city.Gems < gems))
                    {
                        Fail(response, code == 214 ? ServerErrorCode.ERROR_NOT_ENOUGH_GEM : city.ResearchId >= 0 ? ServerErrorCode.ERROR_TECH_QUEUE_FULL : ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                        return false;
                    }
                    Spend(city, cost);
                    if (code == 214)
                    {
                        city.Gems -= gems;
                        city.Technologies[id]++;
                    }
                    else
                    {
                        city.ResearchId = id;
                        city.ResearchEnds = now.AddSeconds(cost.costTime);
                    }
                    return true;
                case 213:
                    if (city.ResearchId == id)
                    {
                        city.Gems -= FinishPrice(city.ResearchEnds, now);
                        city.ResearchEnds = now;
                    }
                    return true;
                case 212:
                    if (city.ResearchId == id)
                        city.ResearchId = -1;
                    return true;
            }
            return true;
        }

        /// <summary>Raises the technology whose research time has come; true if one did.</summary>
        private bool FinishResearch(DateTime now)
        {
            City city = world.City;
            if (city.ResearchId < 0 || city.ResearchEnds > now)
                return false;
            city.Technologies[city.ResearchId]++;
            city.ResearchId = -1;
            return true;
        }
    }
}
