using System;
using System.IO;
using System.Linq;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// Marches sent through the first commit's TroopSendDialog against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class MarchTests
{
    [Fact]
    public void TroopsSentToGatherThroughTroopSendDialogComeHomeWithResources()
    {
        GameServer.Server server = Start(out int port);
        try
        {
            Enter(port);
            long crystal = PlayerState.Current.MainCity.Crystal;
            TroopSendDialog dialog = Open();
            // The toggle fills the selection from the city's troops up to the army size, one of each kind a pass.
            TestHost.Click(dialog.DialogObject.GetChild(MessageFactory.LookupString(1648936596)));
            Assert.InRange(Troop.CalculateUnitSpace(dialog.GetGarrisonTroops(), PlayerState.Current), PlayerState.Current.MainCity.MaxArmySize - 1, PlayerState.Current.MainCity.MaxArmySize);
            TestHost.Click(dialog.DialogObject.GetChild(MessageFactory.LookupString(1648951185)));
            Assert.True(dialog.IsDisposed);
            TestHost.RunFramesUntil(() => PlayerState.Current.Report.Armies.Count == 1);
            Army army = PlayerState.Current.Report.Armies[0];
            Assert.Equal(ArmyState.Marching, army.State);
            Assert.Equal(6, army.Target.X);
            // The hero marches with them, so the city no longer offers it.
            Assert.False(Login().MainHero.IsInsideCity);
            // The player's state as the server sends it again (the push 701 asks for it in the program).
            TestHost.RunFramesUntil(() => Login().Report.Armies.Count == 0);
            Assert.Empty(PlayerState.Current.Report.Armies);
            // Home again: every troop back in the city, the crystal gathered (a unit a troop) added, the march's gold paid.
            Assert.Equal(420, PlayerState.Current.MainCity.TotalTroopCount);
            Assert.True(PlayerState.Current.MainHero.IsInsideCity);
            Assert.Equal(crystal + Troop.CalculateUnitCount(army.Troops), PlayerState.Current.MainCity.Crystal);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void TroopSendDialogRefusesMoreTroopsThanTheArmySizeAndAFullMarchQueue()
    {
        GameServer.Server server = Start(out int port);
        try
        {
            Enter(port);
            TroopSendDialog dialog = Open();
            dialog.GetGarrisonTroops().Add(new Troop { Type = 2, Level = 1, Amount = PlayerState.Current.MainCity.MaxArmySize + 1 });
            TestHost.Click(dialog.DialogObject.GetChild(MessageFactory.LookupString(1648951185)));
            Assert.False(dialog.IsDisposed);
            CloseMessage();
            dialog.GetGarrisonTroops()[0].Amount = 10;
            for (int i = 0; i < PlayerState.Current.MainCity.MaxMarchQueue; i++)
                PlayerState.Current.Report.Armies.Add(new Army { ArmyID = "queued" + i, State = ArmyState.Marching });
            TestHost.Click(dialog.DialogObject.GetChild(MessageFactory.LookupString(1648951185)));
            Assert.False(dialog.IsDisposed);
            CloseMessage();
            Assert.Equal(120, Login().MainCity.Troops.First(troop => troop.Type == 2).Amount);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    /// <summary>
    /// In the Neighbour's guild, its city's dialog (which shows the lord's power from the world) offers the reinforce: the
    /// reinforcement stands there, then, a march source in other cells' dialogs, scouts the crystal cell and moves on.
    /// </summary>
    [Fact]
    public void AReinforcementOfAGuildCityStandsThereThenScoutsAndMovesFromOtherCellsDialogs()
    {
        GameServer.Server server = Start(out int port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            Enter(port);
            ContinentData.RequestJoin(new ContinentData { gid = 7 }, null);
            TestHost.RunFramesUntil(() => PlayerState.Current.GuildInfo != null);
            scene._Load();
            GameObject map = DialogHelper.GetRootObject().GetComponentsInChildren<Transform>().First(each => each.name == "Map").gameObject;
            MapCell city = Tap(map, "Cell 9,2");
            TestHost.RunFramesUntil(() => city.Lord.Power == 4200);
            Assert.Equal(4200, city.Lord.Power);
            TroopSendDialog dialog = SendFrom("_AssaultTargetUI(Clone)");
            dialog.GetGarrisonTroops().Add(new Troop { Type = 1, Level = 1, Amount = 10 });
            TestHost.Click(dialog.DialogObject.GetChild(MessageFactory.LookupString(1648951185)));
            TestHost.RunFramesUntil(() => Login().Report.Armies.Any(army => army.IsCamping));
            Assert.Equal(9, PlayerState.Current.Report.Armies[0].Target.X);
            Tap(map, "Cell 6,5");
            TestHost.Click(SendFrom("_AssaultArmyUI 1").DialogObject.GetChild(MessageFactory.LookupString(1648951185)));
            TestHost.RunFramesUntil(() => PlayerState.Current.Report.Armies[0].State == ArmyState.Scouting);
            Assert.Equal(new[] { ArmyState.Scouting, 6 }, new[] { PlayerState.Current.Report.Armies[0].State, PlayerState.Current.Report.Armies[0].Target.X });
            TestHost.RunFramesUntil(() => Login().Report.Armies[0].IsCamping);
            Tap(map, "Cell 8,8");
            TestHost.Click(SendFrom("_AssaultArmyUI 1").DialogObject.GetChild(MessageFactory.LookupString(1648951185)));
            TestHost.RunFramesUntil(() => Login().Report.Armies[0].IsCamping && PlayerState.Current.Report.Armies[0].Target.X == 8);
            Assert.Equal(new[] { 8, 8, 10 }, new[] { PlayerState.Current.Report.Armies[0].Target.X, PlayerState.Current.Report.Armies[0].Target.Y, (int)PlayerState.Current.Report.Armies[0].TotalUnitCount });
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            Engine.Tick(0f);
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    /// <summary>Taps the map's cell, which opens its dialog; the cell.</summary>
    private static MapCell Tap(GameObject map, string name)
    {
        Func<Transform> cell = () => map.GetComponentsInChildren<Transform>().FirstOrDefault(each => each.name == name);
        TestHost.RunFramesUntil(() => cell() != null);
        TestHost.Click(cell().gameObject);
        return MapViewManager.Instance.MapCellsInView.First(each => name == "Cell " + each.X + "," + each.Y);
    }

    /// <summary>Taps the march source in the cell's dialog; the troop sending dialog it opens.</summary>
    private static TroopSendDialog SendFrom(string source)
    {
        MapCellDialog cell = (MapCellDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MapCellDialog));
        TestHost.Click(cell.DialogObject.GetComponentsInChildren<Transform>().First(each => each.name == source).gameObject);
        return (TroopSendDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(TroopSendDialog));
    }

    /// <summary>The stand-in with its world's marches made short: a second a cell and a second of gathering.</summary>
    private static GameServer.Server Start(out int port)
    {
        GameServer.World world = GameServer.World.Load(Path.Combine(AppContext.BaseDirectory, "world.json"));
        world.Tables["MarchSecondsPerCell"] = 1;
        world.Tables["GatherSeconds"] = 1;
        port = TestHost.FreePort();
        return new GameServer.Server(world, port);
    }

    /// <summary>Connects to continent k1 and takes the game data and the player's state from the stand-in.</summary>
    private static void Enter(int port)
    {
        TestHost.Connect("k1", port);
        BundleOffer.Current = new BundleOffer { Continents = new[] { new Continent { Code = "k1", Number = 1, ContinentWidth = 64, ContinentHeight = 64, SectionWidth = 8, SectionHeight = 8 } }, LoadingSectionWidth = 64, LoadingSectionHeight = 64 };
        SessionResponse data = null;
        new GameDataCommand().Send(new BulkDataRequest()).SetCallback((reply, change) => data = reply);
        TestHost.RunFramesUntil(() => data != null);
        ConfigData.Current = data.Config;
        CurrencyList.Current = data.Currencies;
        ChestList.Current = data.Chests;
        SeasonPass.Current = data.Season;
        Maintenance.Current = data.Downtime;
        DailyDeals.Current = data.Daily;
        MapViewManager.ResetInstance();
        PlayerState.Current = Login();
    }

    private static PlayerState Login()
    {
        PlayerState player = null;
        PlayerState.Current = PlayerState.Current ?? new PlayerState { PlayerId = "p1" };
        PlayerState.Current.RefreshState(0, received => player = PlayerState.Current);
        TestHost.RunFramesUntil(() => player != null);
        return player;
    }

    /// <summary>TroopSendDialog from the city to the crystal cell at 6,5, its troop picker opened on the next frame.</summary>
    private static TroopSendDialog Open()
    {
        MapCell cell = MapCell.Create(6, 6, 5, 1, "k1");
        cell.Resource = new CellResource();
        TroopSendDialog dialog = TroopSendDialog.ShowDialog(cell, PlayerState.Current.MainCity, false, false);
        TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(TroopSelectDialog)) != null);
        return dialog;
    }

    private static void CloseMessage()
    {
        MessageBox2 refused = (MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
        Assert.NotNull(refused);
        refused.CloseDialog();
    }
}
