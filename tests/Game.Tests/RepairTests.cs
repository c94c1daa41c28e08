using System;
using System.Linq;
using Xunit;

/// <summary>
/// Tests in one xUnit collection run one at a time, never in parallel, so they can share the engine
/// frame loop and static state such as PlayerState.Current.
/// </summary>
[Collection("Engine frame loop")]
public class RepairTests
{
    [Fact]
    public void TheDamagedTowerOffersItsRepairWhichSpendsItsCostAndTheServerRestoresTheTowerWhenItsTimeEnds()
    {
        int port = TestHost.FreePort();
        // The world is loaded here rather than through Program.Start so the test can edit it
        // before the server takes it.
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        // Little damage: a repair of a second.
        world.City.Buildings.Find(each => each.Id == 10).Health = 990;
        GameServer.Server server = new GameServer.Server(world, port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            TestHost.EnterMainScene(scene, port);
            // The tower's view loads its repair button while the game data's health is above the tower's.
            Func<bool> offered = () => DialogHelper.GetRootObject().transform.Find("City/Building10").gameObject.GetComponentsInChildren<Mineria.GUI.UIPrefabLoader>().Any(loader => loader.LoadedObject != null);
            Assert.True(offered());
            SlotInfo city = PlayerState.Current.MainCity;
            Building tower = city.Buildings.First(each => each.BuildingId == 10);
            long crystal = city.Crystal;
            Cost cost = tower.GetHealCost();

            tower.TryRepairDefense(PlayerState.Current, ServerClock.GetNow(), true);
            Assert.True(tower.IsHealing);
            // Crystal is checked right after the call, so the client must spend it at once, before
            // any server reply.
            Assert.Equal(crystal - cost.costMetal, city.Crystal);
            // The server spent the same and restores the tower when the repair's time ends, as the client does.
            TestHost.RunFramesUntil(() => { Building held = TestHost.Login().MainCity.Buildings.First(each => each.BuildingId == 10); return held.State == 1 && held.Health == 1000f; });
            PlayerState state = TestHost.Login();
            Assert.Equal(city.Crystal, state.MainCity.Crystal);
            Assert.Equal(1000f, state.MainCity.Buildings.First(each => each.BuildingId == 10).Health);
            // The client tower must also return to state 1 and drop its button. Both may settle on
            // a later frame than the server.
            TestHost.RunFramesUntil(() => tower.State == 1 && !offered());
            Assert.Equal(1000f, tower.Health);
            Assert.False(offered());
        }
        finally
        {
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            // Resetting the map view keeps the next test in the collection from starting inside
            // this test's scene.
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void ThePurchasePromptsYesBuysTheRepairsShortfallAndTheRepairRuns()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("repair-buy-test", port);
            TestHost.StartCity();
            SlotInfo city = PlayerState.Current.MainCity;
            Building wall = city.Buildings.First(each => each.BuildingId == 11);
            // The price is rounded up to whole gems; a shortfall costing 12.2 gems charges 13.
            long gems = PlayerState.Current.Gem, price = (long)Math.Ceiling(wall.GetHealCost().GetShortfallGemCost(city));

            wall.TryRepairDefense(PlayerState.Current, ServerClock.GetNow(), true);
            // The city lacks the resources, so the repair opens the purchase prompt rather than
            // starting.
            TestHost.Click(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(GoldPurchaseDialog)).DialogObject.GetChild("Yes"));
            Assert.True(wall.IsHealing);
            Assert.Equal(gems - price, PlayerState.Current.Gem);
            // The server sold the same shortfall and runs the repair.
            TestHost.RunFramesUntil(() => TestHost.Login().Gem == gems - price);
            // State 2 is the repairing state, against 1 for a building that is not repairing.
            Assert.Equal(2, TestHost.Login().MainCity.Buildings.First(each => each.BuildingId == 11).State);
        }
        finally
        {
            server.Stop();
            Mineria.GUI.UIDialog.CloseAll();
        }
    }

    [Fact]
    public void ARepairBeyondTheResourcesOpensThePurchasePromptAndOneForGemsRestoresTheWallAtOnce()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("repair-gems-test", port);
            TestHost.StartCity();
            SlotInfo city = PlayerState.Current.MainCity;
            Building wall = city.Buildings.First(each => each.BuildingId == 11);
            long crystal = city.Crystal, gems = PlayerState.Current.Gem;

            wall.TryRepairDefense(PlayerState.Current, ServerClock.GetNow(), true);
            Assert.NotNull(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(GoldPurchaseDialog)));
            // Opening the prompt spends nothing: the wall stays in state 1 and keeps its crystal.
            Assert.Equal(1, wall.State);
            Assert.Equal(crystal, city.Crystal);
            // The price is read before the heal, while the wall is still damaged and the cost
            // still applies.
            long price = (long)Math.Ceiling(wall.GetHealCost().GetGemCost(city));
            wall.HealWithGems(PlayerState.Current, ServerClock.GetNow());
            // 2000 is the wall's full health, reached without any waiting time.
            Assert.Equal(2000f, wall.Health);
            Assert.Equal(gems - price, PlayerState.Current.Gem);
            // The server took the same gems and resources and holds the wall whole.
            TestHost.RunFramesUntil(() => TestHost.Login().Gem == PlayerState.Current.Gem);
            PlayerState state = TestHost.Login();
            Assert.Equal(PlayerState.Current.Gem, state.Gem);
            Assert.Equal(city.Crystal, state.MainCity.Crystal);
            Assert.Equal(2000f, state.MainCity.Buildings.First(each => each.BuildingId == 11).Health);
        }
        finally
        {
            server.Stop();
            Mineria.GUI.UIDialog.CloseAll();
        }
    }
}
