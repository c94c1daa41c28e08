// Stand-in for the game's server: battles. An attack that reaches a cell held by someone else fights
// the troops there, decided plainly by each side's strength, and leaves a report the player can read
// and replay.
using System;
using System.Collections.Generic;
using System.Linq;
using Mineria.Network;

namespace GameServer
{
    public sealed partial class Server
    {
        /// <summary>Each battle fought, with its report (hzm) and the troops each side brought.</summary>
        private readonly List<BattleContext> battles = new List<BattleContext>();

        /// <summary>
        /// A side's strength: its troops' amounts weighed by their levels. The stronger side wins (the
        /// defender on a tie) and loses troops in the ratio of the weaker side's strength to its own;
        /// the weaker side loses all. A winning attacker takes a crystal a surviving troop.
        /// </summary>
        private void Fight(Army army, Cell cell)
        {
            ServiceHub.Model.Troop[] defenders = cell.Troops > 0 ? new[] { new ServiceHub.Model.Troop { Type = 1, Level = 1, Amount = cell.Troops } } : new ServiceHub.Model.Troop[0];
            long attack = Strength(army.Troops), defence = Strength(defenders);
            int winner = attack > defence ? 1 : 2;
            ServiceHub.Model.Troop[] attackerLost = Lost(army.Troops, winner == 1 ? defence : attack, attack);
            ServiceHub.Model.Troop[] defenderLost = Lost(defenders, winner == 2 ? attack : defence, defence);
            long attackerLoss = Strength(attackerLost), defenderLoss = Strength(defenderLost);
            BattleContext battle = new BattleContext { Attackers = army.Troops, Defenders = defenders };
            army.Troops = army.Troops.Select((troop, i) => new ServiceHub.Model.Troop { Type = troop.Type, Level = troop.Level, Amount = troop.Amount - attackerLost[i].Amount }).ToArray();
            cell.Troops -= ServiceHub.Model.Troop.CalculateUnitCount(defenderLost);
            long loot = winner == 1 ? ServiceHub.Model.Troop.CalculateUnitCount(army.Troops) : 0;
            army.Carried += loot;
            string id = (battles.Count + 1).ToString();
            battle.hzm = new BattleReport2
            {
                Id = id,
                Attacker = world.Account.PlayerId,
                Winner = winner,
                jkx = ServiceHub.Model.MapCell.CreateMapCellID(world.Continent.Name, army.FromX, army.FromY),
                jko = ServiceHub.Model.MapCell.CreateMapCellID(world.Continent.Name, cell.X, cell.Y),
                jka = MapCellOf(cell),
                jkd = LordInfo(world.Account.PlayerId),
                jkm = attackerLost,
                jkn = defenderLost,
                jkh = loot,
                jkc = attackerLoss,
                jkj = defenderLoss,
                jld = (int)defenderLoss,
                jle = (int)attackerLoss,
            };
            battles.Add(battle);
        }

        private static long Strength(ServiceHub.Model.Troop[] troops)
        {
            return troops.Sum(troop => troop.Amount * troop.Level);
        }

        private static ServiceHub.Model.Troop[] Lost(ServiceHub.Model.Troop[] troops, long enemy, long own)
        {
            return troops.Select(troop => new ServiceHub.Model.Troop { Type = troop.Type, Level = troop.Level, Amount = enemy >= own ? troop.Amount : troop.Amount * enemy / own }).ToArray();
        }

        /// <summary>The reports as the player's list has them, newest last.</summary>
        private GuildHelpService[] Reports()
        {
            return battles.Select(battle => new GuildHelpService { IsReplayEnabled = true, ReplayData = battle.hzm.Id, ReportInfo = new ReportInfo { ReportId = battle.hzm.Id } }).ToArray();
        }

        /// <summary>A report's battle by the report's id (ReplayService).</summary>
        private int[] Replay(UpdateRequest request, ArmyListResponse reply)
        {
            BattleContext battle = battles.Find(each => each.hzm.Id == request.Name);
            if (battle == null)
                return Fail(reply, ServerErrorCode.ERROR_INVALID_TROOP_OPERATION_TARGET);
            reply.Armies = new[] { battle };
            return None;
        }
    }
}
