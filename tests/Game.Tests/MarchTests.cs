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
        BundleOffer.Current = new BundleOffer { Continents = new[] { new Continent { cce = "k1", cch = 1, ContinentWidth = 64, ContinentHeight = 64, SectionWidth = 8, SectionHeight = 8 } }, LoadingSectionWidth = 64, LoadingSectionHeight = 64 };
        SessionResponse data = null;
        new aph().fob(new BulkDataRequest()).foa((reply, change) => data = reply);
        TestHost.RunFramesUntil(() => data != null);
        ConfigData.Current = data.Config;
        CurrencyList.Current = data.Currencies;
        ChestList.Current = data.Chests;
        SeasonPass.Current = data.Season;
        Maintenance.Current = data.Downtime;
        MapViewManager.ResetInstance();
        PlayerState.Current = Login();
    }

    private static PlayerState Login()
    {
        PlayerState player = null;
        PlayerState.Current = PlayerState.Current ?? new PlayerState { coy = "p1" };
        PlayerState.Current.crp(0, received => player = PlayerState.Current);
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
