using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.Network;
using Mineria.Utils;
using ServiceHub.Model;
using UnityEngine;
using Xunit;

/// <summary>
/// Items used against the server stand-in.
/// </summary>
[Collection("Engine frame loop")]
public class ItemsTests
{
    [Fact]
    public void UsingAnItemSpendsItOnTheServerAndMoreThanHeldIsRefused()
    {
        if (DialogHelper.GetRootObject() == null)
            DialogHelper.SetRootObject(new GameObject("UI Root", typeof(UIRoot)));
        int port = FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            PropertyChange.kky("items-test", new[] { "ws://127.0.0.1:" + port + "/" });
            PropertyChange.pgx("items-test");
            UpdateManager.BeginInvoke(() => { });
            // The stand-in's city holds three speed-ups (item 1003).
            PlayerState.Current = new PlayerState { coy = "p1" };
            PlayerState.Current.cpm.Add(new Item { Type = 1003, Amount = 3 });

            PlayerState before = PlayerState.Current;
            Item.UseItem(before, 1003, 2);
            RunFramesUntil(() => PlayerState.Current != before);
            Assert.Equal(1, before.omg(1003));
            Assert.Equal(1, PlayerState.Current.omg(1003));

            // The server refuses more than the city holds, and the count stays.
            before = PlayerState.Current;
            Item.UseItem(before, 1003, 2);
            RunFramesUntil(() => Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2)) != null);
            MessageBox2 refused = (MessageBox2)Mineria.GUI.UIDialog.GetFirstDialogOfType(typeof(MessageBox2));
            Assert.Equal(ast.jnc(ServerErrorCode.ERROR_BAG_NOT_ENOUGH_AMOUNT), refused.DialogObject.GetChild<UILabel>("Message").text);
            Assert.Same(before, PlayerState.Current);
            Assert.Equal(1, PlayerState.Current.omg(1003));
            refused.CloseDialog();
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void AStoreProductShowsTheStoresPriceUnlessThePlayerPaysOutsideTheStore()
    {
        PlayerState.Current = new PlayerState();
        StoreProduct product = new StoreProduct { ProductId = "test.gems", DisplayPriceKey = "price_key" };
        Assert.Equal("price_key", product.IAPPrice);
        AppStore.Store.Products["test.gems"] = "{\"productId\":\"test.gems\",\"currency\":\"EUR\",\"price\":\"4.99\",\"formattedPrice\":\"4,99 EUR\"}";
        Assert.Equal("4,99 EUR", product.IAPPrice);
        PlayerState.Current.IsPayPalEnabled = true;
        Assert.Equal("price_key", product.IAPPrice);
    }

    private static void RunFramesUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 500 && !done(); frame++)
        {
            UnityEngine.Engine.Tick(1f / 30f);
            Thread.Sleep(10);
        }
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }
}
