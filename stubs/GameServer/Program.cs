// Stand-in for the game's server: the program that runs it. Its port is the setting
// GAME_SERVER_PORT (default 7870); its world is world.json beside it. The accounts' devices and keys are kept
// from one start to the next in the file GAME_SERVER_DEVICES names (default GameServerDevices-PORT.json in the
// user's folder).
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public const int DefaultPort = 7870;

        public static Server Start(int port, string devices = null)
        {
            World world = World.Load(Path.Combine(AppContext.BaseDirectory, "world.json"));
            if (devices != null)
            {
                world.LoadDevices(devices);
            }
            return new Server(world, port);
        }

        public static void Main()
        {
            string setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            int port = string.IsNullOrEmpty(setting) ? DefaultPort : int.Parse(setting);
            string devices = Environment.GetEnvironmentVariable("GAME_SERVER_DEVICES");
            Server server = Start(port, string.IsNullOrEmpty(devices) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GameServerDevices-" + port + ".json") : devices);
            Console.WriteLine("game server stand-in on 127.0.0.1:{0}", port);
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
        }
    }
}
