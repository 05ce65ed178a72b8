/*
 * Runs the update engine against a site served over HTTP from the work directory. Each engine test
 * builds that site, then calls Boot, which puts the scheme address into GameIni and takes the
 * engine from CGlobalBoot. Pump then drives the engine, coroutines and callbacks until a condition
 * holds. The assertions read back what the engine left in the work directory: the local version in
 * a scheme XML, installed files, and package entries listed by Entries. Other tests call single
 * pieces directly: version choice through Choose, command parsing, and the XML path reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using calrivio;
using calrivio.Common;
using calrivio.FileSystem;
using calrivio.UpdateEngine;
using Xunit;

namespace Security.Tests.Calrivio
{
    /// <summary>
    /// The update engine as a game runs it: CGlobalBoot against the stand-in server serving a
    /// site made from stubs/update, pumped frame by frame.
    /// </summary>
    public class UpdateEngineTests : IDisposable
    {
        /// <summary>
        /// Holds both the served site, under "site/", and the engine's own files, such as
        /// UpdateScheme.xml and game/. The assertions read those files from here.
        /// </summary>
        private readonly WorkDir m_dir = new WorkDir();
        /// <summary>
        /// Stays null in tests that serve nothing, and is set back to null once a test disposes it
        /// itself. Boot and Dispose both check for that.
        /// </summary>
        private StubServer m_server;
        /// <summary>
        /// Set by each Boot call. A test that boots twice releases the first engine itself, and
        /// Dispose releases whichever engine was booted last.
        /// </summary>
        private CUpdateEngine m_engine;

        public UpdateEngineTests()
        {
            // The instance is not kept; it is constructed only for what its constructor does.
            new TRACE();
        }

        public void Dispose()
        {
            // Null in tests that never call Boot, such as the command and XML reader tests.
            if (m_engine != null)
                m_engine.Release();
            m_server?.Dispose();
            // Removed last, after the engine and the server have stopped using its files.
            m_dir.Dispose();
        }

        /// <summary>
        /// For example, Site("game/versions.xml") is m_dir.File("site/game/versions.xml"), and
        /// Site() is the root the server serves.
        /// </summary>
        private string Site(string path = "") => m_dir.File("site/" + path);

        /// <summary>
        /// Serves a copy of stubs/update: the XML files pointed at this server, each folder named
        /// *.mpk made into a package by PkgOperation.
        /// </summary>
        private void ServeStubSite()
        {
            // The server must exist before Copy, because Copy writes its Url into every XML file.
            m_server = new StubServer(Site());
            Copy(Path.Combine(StubServer.RepoRoot, "stubs", "update"), Site());
        }

        private void Copy(string source, string site)
        {
            Directory.CreateDirectory(site);
            foreach (string file in Directory.GetFiles(source))
            {
                string target = Path.Combine(site, Path.GetFileName(file));
                // The fixed address in the source XML is swapped for this server's Url, so every
                // link in the copied site resolves here.
                if (file.EndsWith(".xml"))
                    File.WriteAllText(target, File.ReadAllText(file).Replace("http://127.0.0.1:8800/", m_server.Url));
                else
                    File.Copy(file, target);
            }
            foreach (string dir in Directory.GetDirectories(source))
            {
                string target = Path.Combine(site, Path.GetFileName(dir));
                // Plain folders are copied recursively under the same name.
                if (!dir.EndsWith(".mpk"))
                {
                    Copy(dir, target);
                    continue;
                }
                // A folder named like x.mpk is copied to x.mpk.content, packed into a file x.mpk,
                // and then the copy is deleted. Only the package file is left in the site.
                Copy(dir, target + ".content");
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.CreatePackage(target + ".content", target));
                // The package is closed before its content folder is deleted.
                pkg.ClosePackage();
                Directory.Delete(target + ".content", true);
            }
        }

        private void Boot()
        {
            // With no server, the scheme address is empty, as in the version-choice test, which
            // boots with no site at all.
            Singleton<GameIni>.Instance.SetString("AndroidUpdateScheme", m_server == null ? "" : m_server.Url + "UpdateScheme.xml");
            CGlobalBoot boot = new CGlobalBoot();
            // A failed Create fails the test here, before m_engine would be left pointing at an
            // engine that did not start.
            Assert.True(boot.Create());
            m_engine = boot.m_UpdateEngine;
        }

        /// <summary>
        /// Pumps the engine as a host does each frame (about 60 a second) until it is up to date
        /// or reports an error, or until done says so.
        /// </summary>
        private void Pump(Func<bool> done = null)
        {
            // A 60-second deadline, so a stalled update fails with "update still running" instead
            // of hanging the test run.
            DateTime end = DateTime.Now.AddSeconds(60);
            // Without done, the loop stops on success or on a non-empty error message. With done,
            // only done decides, so an engine error does not end the pumping early.
            while (done != null ? !done() : !m_engine.IsUpdateOK() && m_engine.GetLastErrorMsg() == "")
            {
                Assert.True(DateTime.Now < end, "update still running");
                m_engine.FixedUpdate();
                CoroutineManager.Instance.Tick();
                Singleton<CallbackDispatcher>.Instance.DispatchCallback(0);
                Thread.Sleep(16);
            }
        }

        /// <summary>
        /// Lists the entries still present in a package, so a merge, an AddFile or a RemoveFile can
        /// be checked by name.
        /// </summary>
        private static List<string> Entries(string package)
        {
            IPkgOperation pkg = PkgOperation.CreatePkgOperation();
            Assert.True(pkg.OpenPackage(package));
            // A removed entry keeps its name in the list; its block loses the exist flag.
            List<string> list = pkg.GetFileList().Where(n => n != "(listfile)" && (pkg.GetStreamInfo(n).flags & CPkgStream.E_PBF_ExistFile) != 0).ToList();
            // The package is closed before the list is returned, so a later open of the same file
            // starts fresh.
            pkg.ClosePackage();
            return list;
        }

        /// <summary>
        /// Creates the parent folders and replaces each "URL/" with the server Url. For example,
        /// "URL/blocks/" becomes Url + "blocks/". m_server must be set before this is called.
        /// </summary>
        private void WriteSite(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Site(path)));
            File.WriteAllText(Site(path), text.Replace("URL/", m_server.Url));
        }

        /// <summary>
        /// Reads the ver attribute of local_version from a scheme file in the work directory. For
        /// example, "extra" reads extra.xml.
        /// </summary>
        private int LocalVersion(string scheme = "UpdateScheme")
        {
            // Starts at -1, so a failed read does not look like a real version such as 0.
            int ver = -1;
            Api.GetXmlReaderByPath(m_dir.File(scheme + ".xml")).GetXmlChildAttributeInt("scheme>0>project>0>local_version>0>@ver", ref ver);
            return ver;
        }

        [Fact]
        public void UpdatesOverTwoVersionsThenFindsNothingNew()
        {
            ServeStubSite();
            Boot();
            // A single pump run takes the client from version 1 through to version 2, as the local
            // version of 2 shows.
            Pump();

            Assert.True(m_engine.IsUpdateOK());
            Assert.True(m_engine.GetIsHaveNewVer());
            Assert.Equal(2, LocalVersion());
            Assert.Equal("Game client, version 2.\n", File.ReadAllText(m_dir.File("game/readme.txt")));
            Assert.True(File.Exists(m_dir.File("game/config/game.ini")));
            // The second package's res.mpk is merged into the one the first installed.
            Assert.Equal(new[] { "tex/a.txt", "tex/b.txt" }, Entries(m_dir.File("game/res.mpk")));
            m_engine.Release();

            // The second boot reads the scheme that the first run saved at version 2, so it finds
            // nothing new.
            Boot();
            Pump();
            Assert.True(m_engine.IsUpdateOK());
            Assert.False(m_engine.GetIsHaveNewVer());
            Assert.Equal(2, LocalVersion());

            bool heard = false;
            // CheckNewVersion must call back even when nothing is new, or this pump runs out its
            // deadline.
            m_engine.CheckNewVersion(() => heard = true);
            Pump(() => heard);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("voice/hello.txt")]
        [InlineData("res.mpk")]
        public void BlockDownloadInstallsTheBlockSchemesPackage(string inTheWay)
        {
            ServeStubSite();
            // Adds a block address to the game's version list, which is where the engine looks for
            // block schemes such as blocks/extra.xml.
            WriteSite("game/versions.xml", File.ReadAllText(Site("game/versions.xml")).Replace("</project>", "<block value=\"URL/blocks/\"/></project>"));
            // The block's scheme starts at local version 0 and downloads into download/extra/. A
            // successful install of version 3 rewrites that 0 to 3.
            WriteSite("blocks/extra.xml", "<scheme><project name=\"extra\"><remote_version url=\"URL/blocks/extra/versions.xml\"/>" +
                "<local_version ver=\"0\"/><temp_dir dir=\"download/extra/\"/></project></scheme>");
            WriteSite("blocks/extra/versions.xml", "<project><version ver=\"3\"><httpres url=\"URL/blocks/extra/3.mpk\"/>" +
                "<execute command=\"setup %DOWNLOAD_DIR%3.mpk extra 1\"/></version></project>");
            // The nested package is built inside out: res is packed into res.mpk inside the
            // content folder first, and then the whole folder is packed into 3.mpk.
            WriteSite("blocks/extra/3.mpk.content/voice/hello.txt", "hello");
            WriteSite("blocks/extra/res/tex.txt", "tex");
            IPkgOperation pkg = PkgOperation.CreatePkgOperation();
            Assert.True(pkg.CreatePackage(Site("blocks/extra/res"), Site("blocks/extra/3.mpk.content/res.mpk")));
            pkg.ClosePackage();
            pkg = PkgOperation.CreatePkgOperation();
            Assert.True(pkg.CreatePackage(Site("blocks/extra/3.mpk.content"), Site("blocks/extra/3.mpk")));
            pkg.ClosePackage();
            // The main update must finish before a block can be requested.
            Boot();
            Pump();
            Assert.True(m_engine.IsUpdateOK());

            // a folder where a file goes, or an installed package that is no package
            if (inTheWay == "voice/hello.txt")
                Directory.CreateDirectory(m_dir.File("extra/voice/hello.txt"));
            if (inTheWay == "res.mpk")
            {
                Directory.CreateDirectory(m_dir.File("extra"));
                File.WriteAllText(m_dir.File("extra/res.mpk"), "no package");
            }
            // The request is only accepted, not finished; the pumps below carry it out.
            Assert.True(m_engine.RequestBlockDownload("extra"));
            // Stops on success or on any nonzero error code, because GetLastErrorMsg alone does
            // not end a pump that has its own condition.
            Pump(() => m_engine.IsUpdateOK() || m_engine.GetLastError() != 0);
            // Keeps pumping for two more seconds so that a failure reported after the first
            // success signal is still seen.
            DateTime settled = DateTime.Now.AddSeconds(2);
            Pump(() => DateTime.Now > settled);

            // An entry that can't be written or merged fails the install, and its version is not
            // recorded.
            Assert.Equal(inTheWay != null, !m_engine.IsUpdateOK());
            // On failure, extra.xml keeps its starting version of 0.
            Assert.Equal(inTheWay != null ? 0 : 3, LocalVersion("extra"));
            if (inTheWay == null)
                Assert.Equal("hello", File.ReadAllText(m_dir.File("extra/voice/hello.txt")));
            // A block install, successful or not, leaves the main project at version 2.
            Assert.Equal(2, LocalVersion());
        }

        [Fact]
        public void MessageCommandWaitsForTheConfirmThenTheUpdateEnds()
        {
            ServeStubSite();
            // Puts a message command in front of the setup of 2.mpk, so version 2 stops at a
            // confirm step before anything is installed.
            WriteSite("game/versions.xml", File.ReadAllText(Site("game/versions.xml"))
                .Replace("<execute command=\"setup %DOWNLOAD_DIR%2.mpk", "<execute command=\"message hi 1 0\"/><execute command=\"setup %DOWNLOAD_DIR%2.mpk"));
            Boot();
            Pump(() => m_engine.GetCurrentFlow() is UpdateFlow_CheckConfirm);
            // Version 1 has already been recorded by the time the confirm step is reached.
            Assert.Equal(1, LocalVersion());

            // Setting conUpdateFile on the current flow plays the user's confirm, after which the
            // rest of version 2 runs.
            m_engine.GetCurrentFlow().SetFlag(EMUpateFlowFlag.conUpdateFile, true);
            Pump();
            Assert.True(m_engine.IsUpdateOK());
            Assert.Equal(2, LocalVersion());
        }

        [Fact]
        public void VersionListThatCantBeFetchedEndsInTheEngineError()
        {
            ServeStubSite();
            // Without the version list the fetch fails, and Pump stops on the non-empty error
            // message.
            File.Delete(Site("game/versions.xml"));
            Boot();
            Pump();

            Assert.False(m_engine.IsUpdateOK());
            Assert.Equal(UpdateDef.UPDATE_MSG_CHECK_VERSION_FAILED, m_engine.GetLastErrorMsg());

            // The flow retries up to 999 times: let the retries run out before the next test.
            m_server.Dispose();
            m_server = null;
            // Dispatches callbacks until GetUpdateMsg has stayed empty for a full second. Each new
            // message restarts the second, so a retry still pending cannot spill into the next
            // test.
            DateTime quiet = DateTime.Now;
            while ((DateTime.Now - quiet).TotalSeconds < 1)
            {
                Singleton<CallbackDispatcher>.Instance.DispatchCallback(0);
                if (m_engine.GetUpdateMsg() != "")
                    quiet = DateTime.Now;
                Thread.Sleep(1);
            }
        }

        [Fact]
        public void VersionCommandListSetsConfigAndEditsPackages()
        {
            ServeStubSite();
            // Installs 1.mpk into game, then names its res.mpk %RES% and edits it through that
            // name. Adding tex/readme.txt and removing tex/a.txt leaves only tex/readme.txt.
            WriteSite("game/versions.xml", "<project><version ver=\"1\"><httpres url=\"URL/game/1.mpk\"/>" +
                "<execute command=\"setup %DOWNLOAD_DIR%1.mpk game 1\"/>" +
                "<execute command=\"setvar %RES% game/res.mpk\"/>" +
                "<execute command=\"setconfig Game Channel test\"/>" +
                "<execute command=\"AddFile %RES% tex/readme.txt game/readme.txt\"/>" +
                "<execute command=\"RemoveFile %RES% tex/a.txt\"/>" +
                "<execute command=\"updateBuiltIn\"/>" +
                "</version></project>");
            Boot();
            Pump();

            Assert.True(m_engine.IsUpdateOK());
            Assert.Equal(1, LocalVersion());
            Assert.Equal("test", Singleton<GameIni>.Instance.GetString("Channel", ""));
            Assert.Equal(new[] { "tex/readme.txt" }, Entries(m_dir.File("game/res.mpk")));
        }

        [Fact]
        public void CallbackCommandsRunOneAfterAnotherWhenNothingIsNew()
        {
            ServeStubSite();
            // The scheme already holds local version 2, the latest, so no update runs and only the
            // callback commands are left to run.
            WriteSite("UpdateScheme.xml", "<scheme><project name=\"game\"><remote_version url=\"URL/game/versions.xml\"/>" +
                "<local_version ver=\"2\"/><temp_dir dir=\"download/\"/>" +
                "<callback command=\"run touch " + m_dir.File("ran.txt") + "\"/>" +
                "<callback command=\"setconfig Game Channel after\"/></project></scheme>");
            Boot();
            Pump();

            Assert.True(m_engine.IsUpdateOK());
            // setconfig has run by the time Pump returns.
            Assert.Equal("after", Singleton<GameIni>.Instance.GetString("Channel", ""));
            // The file written by the run command is polled for up to five seconds, 100 tries of
            // 50 ms, because it can appear later.
            for (int i = 0; i < 100 && !File.Exists(m_dir.File("ran.txt")); i++)
                Thread.Sleep(50);
            Assert.True(File.Exists(m_dir.File("ran.txt")));
        }

        [Fact]
        public void ServiceEntryListGivesServiceUrlsAndChangesTheScheme()
        {
            // Only the server is started; the site holds just the entry lists that this test
            // writes.
            m_server = new StubServer(Site());
            // The District service carries setconfig="Login", so its value goes into UpdateIni
            // under Login. The UpdateScheme element replaces the dlc project's remote_version.
            WriteSite("entry.xml", "<Root><ServiceEntry><Service name=\"login\" value=\"URL/login\"/>" +
                "<Service name=\"District\" value=\"二区\" setconfig=\"Login\"/>" +
                "<UpdateScheme project=\"dlc\" name=\"remote_version\" value=\"URL/dlc/versions.xml\"/></ServiceEntry></Root>");
            Boot();

            // The first address fails, so the backup one is asked.
            Assert.True(m_engine.RequestEntry(m_server.Url + "missing.xml", m_server.Url + "entry.xml"));
            // Dispatches callbacks every 5 ms until the named service has a URL or the seconds run
            // out, and reports whether the URL arrived.
            Func<string, int, bool> wait = (service, seconds) =>
            {
                DateTime end = DateTime.Now.AddSeconds(seconds);
                while (ServiceEntry.Instance.GetServiceURL(service, "") == "" && DateTime.Now < end)
                {
                    Singleton<CallbackDispatcher>.Instance.DispatchCallback(0);
                    Thread.Sleep(5);
                }
                return ServiceEntry.Instance.GetServiceURL(service, "") != "";
            };
            Assert.True(wait("login", 30), "no entry list");

            Assert.Equal(m_server.Url + "login", ServiceEntry.Instance.GetServiceURL("login", ""));
            Assert.Equal("二区", Singleton<UpdateIni>.Instance.GetString("Login", "District", ""));
            Assert.Equal(m_server.Url + "dlc/versions.xml", UpdateScheme.Instance.GetProjectInfo("dlc").strRemoteUrl);
            // The changed remote_version is written back to UpdateScheme.xml as well as held in
            // memory.
            Assert.Contains("<remote_version url=\"" + m_server.Url + "dlc/versions.xml\"/>", File.ReadAllText(m_dir.File("UpdateScheme.xml")));

            // A list that is no XML at either address is asked for once at each, and no more.
            WriteSite("bad.xml", "not xml");
            Assert.True(m_engine.RequestEntry(m_server.Url + "bad.xml", m_server.Url + "bad.xml"));
            // Neither copy of bad.xml can be parsed, so no shop service appears.
            Assert.False(wait("shop", 2));
            WriteSite("bad.xml", "<Root><ServiceEntry><Service name=\"shop\" value=\"URL/shop\"/></ServiceEntry></Root>");
            // Even after bad.xml becomes valid, shop still does not appear, so the engine made no
            // further request.
            Assert.False(wait("shop", 2));
        }

        /// <summary>
        /// Which version UpdateFlow_CheckNew picks for project 0 from the given version list.
        /// </summary>
        private REMOTE_VERSION Choose(params REMOTE_VERSION[] versions)
        {
            // Resets the chosen version first so that an earlier choice cannot leak in. When
            // nothing qualifies, this reset value, with nVersion 0, comes back.
            m_engine.SetRemoteVersion(new REMOTE_VERSION());
            m_engine.GetRemoteVersionList().Clear();
            foreach (REMOTE_VERSION ver in versions)
                m_engine.GetRemoteVersionList().Add(ver.nVersion, ver);
            Assert.True(new UpdateFlow_CheckNew(0).Run());
            return m_engine.GetRemoteVersion();
        }

        [Fact]
        public void NewVersionIsChosenByDistrictPartnerSetupTypeAndForcedVersion()
        {
            File.WriteAllText(m_dir.File("UpdateScheme.xml"), "<scheme><project name=\"p\"><remote_version url=\"\"/>" +
                "<local_version ver=\"0\"/><temp_dir dir=\"download/\"/></project></scheme>");
            Boot();
            // Reads the scheme into UpdateScheme, so that project 0 is "p" at local version 0.
            UpdateScheme.Instance.Read(ok => Assert.True(ok));
            Singleton<UpdateIni>.Instance.SetString("Login", "District", "一区");

            // Version 1 allows only another district and version 2 bars the client's, so both are
            // skipped. Version 3 allows it, and 3 is chosen over an unlimited 4, so the first
            // acceptable version wins.
            Assert.Equal(3, Choose(new REMOTE_VERSION { nVersion = 1, strDistrictAllow = "二区" },
                new REMOTE_VERSION { nVersion = 2, strDistrictNotAllow = "一区" },
                new REMOTE_VERSION { nVersion = 3, strDistrictAllow = "一区,三区" },
                new REMOTE_VERSION { nVersion = 4 }).nVersion);

            // The client's partner (0) limited, or left out of an allow list: the version is taken as a partner jump.
            Assert.True(Choose(new REMOTE_VERSION { nVersion = 1, nLimitPartners = { 0 } }).bPartnerJump);
            Assert.True(Choose(new REMOTE_VERSION { nVersion = 1, nAllowPartners = { 5 } }).bPartnerJump);
            // An allow list that names partner 0 overrides the limit on it, so there is no jump.
            Assert.False(Choose(new REMOTE_VERSION { nVersion = 1, nLimitPartners = { 0 }, nAllowPartners = { 0 } }).bPartnerJump);

            // A full client takes Type_MinPatch versions, a minipack client Type_Patch ones.
            Assert.Equal(2, Choose(new REMOTE_VERSION { nVersion = 1, nUdapteType = 1 }, new REMOTE_VERSION { nVersion = 2 }).nVersion);
            // Marked as a minipack client, the engine now accepts version 1 with nUdapteType 1.
            m_engine.SetMinipackinfo(true);
            Assert.Equal(1, Choose(new REMOTE_VERSION { nVersion = 1, nUdapteType = 1 }, new REMOTE_VERSION { nVersion = 2 }).nVersion);
            // With SetupType set to Type_MinPatch, version 1 is skipped again even though the
            // minipack flag is still set.
            Singleton<UpdateIni>.Instance.SetInt("Update", "SetupType", (int)SETUP_TYPE.Type_MinPatch);
            Assert.Equal(2, Choose(new REMOTE_VERSION { nVersion = 1, nUdapteType = 1 }, new REMOTE_VERSION { nVersion = 2 }).nVersion);

            // An installed client updates only up to the version list's needforceupdate.
            UpdateScheme.Instance.GetProjectInfo(0).nLocalVersion = 1;
            // At local version 1 with no forced version set, version 2 is not taken, and the reset
            // value with nVersion 0 comes back.
            Assert.Equal(0, Choose(new REMOTE_VERSION { nVersion = 2 }).nVersion);
            m_engine.SetNeedForceUpdateVer(2);
            Assert.Equal(2, Choose(new REMOTE_VERSION { nVersion = 2 }).nVersion);
        }

        [Fact]
        public void CommandLinesTakeQuotedValuesAndSchemeVariables()
        {
            // %DOWNLOAD_DIR% is expanded from this download folder when setvar runs.
            UpdateScheme.Instance.SetDownloadDir("download/");
            ICommand setvar = new Command_SetVar();
            Assert.True(setvar.Parse("setvar %PKG% %DOWNLOAD_DIR%1.mpk"));
            Assert.True(setvar.Execute());
            string line = "setup %PKG% game 1";
            UpdateScheme.Instance.ReplaceVariables(ref line);
            // %PKG% expands to the value setvar stored, which already had %DOWNLOAD_DIR% replaced.
            Assert.Equal("setup download/1.mpk game 1", line);

            ICommand set = new Command_SetConfig();
            // The quoted "two words" is taken as one value; the trailing 0 is parsed as a separate
            // parameter.
            Assert.True(set.Parse("setconfig Game Name \"two words\" 0"));
            Assert.True(set.Execute());
            Assert.Equal("two words", Singleton<GameIni>.Instance.GetString("Name", ""));

            ICommand bad = new Command_SetConfig();
            // The error text begins with "Invalid parameter in ^" followed by the token that was
            // rejected.
            Assert.False(bad.Parse("setconfig -x"));
            Assert.StartsWith("Invalid parameter in ^-x", bad.GetError());
            // Three words are too few for setconfig, which has no value to set here.
            Assert.False(bad.Parse("setconfig Game Channel"));
            Assert.Equal("Parameter not enough!", bad.GetError());

            ICommand message = new Command_Message();
            // A tab separates parameters just as a space does.
            Assert.True(message.Parse("message hi 1\t0"));
            // A word where a number is expected is rejected, and the error names that word.
            Assert.False(message.Parse("message hi yes 0"));
            Assert.StartsWith("Invalid parameter in ^yes", message.GetError());
        }

        [Fact]
        public void XmlPathReaderWalksIndexesAndAttributes()
        {
            // A leading byte order mark is accepted before the root element.
            XMLNode root = new XmlParser().Parse(
                "\uFEFF<Root><ServiceEntry><Service name=\"a\" value=\"1\"/><Service name=\"b\" value=\"x\"/></ServiceEntry></Root>");

            // A path that ends on a name, with no index after it, returns every matching child:
            // here both Service nodes.
            Assert.Equal(2, root.GetNodeList("Root>0>ServiceEntry>0>Service").Count);
            Assert.NotNull(root.GetNode("Root>0>ServiceEntry>0"));
            string name = "";
            Assert.True(root.GetXmlChildAttributeString("Root>0>ServiceEntry>0>Service>1>@name", ref name));
            Assert.Equal("b", name);
            int n = 7;
            Assert.True(root.GetXmlChildAttributeInt("Root>0>ServiceEntry>0>Service>0>@value", ref n));
            Assert.Equal(1, n);
            // The value "x" is not an integer, so the read fails.
            Assert.False(root.GetXmlChildAttributeInt("Root>0>ServiceEntry>0>Service>1>@value", ref n));
            // Index 2 is past the two Service nodes. The read fails and leaves name at "b".
            Assert.False(root.GetXmlChildAttributeString("Root>0>ServiceEntry>0>Service>2>@name", ref name));
            Assert.Equal("b", name);
            Assert.Null(root.GetNodeList("Root>0>Missing"));
            // Unbalanced tags make Parse return null rather than a partial tree.
            Assert.Null(new XmlParser().Parse("<Root><open></Root>"));
        }
    }
}
