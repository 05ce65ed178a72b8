/*
 * Drives a calrivio connection manager against a local echo peer and a bare TcpListener, and also
 * feeds packer output back through LZOExPacker by hand. Handler records each callback's name, the
 * received payloads, the bytes reported sent, the last error code and the managed thread IDs it
 * ran on. Pump calls DispatchNetwork in a loop until a condition holds or ten seconds pass.
 * WithTrace runs each networked body inside a WorkDir with a CTraceModule around it. Frames and
 * Text build the byte payloads that are sent and compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using calrivio;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class ConnectionTests
    {
        /// <summary>
        /// Collects what the connection reports so assertions can run after Pump returns; the
        /// thread set lets a test check that all callbacks ran on the dispatching thread.
        /// </summary>
        private class Handler : IConnectionEventHandler
        {
            public readonly List<string> Events = new List<string>();
            public readonly List<byte[]> Recv = new List<byte[]>();
            public readonly HashSet<int> Threads = new HashSet<int>();
            /// <summary>
            /// Running total of nLen over all send-finish callbacks, compared with the number of
            /// bytes queued for sending.
            /// </summary>
            public int Sent;
            /// <summary>
            /// Holds only the most recent error code; an earlier one is overwritten.
            /// </summary>
            public EMNetErrorCode Error;

            /// <summary>
            /// Shared by every callback, so each one logs both its name and the thread it ran on.
            /// </summary>
            private void Seen(string e)
            {
                Threads.Add(Thread.CurrentThread.ManagedThreadId);
                Events.Add(e);
            }

            public void OnConnected(IConnection conn) { Seen("connected"); }
            public void OnClose(IConnection conn) { Seen("close"); }
            public void OnError(IConnection conn, EMNetErrorCode error, string strErr) { Error = error; Seen("error"); }
            public void OnRecv(IConnection conn, byte[] data) { Recv.Add(data); Seen("recv"); }
            public void OnSendFinish(IConnection conn, int nLen) { Sent += nLen; Seen("sent"); }
            public void SetLastRecvTime(int nTick) { }
        }

        /// <summary>
        /// Keeps calling DispatchNetwork with 5 ms sleeps until done returns true or a ten-second
        /// deadline passes; the final assert turns a timeout into a test failure instead of a
        /// silent return.
        /// </summary>
        private static void Pump(IConnectionManager manager, Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                manager.DispatchNetwork();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>
        /// The trace module is created after WorkDir is entered and released before it is disposed,
        /// even when body throws.
        /// </summary>
        private static void WithTrace(Action body)
        {
            using (new WorkDir())
            {
                var trace = new CTraceModule();
                trace.Create("net.html");
                try { body(); }
                finally { trace.Release(); }
            }
        }

        /// <summary>
        /// Wraps each payload in a CPacketSend, runs the packer once over the list and returns the
        /// packed stream; the assert checks that Pack's return value equals the number of bytes
        /// written.
        /// </summary>
        private static byte[] Frames(SimplePacker packer, params byte[][] packets)
        {
            var list = packets.Select(p => new CPacketSend(p)).ToList();
            var stream = new MemoryStream();
            var sending = new List<CPacketSend>();
            int n = packer.Pack(ref list, ref stream, ref sending);
            Assert.Equal((int)stream.Length, n);
            return stream.ToArray();
        }

        /// <summary>
        /// Repeats s the given number of times and UTF-8 encodes it: Text("tail", 2) gives the 8
        /// bytes of "tailtail". Large repeat counts give highly repetitive data that compresses
        /// well.
        /// </summary>
        private static byte[] Text(string s, int times)
        {
            return Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat(s, times)));
        }

        [Fact]
        public void PacketsThroughEachPackerComeBackIntact()
        {
            using (var peer = new StubServer(name: "echo_peer.py"))
            WithTrace(() =>
            {
                IConnectionManager manager = CConnectionManager.Create();
                var handler = new Handler();
                IConnection conn = manager.NewConnection(handler);
                // Connect returning true is not enough; Pump waits until the handler has seen the
                // connected event before anything is sent.
                Assert.True(conn.Connect("127.0.0.1", peer.Port));
                Pump(manager, () => handler.Events.Contains("connected"));

                byte[] plain = Text("plain ", 3);
                byte[] zipped = Text("compressed packet ", 300);
                byte[] secret1 = Text("encrypted ", 5);
                byte[] secret2 = Text("rolled key ", 400);
                // a server's large packet: 16383-byte chunks, closed by 0xBADDBADD
                byte[] large = new byte[2 * 16383];
                // A fixed seed makes the bytes repeatable between runs, and random bytes do not
                // shrink under compression.
                new Random(3).NextBytes(large);

                byte[] simple = Frames(new SimplePacker(), plain);
                byte[] lzo = Frames(new LZOPacker(), zipped);
                // The top two bits of the first little-endian ushort mark the frame kind; the
                // LZOPacker frame must have 0x4000 there and 0x8000 clear.
                Assert.Equal(0x4000, BitConverter.ToUInt16(lzo, 0) & 0xC000);
                // 300 copies of an 18-character string are 5400 bytes, so the whole frame must be
                // under 1350 bytes to pass.
                Assert.True(lzo.Length < zipped.Length / 4);

                var list = new List<CPacketSend> { new CPacketSend(secret1), new CPacketSend(secret2) };
                var stream = new MemoryStream();
                var sending = new List<CPacketSend>();
                // The connection's own packer adds 4 bytes over the two payloads: 50 + 4400 bytes
                // in give 4454 out.
                Assert.Equal(secret1.Length + secret2.Length + 4, conn.PackData(ref list, ref stream, ref sending));
                byte[] ex = stream.ToArray();
                // This frame carries 0x8000 in the same two bits.
                Assert.Equal(0x8000, BitConverter.ToUInt16(ex, 0) & 0xC000);
                // Past the 2-byte head, the first 50 bytes must differ from secret1, so the
                // payload was changed before sending.
                Assert.False(ex.Skip(2).Take(secret1.Length).SequenceEqual(secret1));

                // Builds the large packet by hand: two chunks, each after a 2-byte length of
                // 16383, then a 4-byte chunk holding 0xBADDBADD that ends it. Only the 32766 chunk
                // bytes must come back.
                var big = new MemoryStream();
                for (int i = 0; i < 2; i++)
                {
                    big.Write(BitConverter.GetBytes((ushort)16383), 0, 2);
                    big.Write(large, i * 16383, 16383);
                }
                big.Write(BitConverter.GetBytes((ushort)4), 0, 2);
                big.Write(BitConverter.GetBytes(0xBADDBADD), 0, 4);

                int total = 0;
                foreach (byte[] data in new[] { simple, lzo, ex, big.ToArray() })
                {
                    // The length is cast to ushort; the largest buffer here is 2 × (2 + 16383) + 6
                    // = 32776 bytes, well inside the range.
                    Assert.True(conn.SendData(data, (ushort)data.Length));
                    total += data.Length;
                }
                // Waits for five payloads and for the OnSendFinish total to equal the bytes
                // queued, so every send has also completed.
                Pump(manager, () => handler.Recv.Count >= 5 && handler.Sent == total);

                // Each send must come back as its own OnRecv call, in the order the buffers were
                // sent.
                Assert.Equal(plain, handler.Recv[0]);
                Assert.Equal(zipped, handler.Recv[1]);
                Assert.Equal(secret1, handler.Recv[2]);
                Assert.Equal(secret2, handler.Recv[3]);
                Assert.Equal(large, handler.Recv[4]);
                // Every callback must have run on this test thread, the one calling
                // DispatchNetwork.
                Assert.Equal(new[] { Thread.CurrentThread.ManagedThreadId }, handler.Threads);
                conn.Release();
            });
        }

        /// <summary>
        /// Feeds one wire image through LZOExPacker in slices of 1, 3, 7 and 4096 bytes and in one
        /// piece; every slicing must yield the same three packets.
        /// </summary>
        [Fact]
        public void FramesSplitAcrossReadsAreJoined()
        {
            byte[] a = Text("first", 1);
            byte[] b = Text("squeezed ", 50);
            // All zeros and exactly 16383 bytes long, so this chunk is full and the packet goes on
            // into d.
            byte[] c = new byte[16383];
            byte[] d = Text("tail", 2);
            var packed = new MemoryStream();
            foreach (byte[] f in new[] { Frames(new SimplePacker(), a), Frames(new LZOPacker(), b) })
                packed.Write(f, 0, f.Length);
            // a continued packet closed by a chunk shorter than 16383 bytes
            foreach (byte[] f in new[] { c, d })
            {
                packed.Write(BitConverter.GetBytes((ushort)f.Length), 0, 2);
                packed.Write(f, 0, f.Length);
            }
            byte[] wire = packed.ToArray();

            // as CConnection reads: each read lands after the bytes the packer kept
            foreach (int step in new[] { 1, 3, 7, 4096, wire.Length })
            {
                // A fresh packer, list and buffer for each slice size, so state from one run
                // cannot reach the next.
                var packer = new LZOExPacker();
                var infoList = new CNetInfoList();
                byte[] buffer = new byte[65536];
                int kept = 0;
                for (int pos = 0; pos < wire.Length; pos += step)
                {
                    int len = Math.Min(step, wire.Length - pos);
                    Array.Copy(wire, pos, buffer, kept, len);
                    // UnPack is told only len, the count of new bytes, and its return value
                    // becomes the offset for the next copy.
                    kept = packer.UnPack(ref buffer, len, infoList);
                }
                var handler = new Handler();
                // PopRecv hands the collected packets to the handler; null is passed for the
                // connection, which Handler never reads.
                infoList.PopRecv(null, handler);
                // Zero bytes kept means the wire ended exactly on a frame boundary with nothing
                // half-read.
                Assert.Equal(0, kept);
                Assert.Equal(3, handler.Recv.Count);
                Assert.Equal(a, handler.Recv[0]);
                Assert.Equal(b, handler.Recv[1]);
                // The two chunks come out joined as one payload of 16383 + 8 bytes.
                Assert.Equal(c.Concat(d), handler.Recv[2]);
            }
        }

        /// <summary>
        /// The peer accepts the connection and closes it at once; the client must then raise close,
        /// report itself not connected and refuse further sends.
        /// </summary>
        [Fact]
        public void ConnectionClosedByThePeerIsNoLongerConnected()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            WithTrace(() =>
            {
                IConnectionManager manager = CConnectionManager.Create();
                var handler = new Handler();
                IConnection conn = manager.NewConnection(handler);
                Assert.True(conn.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
                Pump(manager, () => handler.Events.Contains("connected"));
                // AcceptSocket takes the pending connection and Close drops it from the server
                // side.
                listener.AcceptSocket().Close();
                Pump(manager, () => handler.Events.Contains("close"));
                Assert.False(conn.IsConnected());
                // Sending on the closed connection returns false.
                Assert.False(conn.SendData(new byte[] { 1, 0, 7 }, 3));
                conn.Release();
            });
            listener.Stop();
        }

        /// <summary>
        /// The port comes from a listener stopped straight away, so nothing is listening there when
        /// Connect runs.
        /// </summary>
        [Fact]
        public void ConnectErrorReachesOnError()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            WithTrace(() =>
            {
                IConnectionManager manager = CConnectionManager.Create();
                var handler = new Handler();
                IConnection conn = manager.NewConnection(handler);
                // Connect still returns true; the refusal arrives later through Pump as an event.
                Assert.True(conn.Connect("127.0.0.1", port));
                Pump(manager, () => handler.Events.Count > 0);
                // The error must be the only event: no connected or close callback comes before or
                // after it.
                Assert.Equal(new[] { "error" }, handler.Events);
                Assert.Equal(EMNetErrorCode.NetErrorCode_ConnectError, handler.Error);
                Assert.False(conn.IsConnected());
            });
        }
    }
}
