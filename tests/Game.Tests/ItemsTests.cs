using System;
using System.Net;
using System.Net.Sockets;
using Mineria.GUI;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// Items used from the player's item list, against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class ItemsTests
{
    [Fact]
    public void UsingAnItemFromTheListSpendsItOnTheServerAndNoneLeftIsRefusedByTheDialog()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("items-test", port);
            // The stand-in's city holds three speed-ups (item 1003, 300 seconds each).
            PlayerStats.Current = new PlayerStats();
            PlayerStats.Current.Info.Add(new ItemData2 { ItemId = 1003, NameKey = "item_1003", Effects = new[] { new ItemAttribute { Id = 0, Value = 6 }, new ItemAttribute { Id = 17, Value = 300 } } });
            PlayerState.Current = new PlayerState { PlayerId = "p1" };
            PlayerState.Current.cpm.Add(new Item { Type = 1003, Amount = 3 });

            // Each use spends one on the server and replaces the state's item list.
            Use();
            Use();
            // After two uses, 3 - 2 = 1 is left.
            Assert.Equal(1, PlayerState.Current.GetItemCount(1003));
            Use();
            Assert.Equal(0, PlayerState.Current.GetItemCount(1003));

            // With none held the dialog refuses by itself: an error box, and nothing is sent.
            ItemListDialog3 list = ItemListDialog3.Open(new RewardKind { Items = new[] { PlayerState.Current.GetItemInfoById(1003) } });
            UICamera.Notify(list.DialogObject.GetComponentInChildren<VirtualizedListView>().transform.GetChild(0).gameObject, "OnClick", null);
            ItemAmountDialog amount = (ItemAmountDialog)UIDialog.GetFirstDialogOfType(typeof(ItemAmountDialog));
            UICamera.Notify(amount.DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject, "OnClick", null);
            MessageBox2 refused = (MessageBox2)UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            Assert.Equal(ServerErrorText.Get(ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT), refused.DialogObject.GetChild<UILabel>("Message").text);
            // After the refusal the amount dialog stays open, so it is closed by hand with the
            // others.
            Assert.False(amount.IsDisposed);
            amount.CloseDialog();
            list.CloseDialog();
            refused.CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void BuyingInTheShopSpendsGoldOnTheServerAndAnItemTheShopDoesNotSellIsRefused()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("shop-test", port);
            // The stand-in sells item 1001 for 200 gold; item 257, held, is not sold (the others held are of
            // another kind).
            RewardTable.Current = new RewardTable { items = new[] { new ItemDefinition { id = 2, nameKey = "kind_2" } } };
            PlayerStats.Current = new PlayerStats();
            foreach (int other in new[] { 49, 50, 257, 300, 1002, 1003, 1004 })
                PlayerStats.Current.Info.Add(new ItemData2 { ItemId = other, NameKey = "item", Effects = new[] { new ItemAttribute { Id = 0, Value = other == 257 ? 2 : 3 } } });
            PlayerStats.Current.Info.Add(new ItemData2 { ItemId = 1001, NameKey = "item_1001", Effects = new[] { new ItemAttribute { Id = 0, Value = 2 }, new ItemAttribute { Id = 23, Value = 1 }, new ItemAttribute { Id = 11, Value = 200 } } });
            TestHost.TakeState();
            long gold = PlayerState.Current.MainCity.Gold;
            int held = PlayerState.Current.GetItemCount(1001);

            ServiceHub.GUI.Dialog.FullScreenDialog host = ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue();
            ShopDialog2 shop = ShopDialog2.Open(host, null);
            // The first tab opens the kind list in the full-screen host, whose grid the buys go
            // through.
            TestHost.Click(shop.DialogObject.GetChild("ScrollArea", "fullarea").transform.GetChild(0).gameObject);
            Transform grid = host.DialogObject.GetComponentInChildren<VirtualizedListView2>().transform;
            // Row 1 is item 1001. One bought costs 200 gold, and the row's amount label follows
            // the new count.
            Buy(grid.GetChild(1).gameObject);
            Assert.Equal(held + 1, PlayerState.Current.GetItemCount(1001));
            Assert.Equal((held + 1).ToString(), grid.GetChild(1).gameObject.GetChild<UILabel>("Amount").text);
            Assert.Equal(gold - 200, PlayerState.Current.MainCity.Gold);

            // A reply with a new state replaces the item list, so a refused buy must leave the
            // same list object.
            System.Collections.Generic.List<Item> before = PlayerState.Current.cpm;
            // Row 0 is item 257, which is held but not sold, so the server refuses it.
            Buy(grid.GetChild(0).gameObject);
            MessageBox2 refused = (MessageBox2)UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            Assert.Equal(ServerErrorText.Get(ServerErrorCode.ERROR_PAYMENT_INVALID_ITEM), refused.DialogObject.GetChild<UILabel>("Message").text);
            Assert.Same(before, PlayerState.Current.cpm);
        }
        finally
        {
            UIDialog.CloseAll();
            server.Stop();
        }
    }

    /// <summary>
    /// Taps the item's badge in the shop's list and the buy button of the dialog it opens, and waits for
    /// the server's answer: the player's state read again, or an error box.
    /// </summary>
    private static void Buy(GameObject badge)
    {
        // A new state from the server replaces the list, so either a changed reference or an error
        // box ends the wait; the caller checks which one happened.
        System.Collections.Generic.List<Item> before = PlayerState.Current.cpm;
        TestHost.Click(badge);
        // The badge tap opens the offer dialog, and its first button buys.
        DialogType offer = (DialogType)UIDialog.GetFirstDialogOfType(typeof(DialogType));
        TestHost.Click(offer.DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject);
        TestHost.RunFramesUntil(() => PlayerState.Current.cpm != before || UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) != null);
    }

    [Fact]
    public void AChestOpenedFromTheRewardDialogGivesItsResourcesOnTheServerAndNoneLeftShowsTheNotice()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("chest-test", port);
            // The stand-in's city holds one chest (item 49) worth 1000 crystal.
            PlayerState.Current = TestHost.Login();
            long crystal = PlayerState.Current.MainCity.Crystal;
            ItemSelectDialog chests = ItemSelectDialog.CreateItemSelectDialog(new Rect(0f, 0f, 300f, 200f));
            GameObject chestTab = chests.DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject;
            TestHost.Click(chestTab);
            TestHost.Click(UIDialog.GetFirstDialogOfType(typeof(ItemPickerPopup)).DialogObject.GetChild("Item0"));
            // Each check logs in again to read the server's crystal, not the client's copy; one
            // chest adds 1000.
            TestHost.RunFramesUntil(() => TestHost.Login().MainCity.Crystal == crystal + 1000);
            Assert.Equal(crystal + 1000, TestHost.Login().MainCity.Crystal);
            Assert.Equal(0, PlayerState.Current.GetItemCount(49));
            // With no chest left, the tab shows the notice at once, with no wait for the server.
            TestHost.Click(chestTab);
            MessageBox2 notice = (MessageBox2)UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            Assert.Equal("_REWARDCHEST_EXCEPTION_NOITEM", notice.DialogObject.GetChild<UILabel>("Message").text);
        }
        finally
        {
            UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void AStoreProductShowsTheStoresPriceUnlessThePlayerPaysOutsideTheStore()
    {
        PlayerState.Current = new PlayerState();
        StoreProduct product = new StoreProduct { ProductId = "test.gems", DisplayPriceKey = "price_key" };
        // Until the store knows the product, the price shown is the display key.
        Assert.Equal("price_key", product.IAPPrice);
        AppStore.Store.Products["test.gems"] = "{\"productId\":\"test.gems\",\"currency\":\"EUR\",\"price\":\"4.99\",\"formattedPrice\":\"4,99 EUR\"}";
        // The formatted price from the store's entry is shown, not the separate price and currency
        // fields.
        Assert.Equal("4,99 EUR", product.IAPPrice);
        PlayerState.Current.IsPayPalEnabled = true;
        // A player paying outside the store sees the key again, whatever the store holds.
        Assert.Equal("price_key", product.IAPPrice);
    }

    /// <summary>
    /// Opens the item list with the player's speed-ups, taps the row and the dialog's use button, and
    /// waits for the player's state that the server sends back.
    /// </summary>
    [Fact]
    public void UsingSeveralFromThePickersMenuAsksForAllHeldAndTheServerRefusesMoreThanTheCityHolds()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        // The picker places its menu by the screen point of the badge, through the UI camera.
        GameObject camera = new GameObject("Camera", typeof(UICamera));
        try
        {
            TestHost.Connect("picker-test", port);
            // The stand-in's city holds one crystal item (1001); the player's state, out of date, two.
            PlayerStats.Current = new PlayerStats();
            PlayerStats.Current.Info.Add(new ItemData2 { ItemId = 1001, NameKey = "item_1001", Effects = new[] { new ItemAttribute { Id = 0, Value = 2 }, new ItemAttribute { Id = 19, Value = 1 }, new ItemAttribute { Id = 18, Value = 500 } } });
            PlayerState.Current = new PlayerState { PlayerId = "p1" };
            PlayerState.Current.cpm.Add(new Item { Type = 1001, Amount = 2 });
            PlayerState before = PlayerState.Current;

            // The picker gets a copy of the list, so the state's own list is untouched by it.
            ItemSelectionDialog picker = ItemSelectionDialog.Open(ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue(), new System.Collections.Generic.List<Item>(before.cpm));
            TestHost.Click(picker.DialogObject.GetComponentInChildren<VirtualizedListView2>().transform.GetChild(0).gameObject);
            HintMenu menu = (HintMenu)UIDialog.GetFirstDialogOfType(typeof(HintMenu));
            // The menu's second button asks to use all held, which is 2, one more than the
            // server's city holds.
            TestHost.Click(menu.DialogObject.GetChild("Buttons").transform.GetChild(1).gameObject);
            TestHost.RunFramesUntil(() => UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) != null);
            MessageBox2 refused = (MessageBox2)UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            Assert.Equal(ServerErrorText.Get(ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT), refused.DialogObject.GetChild<UILabel>("Message").text);
            // A refused request leaves the same state object, still out of date at 2.
            Assert.Same(before, PlayerState.Current);
            Assert.Equal(2, before.GetItemCount(1001));
        }
        finally
        {
            UnityEngine.Object.Destroy(camera);
            UIDialog.CloseAll();
            server.Stop();
        }
    }

    [Fact]
    public void TheHudsBoostsListsTheBoostHeldByItsKindAndDropsItOnceUsedUp()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        ServiceHub.Scene.MainScene scene = new ServiceHub.Scene.MainScene();
        GameObject camera = new GameObject("Camera", typeof(UICamera));
        try
        {
            // The stand-in's city holds one boost (1002), named by its kind in the game data's item table.
            TestHost.Click(TestHost.EnterMainScene(scene, port).GetChild("Boosts"));
            Transform grid = UIDialog.GetFirstDialogOfType(typeof(ItemSelectionDialog)).DialogObject.GetComponentInChildren<VirtualizedListView2>().transform;
            // The row is named by kind 4 from the item table, not by the item's own key.
            Assert.Equal("item_kind_4", grid.GetChild(0).gameObject.GetChild<UILabel>("Name").text);
            TestHost.Click(grid.GetChild(0).gameObject);
            TestHost.Click(UIDialog.GetFirstDialogOfType(typeof(HintMenu)).DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject);
            // Once the boost is used up, the server's state drops it and the grid empties.
            TestHost.RunFramesUntil(() => grid.childCount == 0);
            Assert.Equal(0, grid.childCount);
        }
        finally
        {
            UnityEngine.Object.Destroy(camera);
            UIDialog.CloseAll();
            scene.Dispose();
            MapViewManager.ResetInstance();
            server.Stop();
        }
    }

    [Fact]
    public void ATalentsBonusNamesTheTalentsItsNextLevelNeedsOnlyWhileTheyAreUnmet()
    {
        // The shared root is made only if none exists yet.
        if (DialogHelper.GetRootObject() == null)
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        Maintenance heroTables = null;
        GuildData bonusKinds = null;
        try
        {
            // The stand-in's talent 2 needs talent 0 at level 1.
            GameServer.World world = GameServer.World.Load(System.IO.Path.Combine(AppContext.BaseDirectory, "world.json"));
            // The global tables are saved and put back in finally, so later tests keep theirs.
            heroTables = Maintenance.Current;
            bonusKinds = GuildData.Current;
            Maintenance.Current = world.HeroTables;
            GuildData.Current = world.BonusKinds;
            TalentNode first = new TalentNode { TalentIndex = 0 }, locked = new TalentNode { TalentIndex = 2 };
            PlayerState.Current = new PlayerState { MainHero = new Hero { Units = new[] { first, new TalentNode { TalentIndex = 1 }, locked } } };
            // This is the text the tooltip adds for an unmet requirement.
            string needs = MessageFactory.LookupString(1648924808);

            BonusDialog tooltip = BonusDialog.Open(new Rect(0f, 0f, 10f, 10f), locked, 0);
            Assert.Contains(needs, tooltip.DialogObject.GetChild<UILabel>("Content").text);
            tooltip.CloseDialog();
            // Talent 0 at level 1 meets the need, so a tooltip opened afresh must leave the text
            // out.
            first.Level = 1;
            tooltip = BonusDialog.Open(new Rect(0f, 0f, 10f, 10f), locked, 0);
            Assert.DoesNotContain(needs, tooltip.DialogObject.GetChild<UILabel>("Content").text);
        }
        finally
        {
            Maintenance.Current = heroTables;
            GuildData.Current = bonusKinds;
            UIDialog.CloseAll();
        }
    }

    [Fact]
    public void TheGoldShopShowsAProductAtTheStoresPriceAndItStaysUnbought()
    {
        if (DialogHelper.GetRootObject() == null)
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        try
        {
            // The player has 200 gems and a city whose gold the label below follows.
            PlayerState.Current = new PlayerState { Gem = 200, MainCity = new SlotInfo() };
            MatchHistory.Current = new MatchHistory { itd = new[] { new StoreProduct { ProductId = "gems.small", NameKey = "gems" } } };
            ShopDialog shop = ShopDialog.Show(ServiceHub.GUI.Dialog.FullScreenDialog.ShowBlue());
            GameObject button = shop.DialogObject.GetChild("ScrollArea", "fullarea").transform.GetChild(0).gameObject;
            Assert.Equal("4,99 EUR", button.GetChild<UILabel>("Price").text);

            TestHost.Click(button);
            MessageBox2 refused = (MessageBox2)UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            // The product stays unbought: the server refuses the payment, and the gems label stays
            // at 200.
            Assert.Equal(ServerErrorText.Get(ServerErrorCode.ERROR_PAYMENT_INVALID), refused.DialogObject.GetChild<UILabel>("Message").text);
            Assert.Equal("200", shop.DialogObject.GetChild<UILabel>("currency area/currency_button/label").text);

            // The gold label follows the city's gold without the shop being reopened.
            PlayerState.Current.MainCity.Gold = 900;
            Assert.Equal("900", shop.DialogObject.GetChild<UILabel>("currency area/gold_button/label").text);
        }
        finally
        {
            UIDialog.CloseAll();
        }
    }

    [Fact]
    public void AnItemAppliedToAnUnownedCityFromItsMapActionIsSpentOnTheServer()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("apply-test", port);
            // The stand-in's city holds one item 1004 (attribute 28); the cell 7,2 is a city without a lord.
            BundleOffer.Current = new BundleOffer { Continents = new[] { new Continent { Code = "k1", ContinentWidth = 64, ContinentHeight = 64, SectionWidth = 8, SectionHeight = 8 } } };
            PlayerStats.Current = new PlayerStats();
            PlayerStats.Current.Info.Add(new ItemData2 { ItemId = 1004, NameKey = "item_1004", Effects = new[] { new ItemAttribute { Id = 0, Value = 2 }, new ItemAttribute { Id = 28, Value = 1 } } });
            PlayerState before = new PlayerState { PlayerId = "p1", MainCity = new SlotInfo { ContinentID = "k1" } };
            before.cpm.Add(new Item { Type = 1004, Amount = 1 });
            PlayerState.Current = before;
            System.Collections.Generic.List<Item> items = before.cpm;

            // This is the action dialog for that cell; its first child is the apply action.
            MapActionDialog actions = MapActionDialog.Show(new ServiceHub.Model.Journey.MapEntity(MapCell.Create(1, 7, 2, 1, "k1")), 0);
            GameObject apply = actions.DialogObject.transform.GetChild(0).gameObject;
            Assert.True(apply.activeSelf);
            TestHost.Click(apply);
            ItemPickerPopup picker = (ItemPickerPopup)UIDialog.GetFirstDialogOfType(typeof(ItemPickerPopup));
            TestHost.Click(picker.DialogObject.GetChild("Item0"));
            // The wait ends when the item list is replaced. Both the state held before and the
            // current one must then read 0.
            TestHost.RunFramesUntil(() => PlayerState.Current.cpm != items);
            Assert.True(actions.IsDisposed);
            Assert.Equal(0, before.GetItemCount(1004));
            Assert.Equal(0, PlayerState.Current.GetItemCount(1004));
        }
        finally
        {
            UIDialog.CloseAll();
            server.Stop();
        }
    }

    /// <summary>
    /// Uses one 1003 through the list and amount dialogs, then waits for the server's new state.
    /// The amount dialog must close on sending.
    /// </summary>
    private static void Use()
    {
        System.Collections.Generic.List<Item> before = PlayerState.Current.cpm;
        ItemListDialog3 list = ItemListDialog3.Open(new RewardKind { Items = new[] { PlayerState.Current.GetItemInfoById(1003) } });
        UICamera.Notify(list.DialogObject.GetComponentInChildren<VirtualizedListView>().transform.GetChild(0).gameObject, "OnClick", null);
        ItemAmountDialog amount = (ItemAmountDialog)UIDialog.GetFirstDialogOfType(typeof(ItemAmountDialog));
        UICamera.Notify(amount.DialogObject.GetChild("Buttons").transform.GetChild(0).gameObject, "OnClick", null);
        Assert.True(amount.IsDisposed);
        list.CloseDialog();
        // A replaced list means the server's reply has arrived.
        TestHost.RunFramesUntil(() => PlayerState.Current.cpm != before);
        Assert.NotSame(before, PlayerState.Current.cpm);
    }

}
