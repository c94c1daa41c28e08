using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.Network;
using Mineria.Utils;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one after another. These share static state such as
/// PlayerState.Current and the open dialogs, so they must not overlap.
/// </summary>
[Collection("Engine frame loop")]
public class CityTests
{
    [Fact]
    public void AnUpgradeThroughBuildingSpendsItsCostAndTheServerRaisesTheLevel()
    {
        // A port of its own, so this test's server cannot answer another test's client.
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            SlotInfo city = EnterCity("city-test", port);
            Building mine = city.Buildings.First(each => each.BuildingId == 1);
            long crystal = city.Crystal;
            Cost cost = mine.NextLevelInfo.Cost;

            mine.TryBuildOrUpgrade(PlayerState.Current, ServerClock.GetNow(), false);
            Assert.True(mine.IsUpgrading);
            // The client charges costMetal to Crystal at once, before the server has answered.
            Assert.Equal(crystal - cost.costMetal, city.Crystal);
            // The server spent the same and runs the timer; finished for gems, its level rises.
            TestHost.RunFramesUntil(() => { PlayerState state = TestHost.Login(); return state.MainCity.Crystal == city.Crystal && state.MainCity.Buildings.First(each => each.BuildingId == 1).State == 0; });
            mine.SpeedUpUpgradeWithGems(PlayerState.Current, ServerClock.GetNow());
            // The gems finish the upgrade locally at once; the server's level follows some frames
            // later.
            Assert.Equal(4, mine.Level);
            TestHost.RunFramesUntil(() => TestHost.Login().MainCity.Buildings.First(each => each.BuildingId == 1).Level == 4);
            Assert.Equal(4, TestHost.Login().MainCity.Buildings.First(each => each.BuildingId == 1).Level);
        }
        finally
        {
            server.Stop();
            Mineria.GUI.UIDialog.CloseAll();
        }
    }

    [Fact]
    public void AnUpgradeBeyondTheResourcesGoesAheadOnceThePromptsYesBuysTheShortfall()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            SlotInfo city = EnterCity("city-short-test", port);
            city.Buildings.First(each => each.BuildingId == 1).TryBuildOrUpgrade(PlayerState.Current, ServerClock.GetNow(), false);
            Building mill = city.Buildings.First(each => each.BuildingId == 2);
            // The price is taken before the attempt and rounded up to whole gems: a shortfall
            // worth 12.3 gems costs 13.
            long mithril = city.Mithril, gems = PlayerState.Current.Gem, price = (long)Math.Ceiling(mill.NextLevelInfo.Cost.GetShortfallGemCost(city));
            // Precondition: the mill cannot be paid for from stock, so the attempt has to prompt.
            Assert.True(mithril < mill.NextLevelInfo.Cost.costMineral);

            mill.TryBuildOrUpgrade(PlayerState.Current, ServerClock.GetNow(), false);
            // Without the resources, the attempt only opens the purchase prompt.
            Assert.False(mill.IsUpgrading);
            TestHost.Click(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(GoldPurchaseDialog)).DialogObject.GetChild("Yes"));
            Assert.True(mill.IsUpgrading);
            Assert.Equal(gems - price, PlayerState.Current.Gem);
            // Exactly the shortfall is bought, so the upgrade takes the mithril down to zero.
            Assert.Equal(0, city.Mithril);
            // The server sold the same shortfall for the same gems and runs the mill's upgrade.
            TestHost.RunFramesUntil(() => TestHost.Login().Gem == gems - price);
            PlayerState state = TestHost.Login();
            Assert.Equal(gems - price, state.Gem);
            Assert.Equal(0, state.MainCity.Mithril);
            Assert.Equal(0, state.MainCity.Buildings.First(each => each.BuildingId == 2).State);
        }
        finally
        {
            server.Stop();
            Mineria.GUI.UIDialog.CloseAll();
        }
    }

    [Fact]
    public void ACampTrainingBeyondTheResourcesGoesAheadThroughThePromptsYesWithTheSoldiersPicked()
    {
        int port = TestHost.FreePort();
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        // Set before the server is built on this world, so the city starts with 100 crystal.
        world.City.Crystal = 100;
        GameServer.Server server = new GameServer.Server(world, port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            TestHost.EnterMainScene(scene, port);
            long gems = PlayerState.Current.Gem;
            TestHost.Click(DialogHelper.GetRootObject().GetChild("City", "Building8"));
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(TroopSelector)) != null);
            for (int i = 0; i < 50; i++)
                TestHost.Click(DialogHelper.GetRootObject().GetChild("TroopSelector(Clone)", "Troop2"));
            TestHost.Click(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(TroopTrainingDialog)).DialogObject.GetChild("Options", "BtnStartTrain"));
            // The prompt quotes the camp's own cost, which the camp then charges: 50 soldiers at 5 crystal, 150 short.
            TestHost.Click(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(GoldPurchaseDialog)).DialogObject.GetChild("Yes"));
            // The city's count of type 2 reaches 70 with the 50 picked.
            Assert.Equal(70, PlayerState.Current.MainCity.Troops.First(each => each.Type == 2).Amount);
            // The 150 crystal short cost 15 gems.
            Assert.Equal(gems - 15, PlayerState.Current.Gem);
            TestHost.RunFramesUntil(() => TestHost.Login().Gem == gems - 15);
            PlayerState state = TestHost.Login();
            // The 100 in stock and the 150 bought all went on the 250 the soldiers cost.
            Assert.Equal(0, state.MainCity.Crystal);
            Assert.Equal(70, state.MainCity.Troops.First(each => each.Type == 2).Amount);
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            // Clears the map view singleton so the next scene does not find this one's.
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void AWalkerSentToTheTrainingBarracksWorksThere()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            SlotInfo city = EnterCity("city-walker-test", port);
            CurrencyList.Current = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json")).Troops;
            Building barracks = city.Buildings.First(each => each.BuildingId == 6);
            Assert.True(city.BeginTroopRecruitment(barracks, new[] { new ServiceHub.Model.Troop { Type = 0, Amount = 30 } }));
            // Sends the queued recruitment request now instead of on the batcher's own schedule.
            RequestBatcher.GetInstance().FlushBatch();

            // The barracks stands at the city's edge: the walker reaches its cell and works there, again and again.
            WorkTaskControl walker = new WorkTaskControl(city, city.Buildings.First(each => each.BuildingTypeId == 0), barracks, false);
            TestHost.RunFramesUntil(() => walker.UpdateState() && walker.Action == UnitAction.Attack);
            Assert.Equal(UnitAction.Attack, walker.Action);
            // UpdateState still reports true after the first attack, because the walker keeps
            // working at the barracks.
            Assert.True(walker.UpdateState());
        }
        finally
        {
            server.Stop();
            Mineria.GUI.UIDialog.CloseAll();
        }
    }

    [Fact]
    public void ASpeedUpItemUsedOnAnUpgradeIsSpentAndTakesItsTimeOffOnTheServerToo()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            SlotInfo city = EnterCity("city-speedup-test", port);
            PlayerStats.Current.Info.Add(new ItemData2 { ItemId = 1003, Effects = new[] { new ItemAttribute { Id = 17, Value = 300 } } });
            Building mine = city.Buildings.First(each => each.BuildingId == 1);
            mine.TryBuildOrUpgrade(PlayerState.Current, ServerClock.GetNow(), false);

            mine.ReduceUpgradeTime(PlayerState.Current, 1003, 1, ServerClock.GetNow());
            // The 300 seconds outrun the upgrade's 80: the server finishes it now, and the item stays spent.
            TestHost.RunFramesUntil(() => TestHost.Login().MainCity.Buildings.First(each => each.BuildingId == 1).Level == 4);
            PlayerState state = TestHost.Login();
            Assert.Equal(4, state.MainCity.Buildings.First(each => each.BuildingId == 1).Level);
            // With one item used, two remain on the server.
            Assert.Equal(2, state.cpm.First(item => item.Type == 1003).Amount);
        }
        finally
        {
            server.Stop();
            Mineria.GUI.UIDialog.CloseAll();
        }
    }

    [Fact]
    public void AnOpenResearchTreeFollowsItsResearchAfterTheRefreshAPush700Asks()
    {
        int port = TestHost.FreePort();
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        GameServer.Server server = new GameServer.Server(world, port);
        try
        {
            TestHost.Connect("city-refresh-test", port);
            Building lab = TestHost.StartCity();
            BuildingState technology = PlayerState.Current.Technologies[0];
            TechnologyTreeDialog tree = TechnologyTreeDialog.Open(null, NotificationList.Current.PrimaryTechTree, lab);
            // Notify delivers OnClick straight to the object, as a click through the UI camera
            // would.
            UICamera.Notify(tree.DialogObject.GetChild(MessageFactory.LookupString(1648894722), MessageFactory.LookupString(1648886767), MessageFactory.LookupString(1648938401), MessageFactory.LookupString(1648947449), MessageFactory.LookupString(1648892845)), "OnClick", null);

            // The refresh a push 700 asks for keeps the city (the mini map's key for its home arrow), the hero, the lab
            // and the technology the tree holds.
            SlotInfo city = PlayerState.Current.MainCity;
            Hero hero = PlayerState.Current.MainHero;
            // The mail badge follows a mail that the refresh brings.
            NotificationBadgeModel badge = new NotificationBadgeModel(PlayerState.Current);
            // shown starts at unread, so if no change event fires the count stays put and the
            // assert below fails.
            int unread = badge.MailCount, shown = unread;
            badge.PropertyChanged += (sender, e) => shown = badge.MailCount;
            // Added after the server is running, so only the refresh can bring this mail.
            world.Mail.Add(new GameServer.Mail { Id = 2, From = "p2", To = "p1", Title = "Again", Text = "News.", Sent = DateTime.UtcNow });
            bool received = false;
            PlayerState.Current.RefreshState(700, done => received = done);
            TestHost.RunFramesUntil(() => received);
            // Same instance: the refresh must update the state in place rather than replace these
            // objects.
            Assert.Same(city, PlayerState.Current.MainCity);
            Assert.Same(hero, PlayerState.Current.MainHero);
            Assert.Equal(unread + 1, shown);
            badge.Dispose();
            Assert.Same(lab, PlayerState.Current.MainCity.FindBuilding(10));
            // The server's tick finishes the research and the refresh brings the level: the node and the finish prompt show it.
            TestHost.RunFramesUntil(() => ServerClock.GetNow() > technology.UpgradeReady.AddSeconds(1), 3000);
            received = false;
            PlayerState.Current.RefreshState(700, done => received = done);
            TestHost.RunFramesUntil(() => received);
            Assert.Equal("1/2", tree.DialogObject.GetComponentsInChildren<UILabel>().First(label => label.name == "Level").text);
            Assert.NotNull(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)));
        }
        finally
        {
            server.Stop();
            Mineria.GUI.UIDialog.CloseAll();
        }
    }

    /// <summary>Connects, takes the stand-in world's item and stat tables and logs in; the player's main city.</summary>
    private static SlotInfo EnterCity(string name, int port)
    {
        TestHost.Connect(name, port);
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        ChestList.Current = world.Chests;
        PlayerStats.Current = world.Stats;
        PlayerState.Current = TestHost.Login();
        return PlayerState.Current.MainCity;
    }
}
