using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.Network;
using Mineria.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// Talents, research and troops against the server stand-in, through the first commit's model classes.
/// </summary>
[Collection("Engine frame loop")]
public class TroopsResearchTests
{
    [Fact]
    public void TalentPointIsSpentOnTheServerAndTheHeroHasOneFreePointLess()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("talent-test", port);
            // The talent tree opened below reads its table from Maintenance.Current.ghk, so the
            // world file's hero tables must be set before the dialog is shown.
            Maintenance.Current = GameServer.World.Load(Path.Combine(AppContext.BaseDirectory, "world.json")).HeroTables;
            // TakeState replaces PlayerState.Current with a new state for p1 and fails the test if
            // the refresh reports false.
            Hero hero = TestHost.TakeState().MainHero;
            int free = hero.PvPPoints;
            // Talent 2 needs talent 0 at level 1: locked until that point is spent.
            Assert.True(hero.Units[2].IsNextLevelLocked);
            ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
            TalentTreeDialog tree = TalentTreeDialog.Show(host, Maintenance.Current.ghk, hero, 1);
            UICamera.Notify(tree.DialogObject.GetChild("Row0", "Talent0"), "OnClick", null);
            // RunFramesUntil stops after 500 frames without failing (each a 1/30 s tick plus a 10
            // ms sleep, so at least 5 s of wall time), which leaves the asserts below to catch a
            // server that never answers.
            TestHost.RunFramesUntil(() => hero.Units[0].Level == 1);
            Assert.Equal(free - 1, hero.PvPPoints);
            Assert.False(hero.Units[2].IsNextLevelLocked);
            // A second TakeState builds a new PlayerState, so this level is read from the server,
            // not from the hero changed above.
            Assert.Equal(1, TestHost.TakeState().MainHero.Units[0].Level);
            host.CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void TroopsSavedAtATrainingStationTierAreKeptByTheServer()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("tier-test", port);
            TestHost.TakeState();
            TroopDeployDialog dialog = TroopDeployDialog.Open(new Rect(0f, 0f, 220f, 100f), new[] { new ServiceHub.Model.Troop { Type = 1, Amount = 30 } });
            // The second child of Buttons saves the 30 troops into tier 1; the next two asserts
            // show the save lands in the local state at once, before any frame runs.
            UICamera.Notify(dialog.DialogObject.GetChild("Buttons").transform.GetChild(1).gameObject, "OnClick", null);
            Assert.Equal(30, PlayerState.Current.GetTierTroops(1)[0].Amount);
            Assert.Null(PlayerState.Current.GetTierTroops(0));
            // The condition calls TakeState on every frame, so each pass fetches a fresh state,
            // and the loop ends once the server holds tier 1.
            TestHost.RunFramesUntil(() => { TestHost.TakeState(); return PlayerState.Current.GetTierTroops(1) != null; });
            Assert.Equal(30, PlayerState.Current.GetTierTroops(1)[0].Amount);
            ((MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2))).CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ATechnologyIsResearchedItsCostSpentAndItsLevelRaisedOnTheServer()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("research-test", port);
            Building lab = TestHost.StartCity();
            SlotInfo city = PlayerState.Current.MainCity;
            long crystal = city.Crystal;
            TechnologyTreeDialog tree = TechnologyTreeDialog.Open(null, NotificationList.Current.PrimaryTechTree, lab);
            // Technology 0 is selected when the tree opens, and its state is Technologies[0], read
            // before the click so the same object shows the change.
            Assert.Equal(0, tree.GetSelectedTechnologyId());
            BuildingState technology = PlayerState.Current.Technologies[0];
            UICamera.Notify(tree.DialogObject.GetChild(Hidden(1648894722), Hidden(1648886767), Hidden(1648938401), Hidden(1648947449), Hidden(1648892845)), "OnClick", null);
            Assert.True(technology.IsResearching);
            // The cost is the next level's costMetal taken from Crystal; for example, 500 crystal
            // and a cost of 100 leave 400.
            Assert.Equal(crystal - technology.NextLevelInfo.Requirements.costMetal, city.Crystal);
            // Each frame advances the lab to the server clock before the level is checked, so the
            // research completes inside the loop.
            TestHost.RunFramesUntil(() => { lab.UpdateState(ServerClock.GetNow()); return technology.Level == 1; });
            Assert.Equal(1, technology.Level);
            // TestHost.Login sends a new login and returns the server's player, not
            // PlayerState.Current.
            TestHost.RunFramesUntil(() => TestHost.Login().Technologies[0].Level == 1);
            Assert.Equal(1, TestHost.Login().Technologies[0].Level);
            tree.Host.Dialog.CloseDialog();
            // Each pass closes the first message box found, until none remain open.
            while (Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) is MessageBox2 box)
                box.CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void TheLabsActionMenuFinishesTheRunningResearchWithGems()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("research-gems-test", port);
            Building lab = TestHost.StartCity();
            DialogContext idle = DialogContext.Open(PlayerState.Current.MainCity, lab, true);
            // While nothing is being researched, the menu's item named from Hidden(1648888603)
            // plus "(Clone)" is inactive; this menu is closed before research starts.
            Assert.False(idle.DialogObject.GetChild(Hidden(1648888603) + "(Clone)").activeSelf);
            idle.CloseDialog();
            TechnologyTreeDialog tree = TechnologyTreeDialog.Open(null, NotificationList.Current.PrimaryTechTree, lab);
            UICamera.Notify(tree.DialogObject.GetChild(Hidden(1648894722), Hidden(1648886767), Hidden(1648938401), Hidden(1648947449), Hidden(1648892845)), "OnClick", null);
            // Gems are read after the research starts, so the drop below counts only the
            // finishing.
            long gems = PlayerState.Current.Gem;
            DialogContext menu = DialogContext.Open(PlayerState.Current.MainCity, lab, true);
            TestHost.Click(menu.DialogObject.GetChild(Hidden(1648888603) + "(Clone)"));
            // The level is checked right after the click with no frames run, so the model finishes
            // the research at click time; the server's copy is polled next.
            Assert.Equal(1, PlayerState.Current.Technologies[0].Level);
            Assert.True(PlayerState.Current.Gem < gems);
            TestHost.RunFramesUntil(() => TestHost.Login().Technologies[0].Level == 1);
            Assert.Equal(1, TestHost.Login().Technologies[0].Level);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void ATechnologyWhoseBuildingIsMissingIsRefusedByTheDialog()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("research-refused-test", port);
            Building lab = TestHost.StartCity();
            long crystal = PlayerState.Current.MainCity.Crystal;
            TechnologyTreeDialog tree = TechnologyTreeDialog.Open(null, NotificationList.Current.SecondaryTechTree, lab);
            // Technologies[2] belongs to the secondary tree and is not upgradable, so the click
            // must end in the dependency error rather than a research.
            BuildingState technology = PlayerState.Current.Technologies[2];
            Assert.False(technology.IsUpgradable);
            UICamera.Notify(tree.DialogObject.GetChild(Hidden(1648894722), Hidden(1648886767), Hidden(1648938401), Hidden(1648947449), Hidden(1648892845)), "OnClick", null);
            MessageBox2 message = (MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            Assert.Equal(ServerErrorText.Get(ServerErrorCode.ERROR_BUILDING_DEPENDENCY_MISSING), message.DialogObject.GetChild<UILabel>("Message").text);
            Assert.False(technology.IsResearching);
            // The crystal is unchanged, so the refusal spends nothing.
            Assert.Equal(crystal, PlayerState.Current.MainCity.Crystal);
            tree.Host.Dialog.CloseDialog();
            while (Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) is MessageBox2 box)
                box.CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>
    /// Looks up each child name with MessageFactory.LookupString at run time, which keeps the long
    /// dialog paths above shorter.
    /// </summary>
    private static string Hidden(int number)
    {
        return MessageFactory.LookupString(number);
    }

    [Fact]
    public void TroopsTrainedThroughBuildingJoinTheCitysSoldiersAndACancelledTrainingIsRefunded()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("training-test", port);
            TestHost.StartCity();
            SlotInfo city = PlayerState.Current.MainCity;
            Building barracks = city.Buildings.First(building => building.BuildingTypeId == 7);
            long crystal = city.Crystal;
            // The count before training comes from the server's login, the same source the poll at
            // 482 reads.
            long before = ServiceHub.Model.Troop.GetTroopCountByType(TestHost.Login().MainCity.Troops, 0);
            Assert.True(city.BeginTroopRecruitment(barracks, new[] { new ServiceHub.Model.Troop { Type = 0, Amount = 2 }, new ServiceHub.Model.Troop { Type = 1, Amount = 1 } }));
            // Two troops of type 0 at 10 each and one of type 1 at 20, as the assertion takes the
            // costs, leave crystal minus 40.
            Assert.Equal(crystal - 2 * 10 - 20, city.Crystal);
            city.TransferArmyToTroop(barracks, new ServiceHub.Model.Troop { Type = 1, Amount = 1 });
            // Cancelling the one type-1 troop refunds 20 times ContinentMergeRate, cut to a whole
            // number by the cast; a rate of 0.5 gives back 10.
            Assert.Equal(crystal - 2 * 10 - 20 + (long)(20 * ConfigData.Current.ContinentMergeRate), city.Crystal);
            // The recruitment and the cancellation are sent to the server here, before frames poll
            // it for the two new troops.
            RequestBatcher.GetInstance().FlushBatch();
            TestHost.RunFramesUntil(() => ServiceHub.Model.Troop.GetTroopCountByType(TestHost.Login().MainCity.Troops, 0) == before + 2);
            PlayerState player = TestHost.Login();
            Assert.Equal(before + 2, ServiceHub.Model.Troop.GetTroopCountByType(player.MainCity.Troops, 0));
            // The server's crystal is expected to be the start minus 40 plus a refund of exactly
            // 10, whatever the client computed at 480.
            Assert.Equal(crystal - 2 * 10 - 20 + 10, player.MainCity.Crystal);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void TwoKindsRecruitedInTheBarracksDialogJoinTheCitysSoldiersWhenTheirTimeIsUp()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("training-dialog-test", port);
            TestHost.StartCity();
            SlotInfo city = PlayerState.Current.MainCity;
            Building barracks = city.Buildings.First(building => building.BuildingTypeId == 7);
            long crystal = city.Crystal;
            long soldiers = city.TotalTroopCount;
            TroopTrainingDialog.Show(city, barracks);
            // The troop picker opens on a later frame, so frames run until it exists before its
            // buttons are clicked.
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(TroopSelector)) != null);
            GameObject picker = Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(TroopSelector)).DialogObject;
            TestHost.Click(picker.GetChild("Troop0"));
            TestHost.Click(picker.GetChild("Troop1"));
            TestHost.Click(((TroopTrainingDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(TroopTrainingDialog))).DialogObject.GetChild("Options", "BtnStartTrain"));
            // Troop0 and Troop1 are picked once each, costing 10 and 20, which the button takes
            // from the crystal when training starts.
            Assert.Equal(crystal - 10 - 20, city.Crystal);
            Assert.Equal(2, barracks.TotalTroopsInTraining);
            // Each frame advances the barracks to the server clock; the two troops join the city
            // once the barracks reports none in training.
            TestHost.RunFramesUntil(() => { barracks.UpdateState(ServerClock.GetNow()); return barracks.TotalTroopsInTraining == 0; });
            Assert.Equal(soldiers + 2, city.TotalTroopCount);
            Assert.Equal(1, ServiceHub.Model.Troop.GetTroopCountByType(city.Troops, 0));
            // The city's total is then polled from the server's login until it shows the same two
            // new soldiers.
            TestHost.RunFramesUntil(() => TestHost.Login().MainCity.TotalTroopCount == soldiers + 2);
            Assert.Equal(soldiers + 2, TestHost.Login().MainCity.TotalTroopCount);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void TheArmyTrainingDialogOfACityWithoutSoldiersShowsItsNoTroopError()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("no-troop-test", port);
            TestHost.StartCity();
            SlotInfo city = PlayerState.Current.MainCity;
            city.Troops = new ServiceHub.Model.Troop[0];
            // The city's troops and the continent list are emptied before the dialog opens, so it
            // has no soldiers to offer and shows its no-troop message on a later frame.
            BundleOffer.Current = new BundleOffer { Continents = new Continent[0] };
            TroopTrainingDialog.Show(city, city.Buildings.First(building => building.BuildingTypeId == 17));
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) != null);
            MessageBox2 message = (MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            Assert.Equal(Localization.Get("CreateTrain_NoTroop_Error"), message.DialogObject.GetChild<UILabel>("Message").text);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void TheHudsUnitDetailButtonShowsTheFirstTroopKindsFiguresAsABattleFieldsThem()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            // EnterMainScene loads the scene as the splash leaves it and returns the HUD, whose
            // UnitDetail child opens the dialog.
            TestHost.Click(TestHost.EnterMainScene(scene, port).GetChild("UnitDetail"));
            UnitDetailDialog dialog = (UnitDetailDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(UnitDetailDialog));
            // The city's first troops are level 1: 100 health, as BattleContext.Deploy fields them.
            Assert.StartsWith("100", dialog.DialogObject.GetChild<UILabel>(Hidden(1648894796), Hidden(1648945608), Hidden(1648969235), Hidden(1648947209), Hidden(1648895549)).text);

            // A tower that hits troops at its full power is no stronger against troop kind 2 than
            // against any troop.
            Mineria.GUI.UIDialog.CloseAll();
            // The attack power of building 12 at level 1 is set to 10 in ChestList.Current, and
            // the change stays there until a later test replaces the chest list.
            ChestList.Current.GetBuilding(12, 1).Model.DefaultAttackInfo.Power = (Mineria.Data.Fix64)10L;
            // The full-screen dialog for the player's cell at 2,1 reads the changed building data
            // when it opens.
            dialog = UnitDetailDialog.OpenFullScreen(PlayerState.Current.GetCell(2, 1));
            Assert.DoesNotContain("tower", dialog.DialogObject.GetChild<UILabel>(Hidden(1648894796), Hidden(1648945608), Hidden(1648969235), Hidden(1648970197), Hidden(1648894722), Hidden(1648918057)).text);
        }
        finally
        {
            // Dialogs are closed before the scene is disposed, and the map view is reset before
            // the server stops, so the next test starts without leftover UI or map cells.
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

}
