using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.Data;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// The world map and the marches, through the first commit's MapViewManager and dialogs against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class MapTests
{
    [Fact]
    public void MapViewManagerLoadsTheBlockInViewFromTheServer()
    {
        // Each test takes its own free port and server, so tests never share server state.
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            Continent continent = Enter(port);
            MapViewManager.Instance.ViewRect = new Mineria.Data.Rectangle(0, 0, 16, 16);
            // The block loads over several frames, so the test waits until all three cells with a
            // city ID have arrived.
            TestHost.RunFramesUntil(() => MapViewManager.Instance.MapCellsInView.Count(cell => cell.CityID != 0) == 3);
            // The stand-in's continent holds three cities of lords (the player's at 4,5) and one without (7,2).
            MapCell city = MapViewManager.Instance.FindCellAt(continent.GetWorldPosition(new Vector2(4f, 5f)));
            Assert.Equal(1, city.Type);
            Assert.True(city.IsOwnedBy(PlayerState.Current));
            Assert.True(MapViewManager.IsMainCityCell(city));
            // Four type-1 cells: the three with a city ID and the one at 7,2 without.
            Assert.Equal(4, MapViewManager.Instance.MapCellsInView.Count(cell => cell.Type == 1));
        }
        finally
        {
            // Reset in the finally block so the next test does not inherit this view rect or its
            // loaded cells.
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void DraggingTheMainSceneMapLoadsTheNextBlockAndATapOpensTheCell()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            Enter(port);
            scene._Load();
            GameObject map = DialogHelper.GetRootObject().GetComponentsInChildren<Transform>().First(each => each.name == "Map").gameObject;
            TestHost.RunFramesUntil(() => map.transform.childCount >= 5);
            // Cell 40,6 lies in the block of cells 32 to 63, which the first view does not load.
            Assert.Null(Child(map, "Cell 40,6"));
            // A drag to the left by 32 cells moves the view east into the block of cells 32 to 63.
            UICamera.Notify(map, "OnDrag", new Vector2(-64f * 32f, 0f));
            // The block after the drag arrives asynchronously, so the test waits for the cell
            // before reading it.
            TestHost.RunFramesUntil(() => Child(map, "Cell 40,6") != null);
            GameObject resource = Child(map, "Cell 40,6");
            Assert.NotNull(resource);
            MapCell cell = MapViewManager.Instance.MapCellsInView.First(each => each.X == 40);
            Assert.Equal(6, cell.Type);
            Assert.Equal(2000, cell.Resource.Inventory);
            UICamera.Notify(resource, "OnClick", null);
            Mineria.GUI.UIDialog dialog = Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MapCellDialog));
            Assert.NotNull(dialog);
            dialog.CloseDialog();
        }
        finally
        {
            scene.Dispose();
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void TheMiniMapOpensTheRegionMapWithTheContinentsTerrainAndThePlayersLocationAndADragMovesIt()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        GameObject camera = new GameObject("Camera", typeof(UICamera));
        camera.GetComponent<Camera>().orthographic = true;
        try
        {
            Enter(port);
            scene._Load();
            GameObject miniMap = DialogHelper.GetRootObject().GetComponentsInChildren<Transform>().First(each => each.name == "MiniMap").gameObject;
            TestHost.Click(miniMap.GetChild(MessageFactory.LookupString(1648936409)));
            RegionMapDialog dialog = (RegionMapDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(RegionMapDialog));
            // The tiles are asserted only after ccv has arrived from the server, since the tile
            // map is built from it.
            TestHost.RunFramesUntil(() => PlayerState.Current.Continent.ccv != null);
            // The stand-in's regions are 8 cells wide: the player's city (faction 1) stands in region 0,0, none in 3,3.
            GameObject tiles = dialog.GetMapView().UIObject.GetChild("MapMask", "TileMap");
            Assert.Equal("Tile5", tiles.GetChild<UISprite>("Tile 0,0").spriteName);
            Assert.Equal("Tile2", tiles.GetChild<UISprite>("Tile 3,3").spriteName);
            Assert.NotNull(dialog.GetMapView().UIObject.GetChild("MiniMapIcons", "PlayerLocation(Clone)"));
            // The gesture listener hands the drag on the map to the dialog, which moves the map with it.
            float x = dialog.GetMapView().UIObject.transform.localPosition.x;
            // Press, drag and release must come in this order, or the drag is not handed to the
            // dialog.
            UICamera.Notify(tiles, "OnPress", true);
            UICamera.Notify(tiles, "OnDrag", new Vector2(100f, 0f));
            UICamera.Notify(tiles, "OnPress", false);
            // The expected shift is the drag in pixels over pixels per unit: at 100 pixels per
            // unit, a 100-pixel drag moves the map 1 unit. It is compared to 3 decimal places.
            Assert.Equal(x + 100f / ScreenInfo.GetPixelsPerUnit(), dialog.GetMapView().UIObject.transform.localPosition.x, 3);
        }
        finally
        {
            // UnityEngine.Object.Destroy takes effect at the end of a frame. The zero-length tick
            // after the dialogs close and the scene is disposed lets that happen before the map
            // manager is reset and the server stops.
            UnityEngine.Object.Destroy(camera);
            Mineria.GUI.UIDialog.CloseAll();
            scene.Dispose();
            Engine.Tick(0f);
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void ATappedCellIsMarkedAndListedUpToTheMaximum()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        try
        {
            Enter(port);
            // Set to 1 so that the second mark below goes beyond the limit.
            PlayerState.Current.MaxMarks = 1;
            scene._Load();
            GameObject hud = DialogHelper.GetRootObject().GetComponentsInChildren<Transform>().First(each => each.name == "Map").parent.gameObject;
            // Cells are built over frames, so the click waits until cell 9,2 exists.
            TestHost.RunFramesUntil(() => Child(hud.GetChild("Map"), "Cell 9,2") != null);
            TestHost.Click(Child(hud.GetChild("Map"), "Cell 9,2"));
            TestHost.Click(hud.GetChild("Mark"));
            TestHost.Click(hud.GetChild("MiniMap", MessageFactory.LookupString(1648936227)));
            MarkListDialog marks = (MarkListDialog)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MarkListDialog));
            // A mark is listed as its continent code followed by X,Y.
            Assert.Contains(marks.DialogObject.GetComponentsInChildren<UILabel>(), label => label.text == "k1 9,2");
            // A second mark goes beyond MaxMarks and is refused.
            TestHost.Click(hud.GetChild("Mark"));
            // Only the first mark is kept.
            Assert.Single(PlayerState.Current.Marks.Marks);
            Assert.NotNull(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)));
            // A refresh of the player's state (its city's buildings read against the game data) keeps them, as it
            // keeps the favourites, which the device holds too.
            ChestList.Current = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json")).Chests;
            PlayerState.Current.AddFavourite("Neighbour", "2");
            bool received = false;
            PlayerState.Current.RefreshState(0, done => received = done);
            TestHost.RunFramesUntil(() => received);
            Assert.True(received);
            Assert.Single(PlayerState.Current.Marks.Marks);
            Assert.True(PlayerState.Current.IsFavourite("2"));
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

    [Fact]
    public void AGatherMarchLeavesTheCityAndARecallTurnsItHomeWhileAFullQueueIsRefused()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            Enter(port);
            BattleResponsePayload first = Send(new GatherMarchClient(), 6, 5, 100);
            Assert.Null(first.Error);
            Assert.Equal(ArmyState.Marching, first.Army.State);
            Assert.Equal(6, first.Army.Target.X);
            Assert.Equal(100, first.Army.Troops[0].Amount);
            BattleResponsePayload second = Send(new AttackMarchClient(), 9, 2, 50);
            Assert.Null(second.Error);
            // The stand-in's march queue holds two armies.
            Assert.NotNull(Send(new GatherMarchClient(), 6, 5, 10).Error);
            // The march queue lists both; the second's row recalls it.
            PlayerState.Current.Report.PutArmy(first.Army);
            PlayerState.Current.Report.PutArmy(second.Army);
            MarchQueueDialog queue = MarchQueueDialog.Open(PlayerState.Current);
            // The trailing space keeps an army ID from matching a longer ID that starts with the
            // same digits.
            GameObject row = queue.DialogObject.GetComponentsInChildren<UILabel>().First(label => label.text.StartsWith(second.Army.ArmyID + " ")).transform.parent.gameObject;
            UICamera.Notify(row.GetChild("Recall"), "OnClick", null);
            TestHost.RunFramesUntil(() => PlayerState.Current.Report.Armies[1].State == ArmyState.Returning);
            Assert.Equal(ArmyState.Returning, PlayerState.Current.Report.Armies[1].State);
            Assert.Equal(ArmyState.Marching, PlayerState.Current.Report.Armies[0].State);
            queue.CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void ARefreshAfterAReplayStillTakesThePlayersState()
    {
        int port = TestHost.FreePort();
        GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
        // With zero seconds per cell the attack lands at once, so its report can arrive within the
        // 20-frame wait below.
        world.Tables["MarchSecondsPerCell"] = 0;
        // The server is built on this changed world rather than through Program.Start.
        GameServer.Server server = new GameServer.Server(world, port);
        try
        {
            Enter(port);
            ChestList.Current = world.Chests;
            CurrencyList.Current = world.Troops;
            Mineria.GUI.SceneManager.Load(new ServiceHub.Scene.MainScene());
            Send(new AttackMarchClient(), 9, 2, 50);
            // Each frame sends a refresh until one has come and a report is listed, for up to 20
            // frames.
            TestHost.RunFramesUntil(() => Refresh() && PlayerState.Current.Report.Reports.Length > 0, 20);
            // The HUD's Reports, the report's replay: the battle scene takes the main scene's place, then its result brings it back.
            TestHost.Click(DialogHelper.GetRootObject().GetComponentsInChildren<Transform>().First(each => each.name == "Reports").gameObject);
            TestHost.Click(Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ReportDialog)).DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject);
            // The replay runs for many frames before its result dialog appears.
            TestHost.RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(BattleResultDialog)) != null, 3000);
            Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(ServiceHub.GUI.Dialog.FullScreenDialog)).CloseDialog();
            TestHost.RunFramesUntil(() => Mineria.GUI.SceneManager.CurrentScene is ServiceHub.Scene.MainScene);
            Assert.True(Refresh());
        }
        finally
        {
            // The main scene is loaded through SceneManager and held in no local, so whichever
            // scene is current is disposed.
            Mineria.GUI.SceneManager.CurrentScene.Dispose();
            Engine.Tick(0f);
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    /// <summary>A refresh of the player's state, as a push brings it; whether it came.</summary>
    private static bool Refresh()
    {
        bool received = false;
        PlayerState.Current.RefreshState(0, done => received = done);
        TestHost.RunFramesUntil(() => received);
        return received;
    }

    private static BattleResponsePayload Send(CommandBase<BattleRequestPayload, BattleResponsePayload> command, int x, int y, long troops)
    {
        BattleResponsePayload result = null;
        // One troop entry of type 1, level 1; the continent code k1 matches the one set by Enter.
        command.Send(new BattleRequestPayload { ContinentCode = "k1", TargetX = x, TargetY = y, lal = new[] { new Troop { Type = 1, Level = 1, Amount = troops } } }).SetCallback((reply, change) => result = reply);
        TestHost.RunFramesUntil(() => result != null);
        return result;
    }

    [Fact]
    public void AJumpOutsideTheContinentShowsTeleportDialogsMessage()
    {
        // This test does not go through Enter or a scene, so it makes a UI root only if none
        // exists.
        if (DialogHelper.GetRootObject() == null)
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        Continent continent = new Continent { Code = "k1", Number = 1, ContinentWidth = 64, ContinentHeight = 64, SectionWidth = 8, SectionHeight = 8 };
        BundleOffer.Current = new BundleOffer { Continents = new[] { continent }, LoadingSectionWidth = 64, LoadingSectionHeight = 64 };
        TeleportDialog dialog = TeleportDialog.CreateTeleportDialog(continent);
        // X 70 is outside the continent, whose width is 64 cells, so the jump is refused.
        dialog.DialogObject.GetChild<UIInput>("Input_LocationX").value = "70";
        dialog.DialogObject.GetChild<UIInput>("Input_LocationY").value = "3";
        UICamera.Notify(dialog.DialogObject.GetChild("Button_Apply"), "OnClick", null);
        MessageBox2 refused = (MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
        Assert.NotNull(refused);
        Assert.Contains(refused.DialogObject.GetComponentsInChildren<UILabel>(), label => label.text == Localization.Get("S_05_008_003"));
        refused.CloseDialog();
        // X 10 lies inside the continent; Y stays 3.
        dialog.DialogObject.GetChild<UIInput>("Input_LocationX").value = "10";
        UICamera.Notify(dialog.DialogObject.GetChild("Button_Apply"), "OnClick", null);
        Assert.Equal(new Vector2(10f, 3f), ServiceHub.Scene.MainScene.GetWorldPoint());
        dialog.CloseDialog();
    }

    /// <summary>
    /// Connects to the stand-in's continent k1 and sets up what the session reply gives the map.
    /// </summary>
    private static Continent Enter(int port)
    {
        TestHost.Connect("k1", port);
        Continent continent = new Continent { Code = "k1", Number = 1, ContinentWidth = 64, ContinentHeight = 64, SectionWidth = 8, SectionHeight = 8 };
        BundleOffer.Current = new BundleOffer { Continents = new[] { continent }, LoadingSectionWidth = 64, LoadingSectionHeight = 64 };
        // There are 23 entries, one for each object type 0 to 22, each at tier 1; for example,
        // type 6 gets the icon "MiniMap/Icon6".
        SeasonPass.Current = new SeasonPass { ObjectTable = Enumerable.Range(0, 23).Select(type => new[] { new MapObjectData { typeId = type, tier = 1, miniMapIcon = "MiniMap/Icon" + type } }).ToArray() };
        // The main city at 4,5 is the cell that the first test expects to be the player's main
        // city.
        PlayerState.Current = new PlayerState { PlayerId = "p1", lid = 1, Continent = continent, MainCity = new SlotInfo { ID = 1, X = 4, Y = 5, ContinentID = "k1" } };
        // Reset after the session state is set, so that no view from an earlier test remains.
        MapViewManager.ResetInstance();
        return continent;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        // Only direct children are searched, not deeper descendants; the result is null when no
        // child has the name.
        return Enumerable.Range(0, parent.transform.childCount).Select(i => parent.transform.GetChild(i).gameObject).FirstOrDefault(child => child.name == name);
    }

}

