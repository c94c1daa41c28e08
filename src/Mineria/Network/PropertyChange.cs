using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mineria.Utils;
using WebSocketSharp;

namespace Mineria.Network
{
    /// <summary>
    /// A named connection to the game's server over a WebSocket. The static side keeps the named
    /// connections and the current one. An instance sends commands, matches each reply to its command
    /// by sequence number and hands a push to a new handler made by the factory registered for its id.
    /// The connection raises two ids itself: -3 when it starts or stops waiting on blocking commands
    /// (IsEnabled tells which), -1 when none of its addresses can be reached.
    /// </summary>
    public sealed class PropertyChange
    {
        /// <summary>
        /// Server-tuned settings: retry limit, poll interval (s), reconnect delay (s), world chat
        /// cooldown (ms).
        /// </summary>
        public static int RetryLimit = 30;
        public static int PollIntervalSeconds = 60;
        public static int ReconnectDelaySeconds = 120;
        public static int WorldChatCooldown = 1000;

        private static readonly Dictionary<string, PropertyChange> connections = new Dictionary<string, PropertyChange>();
        private static PropertyChange current;
        private static bool keepOpen;

        private readonly string name;
        private readonly SortedDictionary<int, IPendingCommand> pending = new SortedDictionary<int, IPendingCommand>();
        private readonly Dictionary<int, Func<IChangeNotifier>> handlers = new Dictionary<int, Func<IChangeNotifier>>();
        private string[] addresses;
        private int addressIndex;
        private int failedAddresses;
        private bool opened;
        private WebSocket socket;
        private string deviceKey;
        private int nextSeq;
        private int blockingCount;

        private PropertyChange(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Registers the named connection with its server addresses, the preferred one first.
        /// </summary>
        public static void Register(string name, string[] addresses)
        {
            lock (connections)
            {
                PropertyChange connection;
                if (!connections.TryGetValue(name, out connection))
                {
                    connections[name] = connection = new PropertyChange(name);
                }
                connection.addresses = addresses;
                connection.addressIndex = 0;
            }
        }

        /// <summary>
        /// Makes the named connection the one that commands go out on.
        /// </summary>
        public static void SetCurrent(string name)
        {
            lock (connections)
            {
                current = connections[name];
            }
        }

        public static PropertyChange GetCurrent()
        {
            return current;
        }

        /// <summary>
        /// While set, a connection that drops is opened again at once, so that pushes keep coming.
        /// </summary>
        public static void SetKeepOpen(bool keepOpen)
        {
            PropertyChange.keepOpen = keepOpen;
        }

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// The address in use.
        /// </summary>
        public string GetAddress()
        {
            return addresses[addressIndex];
        }

        public WebSocketState GetState()
        {
            WebSocket open = socket;
            return open == null ? WebSocketState.Closed : open.ReadyState;
        }

        public bool IsEnabled()
        {
            return blockingCount > 0;
        }

        public void RegisterHandler(int id, Func<IChangeNotifier> factory)
        {
            lock (handlers)
            {
                handlers[id] = factory;
            }
        }

        /// <summary>
        /// Signs the connection in: every later message carries the device key.
        /// </summary>
        public void SetDeviceKey(string deviceKey)
        {
            this.deviceKey = deviceKey;
        }

        internal void Send(IPendingCommand command)
        {
            bool startsBlocking;
            lock (pending)
            {
                int seq = ++nextSeq;
                pending.Add(seq, command);
                startsBlocking = command.Blocking && blockingCount++ == 0;
                if (opened)
                {
                    socket.Send(Write(seq, command));
                }
                else if (socket == null)
                {
                    Connect();
                }
            }
            if (startsBlocking)
            {
                Raise(-3);
            }
        }

        private string Write(int seq, IPendingCommand command)
        {
            return new Envelope { Id = command.Id, Name = command.Name, Seq = seq, Key = deviceKey, Payload = DataSerializer.ToNode(command.Request) }.Write();
        }

        private void Connect()
        {
            WebSocket created = new WebSocket(GetAddress());
            created.Log.Output = (data, file) => { };
            created.OnOpen += (sender, e) => OnOpen(created);
            created.OnMessage += (sender, e) => OnMessage(e.Data);
            created.OnClose += (sender, e) => OnClose(created);
            socket = created;
            // The package's ConnectAsync rests on delegate BeginInvoke, which .NET lacks.
            Task.Run(() => created.Connect());
        }

        /// <summary>
        /// The waiting commands go out on the next frame, not inside the package's open event: the package
        /// hands a message that comes in while it still opens a socket (at either end) to delegate
        /// BeginInvoke, which .NET lacks, and drops the socket.
        /// </summary>
        private void OnOpen(WebSocket created)
        {
            UpdateManager.BeginInvoke(() =>
            {
                lock (pending)
                {
                    if (created != socket)
                    {
                        return;
                    }
                    opened = true;
                    failedAddresses = 0;
                    foreach (KeyValuePair<int, IPendingCommand> entry in pending)
                    {
                        created.Send(Write(entry.Key, entry.Value));
                    }
                }
            });
        }

        private void OnMessage(string text)
        {
            Envelope message = Envelope.Read(text);
            if (message.Seq == 0)
            {
                Raise(message.Id);
                return;
            }
            IPendingCommand command;
            lock (pending)
            {
                if (!pending.Remove(message.Seq, out command))
                {
                    return;
                }
            }
            Complete(new[] { command }, message.Payload);
        }

        /// <summary>
        /// Commands that may not be resent fail at once. A connection that never opened tries the next
        /// address, and fails every command and raises -1 once all of them have failed; one that was
        /// open opens again while commands wait or SetKeepOpen holds it open.
        /// </summary>
        private void OnClose(WebSocket closed)
        {
            List<IPendingCommand> failed = new List<IPendingCommand>();
            bool unreachable = false;
            lock (pending)
            {
                if (closed != socket)
                {
                    return;
                }
                socket = null;
                if (!opened)
                {
                    addressIndex = (addressIndex + 1) % addresses.Length;
                    unreachable = ++failedAddresses >= addresses.Length;
                }
                opened = false;
                foreach (KeyValuePair<int, IPendingCommand> entry in new List<KeyValuePair<int, IPendingCommand>>(pending))
                {
                    if (unreachable || !entry.Value.AutoRetry)
                    {
                        pending.Remove(entry.Key);
                        failed.Add(entry.Value);
                    }
                }
                if (unreachable)
                {
                    failedAddresses = 0;
                }
                else if (pending.Count > 0 || keepOpen)
                {
                    Connect();
                }
            }
            Complete(failed, null);
            if (unreachable)
            {
                Raise(-1);
            }
        }

        private void Complete(IList<IPendingCommand> commands, System.Text.Json.Nodes.JsonNode payload)
        {
            bool stopsBlocking = false;
            lock (pending)
            {
                foreach (IPendingCommand command in commands)
                {
                    stopsBlocking |= command.Blocking && --blockingCount == 0;
                    UpdateManager.BeginInvoke(() => command.Complete(payload, this));
                }
            }
            if (stopsBlocking)
            {
                Raise(-3);
            }
        }

        private void Raise(int id)
        {
            Func<IChangeNotifier> factory;
            lock (handlers)
            {
                if (!handlers.TryGetValue(id, out factory))
                {
                    return;
                }
            }
            UpdateManager.BeginInvoke(() => factory().Notify(this));
        }
    }
}
