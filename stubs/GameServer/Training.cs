// Stand-in for the game's server: troop training, as the client's batches carry it (the troop in
// LeadTroop), from the troop table: 208 queue, 209 cancel, 210 finish for gems.
using System;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>Applies a training action of the building; false if it was refused.</summary>
        private bool Training(int code, BattleReport action, Building building, object response, DateTime now)
        {
            City city = world.City;
            ServiceHub.Model.Troop troop = action.LeadTroop;
            switch (code)
            {
                case 208:
                    global::Cost cost = world.Chests.GetTroop(troop.Type, 0).Cost;
                    if (city.Crystal < cost.costMetal * troop.Amount || city.Mithril < cost.costMineral * troop.Amount || city.Gold < cost.costEnergy * troop.Amount)
                    {
                        Fail(response, ServerErrorCode.ERROR_NOT_ENOUGH_RESOURCE);
                        return false;
                    }
                    city.Crystal -= cost.costMetal * troop.Amount;
                    city.Mithril -= cost.costMineral * troop.Amount;
                    city.Gold -= cost.costEnergy * troop.Amount;
                    // The camp trains soldiers the city holds: they leave it now and come back at the end.
                    if (building.Type == 17)
                        Enlist(troop.Type, -troop.Amount);
                    if (building.Training.Count == 0)
                        building.TrainingStart = now;
                    ServiceHub.Model.Troop.AddTroop(building.Training, troop);
                    return true;
                case 209:
                    ServiceHub.Model.Troop queued = building.Training.Find(each => each.Type == troop.Type);
                    if (queued == null)
                        return true;
                    long count = Math.Min(queued.Amount, troop.Amount);
                    global::Cost refund = world.Chests.GetTroop(troop.Type, 0).Cost;
                    double rate = world.Tables["TrainingRefundPercent"] / 100d;
                    city.Crystal += (long)(refund.costMetal * count * rate);
                    city.Mithril += (long)(refund.costMineral * count * rate);
                    city.Gold += (long)(refund.costEnergy * count * rate);
                    if (building.Training[0] == queued && count == queued.Amount)
                        building.TrainingStart = now;
                    if (building.Type == 17)
                        Enlist(troop.Type, count);
                    ServiceHub.Model.Troop.RemoveTroop(building.Training, new ServiceHub.Model.Troop { Type = troop.Type, Amount = count }, true);
                    return true;
                case 210:
                    long seconds = building.Training.Sum(each => world.Chests.GetTroop(each.Type, 0).Cost.costTime * each.Amount) - (long)(now - building.TrainingStart).TotalSeconds;
                    city.Gems -= world.Stats.GetTimeGemCost(seconds);
                    foreach (ServiceHub.Model.Troop each in building.Training)
                        Enlist(each.Type, each.Amount);
                    building.Training.Clear();
                    return true;
            }
            return true;
        }

        /// <summary>Releases the units whose training time has come, one after another.</summary>
        private void FinishTraining(Building building, DateTime now)
        {
            while (building.Training.Count > 0)
            {
                ServiceHub.Model.Troop head = building.Training[0];
                long seconds = Math.Max(1, world.Chests.GetTroop(head.Type, 0).Cost.costTime);
                long done = Math.Min(head.Amount, (long)(now - building.TrainingStart).TotalSeconds / seconds);
                if (done == 0)
                    break;
                Enlist(head.Type, done);
                building.TrainingStart = building.TrainingStart.AddSeconds(done * seconds);
                ServiceHub.Model.Troop.RemoveTroop(building.Training, new ServiceHub.Model.Troop { Type = head.Type, Amount = done }, true);
            }
        }

        private void Enlist(int type, long amount)
        {
            Troop soldiers = world.City.Troops.Find(each => each.Type == type);
            if (soldiers == null)
                world.City.Troops.Add(soldiers = new Troop { Type = type });
            soldiers.Amount += amount;
        }
    }
}
