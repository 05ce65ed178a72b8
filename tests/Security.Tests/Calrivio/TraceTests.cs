/*
 * Tests CTraceModule's HTML log file and its socket listener, each inside a WorkDir. WriteLog
 * creates a module, writes one trace and one error line through the static TRACE, pauses, releases
 * the module and returns the log read from the application user path. The socket test accepts the
 * module's outgoing connection and reads its length-prefixed frames.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using calrivio;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class TraceTests
    {
        private static string WriteLog(string name, string line)
        {
            var module = new CTraceModule();
            Assert.True(module.Create(name));
            TRACE.TraceLn(line);
            TRACE.ErrorLn("error " + line);
            // A fixed 200 ms pause comes between writing and Release.
            Thread.Sleep(200);
            module.Release();
            return File.ReadAllText(Api.GetApplicationUserPath() + name);
        }

        [Fact]
        public void TraceWritesHtmlLogInUserPath()
        {
            using (new WorkDir())
            {
                string html = WriteLog("t.html", "first line");
                Assert.StartsWith("<html>", html);
                Assert.Contains("first line</font><br>", html);
                // The error line gets its own font colour tag.
                Assert.Contains("<font color=\"#FF8000\">", html);
                Assert.EndsWith("</html>", html);
            }
        }

        /// <summary>
        /// Three runs with the same name: the newest log holds run three, the previous one becomes
        /// oldr.html and the one before that backup_log_1.html.
        /// </summary>
        [Fact]
        public void EachStartKeepsTheOldLogAndRotatesBackups()
        {
            using (new WorkDir())
            {
                WriteLog("r.html", "run one");
                WriteLog("r.html", "run two");
                string now = WriteLog("r.html", "run three");
                string dir = Api.GetApplicationUserPath();
                Assert.Contains("run three", now);
                Assert.Contains("run two", File.ReadAllText(dir + "oldr.html"));
                Assert.Contains("run one", File.ReadAllText(dir + "backup_log_1.html"));
            }
        }

        /// <summary>
        /// The module connects out to this listener; each frame is a 2-byte little-endian length, a
        /// level byte, then len - 1 bytes of UTF-8 text.
        /// </summary>
        [Fact]
        public void SocketListenerStreamsFramesToPeer()
        {
            using (new WorkDir())
            {
                var peer = new TcpListener(IPAddress.Loopback, 0);
                peer.Start();
                var module = new CTraceModule();
                module.Create("s.html");
                module.AddSocketTraceListener("127.0.0.1", (ushort)((IPEndPoint)peer.LocalEndpoint).Port);
                using (var client = peer.AcceptTcpClient())
                {
                    // TraceLn is below the level that is sent over the socket, so its text must
                    // not appear in any frame read.
                    TRACE.TraceLn("below the level");
                    TRACE.DebugLog("over the wire");
                    var stream = client.GetStream();
                    stream.ReadTimeout = 5000;
                    // threads that earlier tests started may still trace: read frames until this one's
                    string line;
                    byte level;
                    do
                    {
                        var head = new byte[3];
                        Assert.Equal(3, stream.Read(head, 0, 3));
                        // len counts the level byte too: a length of 12 leaves 11 bytes of text.
                        int len = head[0] | head[1] << 8;
                        var text = new byte[len - 1];
                        int got = 0;
                        // Read may return fewer bytes than asked, so it loops until the text
                        // buffer is full.
                        while (got < text.Length)
                            got += stream.Read(text, got, text.Length - got);
                        level = head[2];
                        line = Encoding.UTF8.GetString(text);
                        Assert.DoesNotContain("below the level", line);
                    } while (!line.EndsWith(" over the wire"));
                    // The DebugLog line must arrive with the Info level byte.
                    Assert.Equal((byte)EMTraceLevel.Info, level);
                }
                module.Release();
                peer.Stop();
            }
        }
    }
}
