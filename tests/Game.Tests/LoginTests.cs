using System;
using System.Collections.Generic;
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
/// LoginManager's chain against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class LoginTests
{
    /// <summary>The chains a test started: disposed when it ends, so that none goes on in the next test.</summary>
    private static readonly List<LoginManager> Managers = new List<LoginManager>();

    /// <summary>The server stand-in that Run started (a test may start it again).</summary>
    private static GameServer.Server server;

    [Fact]
    public void WholeLoginCreatesTheAccountAndStoresEveryTable()
    {
        Run(world => { }, (world, port) =>
        {
            Assert.Equal(false, Login(true));
            Assert.Equal("p1", PlayerState.Current.PlayerId);
            Assert.Equal(world.Account.DeviceKey, ClientSettings.DeviceKey);
            Assert.Equal("k1", Continent.Current.Code);
            Assert.Equal("ws://127.0.0.1:" + port + "/", PlayerPrefs.GetString(MessageFactory.LookupString(1648953133) + "k1"));
            string[] versions = { GiftTable.Current.Version, ChestList.Current.ljp, SeasonPass.Current.fgd, CurrencyList.Current.eeu, EventSchedule.Current.mfn, RewardTable.Current.lhf, PlayerStats.Current.dcv, MatchHistory.Current.itc, FriendList.Current.jck, NotificationList.Current.chq, GuildData.Current.gml, Leaderboard.Current.knk, ConfigData.Current.ServerUrl, Promotions.Current.dfs, DailyDeals.Current.ket, WeeklyDeals.Current.kfd, TournamentData.Current.iyk, Banners.Current.fcy, Maintenance.Current.ghh, Rankings.Current.kxo, SeasonData.Current.goz, Mailbox.Current.hzt, BundleOffer.Current.Version };
            Assert.All(versions, version => Assert.Equal(world.TableVersion, version));
        });
    }

    [Fact]
    public void SecondStartLogsTheSamePlayerIn()
    {
        string devices = Path.Combine(Path.GetTempPath(), "login-test-devices-" + Guid.NewGuid().ToString("N") + ".json");
        TextWriter output = Console.Out;
        StringWriter log = new StringWriter();
        try
        {
            Run(world => world.LoadDevices(devices), (world, port) =>
            {
                Assert.Equal(false, Login(true));
                // Both start again: the server with its world anew and the devices its file kept, the game knowing no
                // player; the splash takes the path that the device's flag implies.
                server.Stop();
                server = GameServer.Program.Start(port, devices);
                PlayerState.Current = null;
                Console.SetOut(TextWriter.Synchronized(log));
                Mineria.GUI.SceneManager.Load(new ServiceHub.Scene.SplashScene());
                TestHost.RunFramesUntil(() => Mineria.GUI.SceneManager.CurrentScene is ServiceHub.Scene.MainScene);
                Assert.Equal("p1", PlayerState.Current.PlayerId);
                Assert.Contains("\n102 ", "\n" + log);
                Assert.DoesNotContain("\n103 ", "\n" + log);
            });
        }
        finally
        {
            Console.SetOut(output);
            File.Delete(devices);
        }
    }

    [Fact]
    public void TheAccountPanelsGenerateButtonAsksForACodeFirst()
    {
        int port = TestHost.FreePort();
        GameServer.Server gameServer = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            TestHost.Click(TestHost.EnterMainScene(scene, port).GetChild("Account"));
            GameObject host = ((ServiceHub.GUI.Dialog.FullScreenDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ServiceHub.GUI.Dialog.FullScreenDialog))).DialogObject;
            TestHost.Click(host.GetChild(MessageFactory.LookupString(1648887209) + "(Clone)", MessageFactory.LookupString(1648918057), MessageFactory.LookupString(1648886523), MessageFactory.LookupString(1648887046)));
            Assert.NotNull(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)));
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            MapViewManager.ResetInstance();
            gameServer.Stop();
        }
    }

    [Fact]
    public void MaintenanceShowsTheNoticeAndStopsTheChain()
    {
        Run(world => world.Continent.MaintenanceInSeconds = -60, (world, port) =>
        {
            bool? result = null;
            Start(true, value => result = value);
            TestHost.RunFramesUntil(() => Find("MaintenanceNotice") != null);
            Assert.NotNull(Find("MaintenanceNotice"));
            TestHost.RunFramesUntil(() => result != null, 30);
            Assert.Null(result);
            Assert.Null(world.Account.Device);
        });
    }

    [Fact]
    public void WithoutAServerTheSplashMessageShows()
    {
        WithPrefs(() =>
        {
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", "ws://127.0.0.1:" + TestHost.FreePort() + "/");
            UpdateManager.BeginInvoke(() => { });
            Start(false, value => { });
            TestHost.RunFramesUntil(() => Find("MessageBox") != null);
            Assert.NotNull(Find("MessageBox"));
        });
    }

    /// <summary>
    /// Starts the server stand-in on a free port with world.json as changed, points the client at it and
    /// runs the test as WithPrefs does.
    /// </summary>
    private static void Run(Action<GameServer.World> change, Action<GameServer.World, int> test)
    {
        GameServer.World world = GameServer.World.Load(Path.Combine(AppContext.BaseDirectory, "world.json"));
        int port = TestHost.FreePort();
        world.TableVersion = "v" + port;
        change(world);
        server = new GameServer.Server(world, port);
        try
        {
            WithPrefs(() =>
            {
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "ws://127.0.0.1:" + port + "/");
                UpdateManager.BeginInvoke(() => { });
                test(world, port);
            });
        }
        finally
        {
            PropertyChange.SetKeepOpen(false);
            server.Stop();
            // The next test starts when the connections to this server are closed.
            foreach (string name in new[] { MessageFactory.LookupString(1648953147), world.Continent.Name })
            {
                PropertyChange.SetCurrent(name);
                TestHost.RunFramesUntil(() => PropertyChange.GetCurrent().GetState() == WebSocketSharp.WebSocketState.Closed);
            }
        }
    }

    /// <summary>
    /// Runs the test with PlayerPrefs of its own and no player known; it fails on any exception that a
    /// frame caught and logged.
    /// </summary>
    private static void WithPrefs(Action test)
    {
        string prefs = Path.Combine(Path.GetTempPath(), "login-test-" + Guid.NewGuid().ToString("N") + ".json");
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", prefs);
        // A map that an earlier test made would update on frames with no player known.
        MapViewManager.ResetInstance();
        PlayerState.Current = null;
        ClearScreen();
        TextWriter error = Console.Error;
        StringWriter logged = new StringWriter();
        Console.SetError(TextWriter.Synchronized(logged));
        try
        {
            test();
            Assert.DoesNotContain("Exception:", logged.ToString());
        }
        finally
        {
            Console.SetError(error);
            Managers.ForEach(manager => manager.Dispose());
            Managers.Clear();
            // The scene the chain went on to (the splash, then the main scene) goes with the test.
            if (Mineria.GUI.SceneManager.CurrentScene != null)
                Mineria.GUI.SceneManager.CurrentScene.Dispose();
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", null);
            Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
            File.Delete(prefs);
        }
    }

    /// <summary>
    /// Runs a whole login and returns what the session handlers got: true for a known player's login.
    /// </summary>
    private static bool? Login(bool createAccount)
    {
        bool? result = null;
        Start(createAccount, value => result = value);
        TestHost.RunFramesUntil(() => result != null);
        // A new account's data is asked for again 0.1 s later, on the connection in use then.
        TestHost.RunFramesUntil(() => false, 10);
        return result;
    }

    private static void Start(bool createAccount, Callback<bool> handler)
    {
        LoginManager manager = new LoginManager();
        Managers.Add(manager);
        manager.AddSessionHandler(handler);
        manager.BeginLogin(createAccount);
    }

    private static void ClearScreen()
    {
        if (DialogHelper.GetRootObject() == null)
        {
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        }
        foreach (Transform shown in DialogHelper.GetRootObject().transform.Cast<Transform>().ToArray())
        {
            UnityEngine.Object.DestroyImmediate(shown.gameObject);
        }
    }

    private static GameObject Find(string name)
    {
        return DialogHelper.GetRootObject().GetComponentsInChildren<Transform>(true).Select(each => each.gameObject).FirstOrDefault(each => each.name.StartsWith(name));
    }
}
