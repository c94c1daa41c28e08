using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

/// <summary>
/// What the tests share: a free loopback port for a server stand-in, frames run until a condition holds, and a click.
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

    public static void RunFramesUntil(Func<bool> done)
    {
        for (int frame = 0; frame < 500 && !done(); frame++)
        {
            Engine.Tick(1f / 30f);
            Thread.Sleep(10);
        }
    }

    public static void Click(GameObject go)
    {
        UICamera.Notify(go, "OnClick", null);
    }
}
