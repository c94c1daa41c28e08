// The first commit names the network types without a using directive in many files.
global using Mineria.Network;
using System.Text.Json.Nodes;

namespace Mineria.Network
{
    /// <summary>
    /// A command of the game's protocol: Send sends the request under the command's id on the current
    /// connection, and the reply reaches the callback set with SetCallback on the main thread (null if the
    /// command failed). By default a command is resent when its connection drops before the reply
    /// (SetAutoRetry turns that off) and it blocks the screen while pending (SetBlocking turns that off).
    /// </summary>
    public class CommandBase<TRequest, TResponse> : IPendingCommand
    {
        public delegate void Callback(TResponse response, PropertyChange connection);

        private readonly int id;
        private readonly string name;
        private bool autoRetry = true;
        private bool blocking = true;
        private TRequest request;
        private Callback callback;

        public CommandBase(int id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public int Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return name; }
        }

        public void SetAutoRetry(bool autoRetry)
        {
            this.autoRetry = autoRetry;
        }

        public void SetBlocking(bool blocking)
        {
            this.blocking = blocking;
        }

        public CommandBase<TRequest, TResponse> Send(TRequest request)
        {
            this.request = request;
            PropertyChange.GetCurrent().Send(this);
            return this;
        }

        public void SetCallback(Callback callback)
        {
            this.callback = callback;
        }

        public Callback GetCallback()
        {
            return callback;
        }

        object IPendingCommand.Request
        {
            get { return request; }
        }

        bool IPendingCommand.AutoRetry
        {
            get { return autoRetry; }
        }

        bool IPendingCommand.Blocking
        {
            get { return blocking; }
        }

        void IPendingCommand.Complete(JsonNode payload, PropertyChange connection)
        {
            if (callback != null)
            {
                callback((TResponse)DataSerializer.FromNode(payload, typeof(TResponse)), connection);
            }
        }
    }
}
