using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using WebSocketSharp;
using WebSocketSharp.Server;
using Mineria.Network;
using Mineria.Utils;
using Xunit;

public class NetworkTests
{
    [Fact]
    public void ServerRepliesToACommandFromItsRequest()
    {
        int port = TestHost.FreePort();
        GameServer.Server server = GameServer.Program.Start(port);
        try
        {
            TestHost.Connect("server-test", port);
            long? guarded = null, empty = null;
            // The stand-in's world has 1200 troops at 8,8 of continent k1 and none at 4,5.
            new UnitTable().Send(new GammaRecord { ContinentCode = "k1", cen = 8, ceo = 8 }).SetCallback((reply, connection) => guarded = reply.Value);
            new UnitTable().Send(new GammaRecord { ContinentCode = "k1", cen = 4, ceo = 5 }).SetCallback((reply, connection) => empty = reply.Value);
            // The two replies can come in either order, so the test waits for both.
            TestHost.RunFramesUntil(() => guarded != null && empty != null);
            Assert.Equal(1200L, guarded);
            Assert.Equal(0L, empty);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void BatcherSendsTheLeadingRunOfOneRequestType()
    {
        int port = TestHost.FreePort();
        WebSocketServer listener = new WebSocketServer(IPAddress.Loopback, port);
        listener.AddWebSocketService<Recorder>("/");
        listener.Start();
        try
        {
            TestHost.Connect("batch-test", port);
            RequestBatcher batcher = RequestBatcher.GetInstance();
            DateTime now = ServerClock.GetNow();
            // Four requests with rising times: a and b share a type, c differs, and d repeats the
            // first type.
            batcher.Enqueue(0, "a", typeof(FirstBatch), now);
            batcher.Enqueue(0, "b", typeof(FirstBatch), now.AddMilliseconds(1));
            batcher.Enqueue(0, "c", typeof(SecondBatch), now.AddMilliseconds(2));
            batcher.Enqueue(0, "d", typeof(FirstBatch), now.AddMilliseconds(3));
            // Each flush sends one leading run of a single type. Because c lies between them, d is
            // not joined to a and b, so three flushes give three batches.
            batcher.FlushBatch();
            batcher.FlushBatch();
            batcher.FlushBatch();
            TestHost.RunFramesUntil(() => Recorder.Count() == 3);
            // Released after the batches arrive, so a later test gets a fresh batcher.
            RequestBatcher.ReleaseInstance();
            // Each record is the request ID, a colon, and the entry labels in order.
            Assert.Equal(new[] { "9001:a,b", "9002:c", "9001:d" }, Recorder.Batches.ToArray());
        }
        finally
        {
            listener.Stop();
        }
    }

    private sealed class FirstBatch : BatchRequest
    {
        public FirstBatch() : base(9001, "first")
        {
        }
    }

    private sealed class SecondBatch : BatchRequest
    {
        public SecondBatch() : base(9002, "second")
        {
        }
    }

    private sealed class Recorder : WebSocketBehavior
    {
        /// <summary>
        /// WebSocketSharp creates a behavior instance for each session, so the record is static. It
        /// is locked because OnMessage runs on the server's thread while the test reads the count.
        /// </summary>
        public static readonly List<string> Batches = new List<string>();

        public static int Count()
        {
            lock (Batches)
            {
                return Batches.Count;
            }
        }

        protected override void OnMessage(MessageEventArgs e)
        {
            Envelope message = Envelope.Read(e.Data);
            BatchPayload batch = (BatchPayload)DataSerializer.FromNode(message.Payload, typeof(BatchPayload));
            lock (Batches)
            {
                Batches.Add(message.Id + ":" + string.Join(",", Array.ConvertAll(batch.Entries, entry => DataSerializer.Deserialize<string>(entry.Label))));
            }
            // An envelope with the same Id and Seq is sent back as the reply to each batch.
            Send(new Envelope { Id = message.Id, Seq = message.Seq }.Write());
        }
    }
}
