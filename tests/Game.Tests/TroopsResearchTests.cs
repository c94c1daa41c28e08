using System;
using System.IO;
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
        int port = FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            Connect("talent-test", port);
            Maintenance.Current = GameServer.World.Load(Path.Combine(AppContext.BaseDirectory, "world.json")).HeroTables;
            Hero hero = LogIn();
            int free = hero.PvPPoints;
            // Talent 2 needs talent 0 at level 1: locked until that point is spent.
            Assert.True(hero.Units[2].IsNextLevelLocked);
            if (DialogHelper.GetRootObject() == null)
                DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
            ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowRed();
            awj tree = awj.keb(host, Maintenance.Current.ghk, hero, 1);
            UICamera.Notify(tree.DialogObject.GetChild("Row0", "Talent0"), "OnClick", null);
            RunFramesUntil(() => hero.Units[0].Level == 1);
            Assert.Equal(free - 1, hero.PvPPoints);
            Assert.False(hero.Units[2].IsNextLevelLocked);
            Assert.Equal(1, LogIn().Units[0].Level);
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
        int port = FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            Connect("tier-test", port);
            LogIn();
            if (DialogHelper.GetRootObject() == null)
                DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
            TroopDeployDialog dialog = TroopDeployDialog.Open(new Rect(0f, 0f, 220f, 100f), new[] { new ServiceHub.Model.Troop { Type = 1, Amount = 30 } });
            UICamera.Notify(dialog.DialogObject.GetChild("Buttons").transform.GetChild(1).gameObject, "OnClick", null);
            Assert.Equal(30, PlayerState.Current.omd(1)[0].Amount);
            Assert.Null(PlayerState.Current.omd(0));
            RunFramesUntil(() => { LogIn(); return PlayerState.Current.omd(1) != null; });
            Assert.Equal(30, PlayerState.Current.omd(1)[0].Amount);
            ((MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2))).CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    private static Hero LogIn()
    {
        PlayerState.Current = new PlayerState { coy = "p1" };
        bool received = false;
        PlayerState.Current.crp(0, done => received = done);
        RunFramesUntil(() => received);
        return PlayerState.Current.MainHero;
    }

    private static void Connect(string name, int port)
    {
        PropertyChange.kky(name, new[] { "ws://127.0.0.1:" + port + "/" });
        PropertyChange.pgx(name);
        UpdateManager.BeginInvoke(() => { });
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private static void RunFramesUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 500 && !done(); frame++)
        {
            Engine.Tick(1f / 30f);
            Thread.Sleep(10);
        }
    }
}
