// Stand-in for the game's server: the program that runs it. Its port is the setting
// GAME_SERVER_PORT (default 7870); its world is world.json beside it.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 7870;

        public static Server Start(int port)
        {
            return new Server(World.Load(Path.Combine(AppContext.BaseDirectory, "world.json")), port);
        }

        public static void Main()
        {
            string setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = string.IsNullOrEmpty(setting) ? DefaultPort : int.Parse(setting);
            Server server = Start(port);
            Console.WriteLine("game server stand-in on 127.0.0.1:{0}", port);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }
    }
}
