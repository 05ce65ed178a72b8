using System;
using System.IO;
using System.Threading;
using calrivio;
using calrivio.Common;
using calrivio.FileSystem;
using calrivio.UpdateEngine;

namespace Updater
{
    /// <summary>
    /// The game's part for calrivio's update engine, as a console program:
    ///   Updater SCHEME_URL [WORK_DIR]   updates WORK_DIR (default: the current folder) from the
    ///                                    update server whose scheme file SCHEME_URL names;
    ///   Updater pack SOURCE SITE        copies an update folder to SITE, made into packages.
    /// </summary>
    public static class Program
    {
        private static readonly TextWriter s_screen = Console.Out;

        public static int Main(string[] args)
        {
            // The library's trace lines go to its log file only.
            Console.SetOut(TextWriter.Null);
            if (args.Length == 3 && args[0] == "pack")
            {
                new TRACE();
                Pack(Path.GetFullPath(args[1]), Path.GetFullPath(args[2]));
                return 0;
            }
            if (args.Length < 1 || args.Length > 2)
            {
                s_screen.WriteLine("usage: Updater SCHEME_URL [WORK_DIR] | Updater pack SOURCE SITE");
                return 2;
            }
            if (args.Length == 2)
            {
                Directory.CreateDirectory(args[1]);
                Directory.SetCurrentDirectory(args[1]);
            }
            return Update(args[0]);
        }

        /// <summary>
        /// Does what the game does: points the engine at the server's scheme, starts it and pumps
        /// it every frame, printing its messages and progress, until the update is done or an
        /// error stops it. The engine's own log goes to log/updatelog.html, not to the screen.
        /// </summary>
        private static int Update(string schemeUrl)
        {
            Singleton<GameIni>.Instance.SetString("AndroidUpdateScheme", schemeUrl);

            CGlobalBoot boot = new CGlobalBoot();
            if (!boot.Create())
            {
                s_screen.WriteLine("the update engine did not start");
                return 1;
            }
            CUpdateEngine engine = boot.m_UpdateEngine;
            MessageBoxSink sink = new MessageBoxSink();
            engine.GetEventEngine().Subscibe(sink, GameEvent.EVENT_ID_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, "Updater");
            engine.GetEventEngine().Subscibe(sink, (ushort)EM_UpdateClient.UPDATE_CLIENT_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, "Updater");
            engine.GetEventEngine().Subscibe(sink, Const_N.CUSTOM_EVENT, (byte)EM_CUSTOM_EVENT_SUB.SE_NetState, 0, "Updater");

            int result = 1;
            int lastProgress = -1;
            DateTime lastNews = DateTime.Now;
            while (true)
            {
                engine.FixedUpdate();
                CoroutineManager.Instance.Tick();
                Singleton<CallbackDispatcher>.Instance.DispatchCallback(0);

                string msg;
                while ((msg = engine.GetUpdateMsg()) != "")
                {
                    s_screen.WriteLine(msg);
                    lastNews = DateTime.Now;
                }
                int progress = engine.GetProgress() * 1000 + engine.GetTotalProgress();
                if (progress != lastProgress)
                {
                    s_screen.WriteLine("progress {0}% (all downloads {1}%)", engine.GetProgress(), engine.GetTotalProgress());
                    lastProgress = progress;
                    lastNews = DateTime.Now;
                }

                if (engine.IsUpdateOK())
                {
                    s_screen.WriteLine(engine.GetIsHaveNewVer() ? "updated to version {0}" : "nothing new: version {0} is the newest",
                        engine.GetLocalVersion());
                    result = 0;
                    break;
                }
                if (engine.GetLastErrorMsg() != "")
                {
                    s_screen.WriteLine("update failed: " + engine.GetLastErrorMsg());
                    break;
                }
                if ((DateTime.Now - lastNews).TotalSeconds > 60)
                {
                    s_screen.WriteLine("the update stopped (see log/updatelog.html)");
                    break;
                }
                Thread.Sleep(15);
            }
            engine.Release();
            return result;
        }

        /// <summary>
        /// Prints the message boxes the engine asks for; the update goes on by itself.
        /// </summary>
        private class MessageBoxSink : IEventExecuteSink
        {
            public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
            {
                SUpdateMessage msg = pContext as SUpdateMessage;
                if (msg != null)
                    s_screen.WriteLine("[{0}] {1} {2}", msg.Type, msg.szMessage, msg.szUrl);
            }
        }

        /// <summary>
        /// Copies SOURCE to SITE; a folder whose name ends in ".mpk" becomes a package of that
        /// name, made by PkgOperation from its files (folders in it named so become packages
        /// inside it first).
        /// </summary>
        private static void Pack(string source, string site)
        {
            Directory.CreateDirectory(site);
            foreach (string file in Directory.GetFiles(source))
                File.Copy(file, Path.Combine(site, Path.GetFileName(file)), true);
            foreach (string dir in Directory.GetDirectories(source))
            {
                string name = Path.GetFileName(dir);
                if (!name.EndsWith(".mpk"))
                {
                    Pack(dir, Path.Combine(site, name));
                    continue;
                }
                string content = Path.Combine(site, name + ".content");
                Pack(dir, content);
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                if (!pkg.CreatePackage(content, Path.Combine(site, name)))
                    throw new IOException("can't make the package " + Path.Combine(site, name));
                pkg.ClosePackage();
                Directory.Delete(content, true);
                s_screen.WriteLine("made " + Path.Combine(site, name));
            }
        }
    }
}
