/*
 * Builds binary translation catalogs in memory and loads them through GettextCatalog, with a
 * locale.ini naming the catalog inside a WorkDir. WithCatalog writes the ini and the catalog,
 * re-initialises the singleton, runs the body and releases the singleton and the trace module
 * afterwards, so one test's catalog does not reach the next. The tests check what _GT and
 * gettext_utf8 return for text the catalog holds and for text it lacks.
 */
using System;
using System.IO;
using System.Text;
using calrivio;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class GettextTests
    {
        /// <summary>
        /// Written as the header's first value and, in the valid catalogs here, as the marker
        /// before each block.
        /// </summary>
        private const uint BCMO = 0x4F4D4342;

        // header {id, ver, type, num, msgid_size, msgstr_size, r1, r2}, 9-byte nodes
        // {flags, msgid offset, msgstr offset}, marker, msgid block, marker, msgstr block
        private static byte[] Catalog(uint marker, params (byte flags, string id, string str)[] entries)
        {
            // ids and strs grow as entries are added, and each node records their lengths before
            // its own text is appended.
            var ids = new MemoryStream();
            var strs = new MemoryStream();
            var nodes = new MemoryStream();
            var nw = new BinaryWriter(nodes);
            foreach (var e in entries)
            {
                nw.Write(e.flags);
                // For the first entry both offsets are 0; the second entry's offsets are the byte
                // lengths of the first id and string, NUL included.
                nw.Write((uint)ids.Length);
                nw.Write((uint)strs.Length);
                byte[] id = Encoding.UTF8.GetBytes(e.id + "\0");
                byte[] str = Encoding.UTF8.GetBytes(e.str + "\0");
                ids.Write(id, 0, id.Length);
                strs.Write(str, 0, str.Length);
            }
            var file = new MemoryStream();
            var w = new BinaryWriter(file);
            // Header values in order: the constant, version 1, type 0, the entry count, the two
            // block sizes and two zeros.
            foreach (uint v in new uint[] { BCMO, 1, 0, (uint)entries.Length, (uint)ids.Length, (uint)strs.Length, 0, 0 })
                w.Write(v);
            w.Write(nodes.ToArray());
            // The same marker is written before both blocks, so one wrong value spoils both
            // places.
            w.Write(marker);
            w.Write(ids.ToArray());
            w.Write(marker);
            w.Write(strs.ToArray());
            return file.ToArray();
        }

        private static void WithCatalog(string mofile, byte[] catalog, Action body)
        {
            using (var dir = new WorkDir())
            {
                var trace = new CTraceModule();
                trace.Create("gt.html");
                File.WriteAllText(dir.File("locale.ini"), "[Intl]\nmofile=" + mofile + "\n");
                // An empty mofile name writes the catalog under the file name 888888 instead.
                File.WriteAllBytes(dir.File(mofile == "" ? "888888" : mofile), catalog);
                // Release before Init drops any catalog a previous test left in the singleton.
                GettextCatalog.Instance.Release();
                GettextCatalog.Instance.Init();
                try { body(); }
                finally
                {
                    GettextCatalog.Instance.Release();
                    trace.Release();
                }
            }
        }

        [Fact]
        public void GtTranslatesTextTheCatalogHoldsAndPassesTheRest()
        {
            byte[] mo = Catalog(BCMO, (1, "更新完成", "Update done"), (2, "下载", "Download"));
            WithCatalog("en.mo", mo, () =>
            {
                Assert.Equal("Update done", Api._GT("更新完成"));
                // Text the catalog lacks comes back unchanged.
                Assert.Equal("没有文件需要下载", Api._GT("没有文件需要下载"));
                // The third argument 2 equals the flags byte written for that entry.
                Assert.Equal("Download", GettextCatalog.Instance.gettext_utf8("下载", int.MaxValue, 2));
            });
        }

        [Fact]
        public void CatalogFileRules()
        {
            // with no mofile set, the file 888888 beside locale.ini is the catalog
            WithCatalog("", Catalog(BCMO, (0x40, "是", "Yes")), () => Assert.Equal("Yes", Api._GT("是")));
            // a wrong marker between the blocks refuses the file
            WithCatalog("bad.mo", Catalog(0x12345678, (1, "是", "Yes")), () => Assert.Equal("是", Api._GT("是")));
        }
    }
}
