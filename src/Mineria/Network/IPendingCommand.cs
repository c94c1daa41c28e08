using System.Text.Json.Nodes;

namespace Mineria.Network
{
    /// <summary>
    /// A command waiting on a connection for its reply.
    /// </summary>
    internal interface IPendingCommand
    {
        int Id { get; }
        string Name { get; }
        object Request { get; }
        bool AutoRetry { get; }
        bool Blocking { get; }

        /// <summary>
        /// Runs on the main thread with the reply's payload, or with null when the command failed.
        /// </summary>
        void Complete(JsonNode payload, PropertyChange connection);
    }
}
