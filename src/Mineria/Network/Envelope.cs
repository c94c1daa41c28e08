using System.Text.Json.Nodes;

namespace Mineria.Network
{
    /// <summary>
    /// One message on the socket, as JSON {id, name, seq, key, payload}: a command carries its id and
    /// name, the sequence number its reply repeats, and the device key the connection signed in with;
    /// a push from the server carries its id and seq 0.
    /// </summary>
    public sealed class Envelope
    {
        public int Id;
        public string Name;
        public int Seq;
        public string Key;
        public JsonNode Payload;

        public string Write()
        {
            return new JsonObject { ["id"] = Id, ["name"] = Name, ["seq"] = Seq, ["key"] = Key, ["payload"] = Payload }.ToJsonString();
        }

        public static Envelope Read(string text)
        {
            JsonObject message = JsonNode.Parse(text).AsObject();
            JsonNode payload = message["payload"];
            message.Remove("payload");
            return new Envelope { Id = (int)message["id"], Name = (string)message["name"], Seq = (int)message["seq"], Key = (string)message["key"], Payload = payload };
        }
    }
}
