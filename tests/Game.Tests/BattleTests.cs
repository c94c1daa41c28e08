using System;
using System.Collections.Generic;
using System.Linq;
using Mineria.Data;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Troop types; with a level they form the keys of battle.Troops, as in (Infantry, 1).
    /// </summary>
    private const int Infantry = 1, Tower = 2;

    // An open 20 by 20 field, 100 ms ticks; a projectile at 10 cells a second whose damage spills
    // from unit to unit; infantry that walks 2 cells a second and a tower troop that never moves.
    private static BattleContext NewBattle()
    {
        BoolGrid grid = new BoolGrid(20, 20);
        for (int x = 0; x < 20; x++)
            for (int y = 0; y < 20; y++)
                grid[x, y] = true;
        BattleContext battle = new BattleContext(grid, 7, 100, new BattleLoot(0, 0));
        battle.Projectiles[0] = new UnitInfo { Speed = 10, DamageType = 2 };
        battle.Troops[(Infantry, 1)] = Troop(2);
        battle.Troops[(Tower, 1)] = Troop(0);
        return battle;
    }

    private static GridCell Troop(int moveSpeed)
    {
        AttackData attack = new AttackData { Power = (Fix64)10, Range = 1, Cooldown = 1000, TargetType = 3 };
        return new GridCell
        {
            Stats = new ArmyUnitData { UnitHealth = (Fix64)100, MoveSpeed = moveSpeed, DefaultAttackInfo = attack },
            ArmyViewInfo = new ArmyView(),
        };
    }

    private static List<ArmyUnit> Units(BattleContext battle, int side)
    {
        // A snapshot: units the engine drops later stay in the list, so a dead unit's counts can
        // still be read.
        return battle.Engine.GetUnits(side).Values.Cast<ArmyUnit>().ToList();
    }

    [Fact]
    public void TheStrongerSideWinsAndEveryLosingUnitDies()
    {
        BattleContext battle = NewBattle();
        // Query(type, level, amount, x, y, side) puts troops on the field.
        battle.Query(Infantry, 1, 12, 2, 10, 1);
        battle.Query(Infantry, 1, 4, 17, 8, 2);
        battle.Query(Infantry, 1, 4, 17, 12, 2);
        List<ArmyUnit> attackers = Units(battle, 1), defenders = Units(battle, 2);

        // Run returns the winning side; 1 is the side the attackers were placed on.
        Assert.Equal(1, battle.Run(600000));

        Assert.All(defenders, unit => Assert.Equal(0, unit.AliveUnitAmount));
        // The defenders list still holds them; only the engine has let them go.
        Assert.Empty(battle.Engine.GetUnits(2));
        // One group of 12: the win must cost at least one soldier and leave at least one.
        Assert.InRange(attackers[0].AliveUnitAmount, 1, 11);
    }

    [Fact]
    public void AUnitOutOfRangeWalksUpBeforeItAttacks()
    {
        BattleContext battle = NewBattle();
        battle.Query(Infantry, 1, 1, 2, 10, 1);
        // Ten cells apart with a range of 1. At 2 cells a second and 100 ms ticks the walker
        // covers 0.2 cells a tick, so the 9 cells take about 45 ticks.
        battle.Query(Tower, 1, 1, 12, 10, 2);
        ArmyUnit walker = Units(battle, 1)[0], tower = Units(battle, 2)[0];

        battle.Engine.Step();
        Assert.Equal(UnitAction.Walk, walker.Action);

        // Stops on the first damage; 200 ticks leave room, and the assert below fails if the cap
        // is hit.
        for (int tick = 0; tick < 200 && tower.Health == (Fix64)100; tick++)
            battle.Engine.Step();
        Assert.True(tower.Health < (Fix64)100);
        Assert.True(Fix64Point.Distance(walker.Position, tower.Position) < (Fix64)2);
    }

    [Fact]
    public void AnAttacksReportOpensWithBothSidesLossesAndAMuchStrongerForceWinsTheNext()
    {
        int port = TestHost.FreePort();
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        // Zero march time, so each march is resolved without waiting on the clock.
        world.Tables["MarchSecondsPerCell"] = 0;
        GameServer.Server server = new GameServer.Server(world, port);
        try
        {
            TestHost.Connect("battle-test", port);
            CurrencyList.Current = world.Troops;
            // 50 troops against the 150 of the city at 9,2.
            new AttackMarchClient().Send(new BattleRequestPayload { ContinentCode = "k1", TargetX = 9, TargetY = 2, lal = new[] { new Troop { Type = 1, Level = 1, Amount = 50 } } });
            // Login re-reads the server's state each frame, replacing PlayerState.Current, until
            // the report arrives.
            TestHost.RunFramesUntil(() => (PlayerState.Current = TestHost.Login()).Report.Reports.Length > 0);
            ReportDialog dialog = ReportDialog.Create(new Rect(0f, 0f, 0f, 0f), PlayerState.Current.Report.Reports[0]);
            TestHost.Click(dialog.DialogObject.GetChild("Buttons").transform.GetChild(1).gameObject);
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(BattleResultDialog)) != null);

            ServiceHub.GUI.Dialog.FullScreenDialog host = (ServiceHub.GUI.Dialog.FullScreenDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ServiceHub.GUI.Dialog.FullScreenDialog));
            Assert.Equal(BattleReport2.GetOutcomeText(2), host.Title);
            // Each side's losses head its column: all 50 attackers, and 50 of the defenders.
            string[] counts = host.DialogObject.GetComponentsInChildren<UILabel>().Where(label => label.name == "Amount").Select(label => label.text).ToArray();
            Assert.Equal(new[] { "50", "50" }, counts);

            // 300 against the 100 left: the attacker wins, losing a third, and brings a crystal a survivor home.
            long crystal = PlayerState.Current.MainCity.Crystal;
            new AttackMarchClient().Send(new BattleRequestPayload { ContinentCode = "k1", TargetX = 9, TargetY = 2, lal = new[] { new Troop { Type = 1, Level = 1, Amount = 200 }, new Troop { Type = 2, Level = 1, Amount = 100 } } });
            TestHost.RunFramesUntil(() => (PlayerState.Current = TestHost.Login()).MainCity.Crystal > crystal);
            ArmyListResponse replay = null;
            new ReplayService().Send(new UpdateRequest { Name = PlayerState.Current.Report.Reports[1].ReportInfo.ReportId }).SetCallback((reply, change) => replay = reply);
            TestHost.RunFramesUntil(() => replay != null);
            Assert.Equal(1, replay.Armies[0].hzm.GetOutcome("p1"));
            // A third of each troop, rounded down: 200 / 3 gives 66 and 100 / 3 gives 33.
            Assert.Equal(new long[] { 66, 33 }, replay.Armies[0].hzm.jkm.Select(troop => troop.Amount));
            // 300 sent less 99 lost leaves 201 survivors, one crystal each.
            Assert.Equal(crystal + 201, PlayerState.Current.MainCity.Crystal);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }
}
