// Stand-in for the game's server: listens on the loopback address, answers every command of the
// client's protocol and pushes the ids whose state changed to the signed-in connections.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using Mineria.Network;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace GameServer
{
    public sealed partial class Server
    {
        private readonly World world;
        private readonly string address;
        private readonly WebSocketServer listener;
        private readonly Dictionary<int, Type[]> commands = new Dictionary<int, Type[]>();
        private readonly List<Session> sessions = new List<Session>();
        private readonly Timer clock;
        private long lastArmyId;

        /// <summary>
        /// Learns each command's id and its request and reply types from the client's command
        /// classes, then starts listening.
        /// </summary>
        public Server(World world, int port)
        {
            this.world = world;
            address = "ws://127.0.0.1:" + port + "/";
            foreach (Type type in typeof(CommandBase<,>).Assembly.GetTypes())
            {
                for (Type step = type; step != null && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null; step = step.BaseType)
                {
                    if (step.IsGenericType && step.GetGenericTypeDefinition() == typeof(CommandBase<,>))
                    {
                        int id = (int)step.GetProperty("Id").GetValue(Activator.CreateInstance(type));
                        commands[id] = step.GetGenericArguments();
                        break;
                    }
                }
            }
            listener = new WebSocketServer(IPAddress.Loopback, port);
            listener.Log.Output = (data, file) => { };
            listener.AddWebSocketService<Session>("/", () => new Session(this));
            listener.Start();
            clock = new Timer(state => Push(Tick()), null, 500, 500);
        }

        public void Stop()
        {
            clock.Dispose();
            listener.Stop();
        }

        private string Answer(Session session, string text)
        {
            Envelope message = Envelope.Read(text);
            Type[] types;
            if (!commands.TryGetValue(message.Id, out types))
            {
                Console.WriteLine("{0} {1}: no such command", message.Id, message.Name);
                return null;
            }
            object request = DataSerializer.FromNode(message.Payload, types[0]);
            object response = Activator.CreateInstance(types[1]);
            int[] changed;
            lock (world)
            {
                // A session is listed at its first message, not in OnOpen: the package hands a message that
                // arrives while OnOpen runs to delegate BeginInvoke, which .NET lacks.
                if (!sessions.Contains(session))
                {
                    sessions.Add(session);
                }
                session.Key = message.Key;
                changed = Reply(message.Id, request, response);
            }
            Envelope reply = new Envelope { Id = message.Id, Name = message.Name, Seq = message.Seq, Payload = DataSerializer.ToNode(response) };
            Console.WriteLine("{0} {1} {2} -> {3}", message.Id, message.Name, message.Payload == null ? "null" : message.Payload.ToJsonString(), reply.Payload.ToJsonString());
            new Thread(() => Push(changed)).Start();
            return reply.Write();
        }

        private int[] Tick()
        {
            lock (world)
            {
                return Advance();
            }
        }

        private void Push(int[] ids)
        {
            lock (world)
            {
                foreach (int id in ids)
                {
                    string text = new Envelope { Id = id }.Write();
                    foreach (Session session in sessions.FindAll(each => each.Key != null && each.Key == world.Account.DeviceKey))
                    {
                        session.Deliver(text);
                    }
                    Console.WriteLine("push {0}", id);
                }
            }
        }

        private sealed class Session : WebSocketBehavior
        {
            private readonly Server server;
            public string Key;

            public Session(Server server)
            {
                this.server = server;
            }

            public void Deliver(string text)
            {
                Send(text);
            }

            protected override void OnClose(CloseEventArgs e)
            {
                lock (server.world)
                {
                    server.sessions.Remove(this);
                }
            }

            protected override void OnMessage(MessageEventArgs e)
            {
                string reply = server.Answer(this, e.Data);
                if (reply != null)
                {
                    Send(reply);
                }
            }
        }
    }
}
