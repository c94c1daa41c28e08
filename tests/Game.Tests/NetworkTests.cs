using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mineria.Network;
using Mineria.Utils;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void ServerRepliesToACommandFromItsRequest()
    {
        int port = FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            Connect("server-test", port);
            long? guarded = null, empty = null;
            // The stand-in's world has 1200 troops at 8,8 of continent k1 and none at 4,5.
            new UnitTable().fob(new GammaRecord { cem = "k1", cen = 8, ceo = 8 }).foa((reply, connection) => guarded = reply.dxd);
            new UnitTable().fob(new GammaRecord { cem = "k1", cen = 4, ceo = 5 }).foa((reply, connection) => empty = reply.dxd);
            RunFramesUntil(() => guarded != null && empty != null);
            Assert.Equal(1200L, guarded);
            Assert.Equal(0L, empty);
        }
        finally
        {
            server.Stop();
        }
    }

    private static void Connect(string name, int port)
    {
        PropertyChange.kky(name, new[] { "ws://127.0.0.1:" + port + "/" });
        PropertyChange.pgx(name);
        // Replies are delivered through UpdateManager, whose frame hook is made here, on the test's thread.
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
            UnityEngine.Engine.Tick(1f / 30f);
            Thread.Sleep(10);
        }
    }
}
