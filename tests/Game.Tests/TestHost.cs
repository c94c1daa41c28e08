using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.Network;
using Mineria.Utils;
using UnityEngine;

/// <summary>
/// What the tests share: a free loopback port for a server stand-in, the client pointed at it, the login's player, the
/// player's state as the program takes it,
/// the city entered with the world file's game data, frames run until a condition holds, and a click.
/// </summary>
public static class TestHost
{
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Points the client at the server stand-in on the port, under the continent name, with a UI root for dialogs.</summary>
    public static void Connect(string name, int port)
    {
        if (DialogHelper.GetRootObject() == null)
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        PropertyChange.Register(name, new[] { "ws://127.0.0.1:" + port + "/" });
        PropertyChange.SetCurrent(name);
        // Replies are delivered through UpdateManager, whose frame hook is made here, on the test's thread.
        UpdateManager.BeginInvoke(() => { });
    }

    /// <summary>The player's state as the server stand-in sends it at login.</summary>
    public static PlayerState Login()
    {
        PlayerState player = null;
        new LoginCommand().Send(new MoveRequest { PlayerId = "p1" }).SetCallback((reply, connection) => player = reply.Player);
        RunFramesUntil(() => player != null);
        return player;
    }

    /// <summary>A new player's state, taken from the server stand-in as the program takes it (PlayerState.RefreshState); it is Current.</summary>
    public static PlayerState TakeState()
    {
        bool? received = null;
        PlayerState.Current = new PlayerState { PlayerId = "p1" };
        PlayerState.Current.RefreshState(0, done => received = done);
        RunFramesUntil(() => received != null);
        Xunit.Assert.True(received);
        return PlayerState.Current;
    }

    /// <summary>The game data from the world file, the player from the server; the research building.</summary>
    public static Building StartCity()
    {
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        ChestList.Current = world.Chests;
        ConfigData.Current = new ConfigData();
        PlayerStats.Current = world.Stats;
        NotificationList.Current = world.Research;
        GuildData.Current = world.BonusKinds;
        PlayerState.Current = Login();
        return System.Linq.Enumerable.First(PlayerState.Current.MainCity.Buildings, building => building.BuildingTypeId == 10);
    }

    public static void RunFramesUntil(Func<bool> done, int frames = 500)
    {
        for (int frame = 0; frame < frames && !done(); frame++)
        {
            Engine.Tick(1f / 30f);
            Thread.Sleep(10);
        }
    }

    public static void Click(GameObject go)
    {
        UICamera.Notify(go, "OnClick", null);
    }

    /// <summary>The main scene loaded as the splash leaves it (the server's game data, the login's player); its HUD.</summary>
    public static GameObject EnterMainScene(ServiceHub.Scene.MainScene scene, int port)
    {
        Connect("k1", port);
        SessionResponse data = null;
        new GameDataCommand().Send(new BulkDataRequest()).SetCallback((reply, change) => data = reply);
        RunFramesUntil(() => data != null);
        CurrencyList.Current = data.Currencies;
        ChestList.Current = data.Chests;
        NotificationList.Current = data.Notices;
        ConfigData.Current = data.Config;
        SeasonPass.Current = data.Season;
        RewardTable.Current = data.Rewards;
        PlayerStats.Current = data.Stats;
        BundleOffer.Current = new BundleOffer { Continents = new[] { new Continent { Code = "k1", Number = 1, ContinentWidth = 64, ContinentHeight = 64, SectionWidth = 8, SectionHeight = 8 } }, LoadingSectionWidth = 64, LoadingSectionHeight = 64 };
        PlayerState.Current = Login();
        scene._Load();
        return DialogHelper.GetRootObject().GetChild("MainHUD(Clone)");
    }
}
