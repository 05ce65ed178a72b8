/*
 * Runs a Python script from stubs/server under python3 as a child process for one test, passing
 * port 0 and reading the port it actually bound from the first line it prints. Url, Get and Set
 * then talk to that port over plain HTTP. RepoRoot locates the script by walking up from the test
 * binaries to the folder that holds Security.sln. Dispose kills the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace Security.Tests
{
    /// <summary>
    /// Starts stubs/server/server.py (or another script there, such as echo_peer.py) on a free
    /// port for one test and stops it afterwards.
    /// </summary>
    public sealed class StubServer : IDisposable
    {
        private readonly Process m_process;

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port + "/";

        public static string RepoRoot
        {
            get
            {
                // Starts at the test binaries' folder and climbs one parent per loop, so the tests
                // must run from somewhere below the folder holding Security.sln.
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "Security.sln")))
                    dir = Path.GetDirectoryName(dir.TrimEnd('/', '\\'));
                return dir;
            }
        }

        public StubServer(string root = null, string name = "server.py")
        {
            string script = Path.Combine(RepoRoot, "stubs", "server", name);
            // With no root the script gets only --port 0; a root is quoted and passed as --root.
            var info = new ProcessStartInfo("python3", "\"" + script + "\" --port 0" + (root == null ? "" : " --root \"" + root + "\""))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            m_process = Process.Start(info);
            m_process.ErrorDataReceived += (s, e) => { };
            // Standard error is read asynchronously and discarded, so the child is not blocked on
            // a full error pipe while only standard output is read.
            m_process.BeginErrorReadLine();
            // Blocks until the script prints its first line; a null there means standard output
            // ended before any line, so the script did not come up.
            string line = m_process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("stand-in server did not start");
            // The port is the text after the last space of that first line: a line ending in "
            // 54321" gives 54321, and a line with no number there makes int.Parse throw.
            Port = int.Parse(line.Substring(line.LastIndexOf(' ') + 1));
        }

        public string Get(string path)
        {
            using (var client = new WebClient { Encoding = System.Text.Encoding.UTF8 })
                return client.DownloadString(Url + path.TrimStart('/'));
        }

        /// <summary>
        /// Posts to the stand-in's _stub/set, which changes its answers (appsetting fields, token
        /// lifetimes, the anti-addiction answer).
        /// </summary>
        public void Set(string json)
        {
            using (var client = new WebClient())
                client.UploadString(Url + "_stub/set", json);
        }

        public void Dispose()
        {
            // Kill throws InvalidOperationException when the process has already exited, and that
            // case is ignored so Dispose still releases the handle.
            try { m_process.Kill(); } catch (InvalidOperationException) { }
            m_process.Dispose();
        }
    }
}
