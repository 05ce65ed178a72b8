/*
 * Builds packages from generated folders and checks that they read back through every path: file
 * list, block flags, whole-package, directory and single-entry extraction, and in-memory opening.
 * Further tests check edits, renames, removal, cleaning and merging, and that damaged or
 * interrupted packages are handled. Beyond packages, they cover the two-way cipher, binary diff
 * and patch, and async file streams. Package extraction and patching return coroutines, which Run
 * drives frame by frame through CoroutineManager. Async reads and writes answer through
 * CallbackDispatcher, so Pump alternates dispatching callbacks and ticking coroutines until the
 * test's sink or handler has been called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using calrivio;
using calrivio.Common;
using calrivio.FileSystem;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class PackageTests
    {
        public PackageTests()
        {
            new TRACE();
        }

        /// <summary>
        /// Runs a coroutine through CoroutineManager, as a host's frame loop does.
        /// </summary>
        private static void Run(IEnumerator routine)
        {
            bool done = false;
            // The routine is wrapped in Then, so done is set only after WaitForIEnumerator has run
            // the whole routine.
            CoroutineManager.Instance.Start(Then(routine, () => done = true));
            for (int frame = 0; !done; frame++)
            {
                // A cap of 100,000 ticks turns a coroutine that never ends into a failed assertion
                // instead of a hung test.
                Assert.True(frame < 100000, "coroutine did not end");
                CoroutineManager.Instance.Tick();
            }
        }

        private static IEnumerator Then(IEnumerator routine, Action end)
        {
            yield return new WaitForIEnumerator(routine);
            end();
        }

        /// <summary>
        /// A folder of a few files: one under 256 bytes, one of several hundred KB, in sub folders.
        /// </summary>
        private static Dictionary<string, byte[]> MakeFiles(string dir, int seed)
        {
            var rnd = new Random(seed);
            var large = new byte[300000];
            for (int i = 0; i < large.Length; i++)
                large[i] = (byte)(i % 1000 < 600 ? "package data "[i % 13] : rnd.Next(256));
            var files = new Dictionary<string, byte[]>
            {
                ["small.txt"] = System.Text.Encoding.UTF8.GetBytes("tiny entry " + seed),
                ["sub/large.bin"] = large,
                ["sub/deep/mid.dat"] = Enumerable.Range(0, 5000).Select(i => (byte)(i * seed)).ToArray(),
            };
            foreach (var f in files)
            {
                string path = Path.Combine(dir, f.Key);
                // Creates the sub and sub/deep folders before writing into them.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, f.Value);
            }
            return files;
        }

        private static byte[] ReadEntry(IPkgOperation pkg, string name)
        {
            // OpenStream gives null for a name the package lacks, which later tests rely on after
            // removals.
            CStream stream = pkg.OpenStream(name);
            Assert.NotNull(stream);
            Assert.True(stream.Open(273u));
            var data = new byte[stream.Length];
            // A negative Read result is raised to 0, so it fails the check except for an empty
            // entry, where 0 bytes are expected anyway.
            Assert.Equal(data.Length, Math.Max(0, stream.Read(data, 0, data.Length)));
            return data;
        }

        private static string MakePackage(WorkDir wd, string name, EMCryptType crypt, EMCompressType comp, int seed, out Dictionary<string, byte[]> files)
        {
            string src = wd.File(name + "-src");
            files = MakeFiles(src, seed);
            string file = wd.File(name + ".mpk");
            IPkgOperation pkg = PkgOperation.CreatePkgOperation();
            pkg.SetOptimization(false);
            // Packs the whole source folder with the given cipher and compression.
            Assert.True(pkg.CreatePackage(src, file, crypt, comp));
            pkg.SetOptimization(true);
            // Closed before returning, so callers reopen the file through a fresh IPkgOperation.
            pkg.ClosePackage();
            return file;
        }

        [Theory]
        [InlineData(EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_EMPTY)]
        [InlineData(EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_LZMA)]
        [InlineData(EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_BZIP2)]
        [InlineData(EMCryptType.CRYPT_TYPE_1, EMCompressType.COMP_TYPE_EMPTY)]
        [InlineData(EMCryptType.CRYPT_TYPE_2, EMCompressType.COMP_TYPE_EMPTY)]
        [InlineData(EMCryptType.CRYPT_TYPE_1, EMCompressType.COMP_TYPE_LZMA)]
        [InlineData(EMCryptType.CRYPT_TYPE_2, EMCompressType.COMP_TYPE_BZIP2)]
        public void PackageOfDirectoryReadsBackByteForByte(EMCryptType crypt, EMCompressType comp)
        {
            using (var wd = new WorkDir())
            {
                string file = MakePackage(wd, "data", crypt, comp, 3, out var files);

                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                // "(listfile)" comes first, then names by number of '/' and then ordinally:
                // small.txt, sub/large.bin, sub/deep/mid.dat.
                Assert.Equal(new[] { "(listfile)" }.Concat(files.Keys.OrderBy(k => k.Count(c => c == '/')).ThenBy(k => k, StringComparer.Ordinal)), pkg.GetFileList());
                foreach (var f in files)
                {
                    PkgBlock block = pkg.GetStreamInfo(f.Key);
                    // The test expects the compression type in bits 8 to 11 of each block's flags
                    // and the cipher type in bits 12 to 15.
                    Assert.Equal((uint)comp, (block.flags & 0x0F00) >> 8);
                    Assert.Equal((uint)crypt, (block.flags & 0xF000) >> 12);
                }

                Run(pkg.ExtractPackage(wd.File("all")));
                Assert.True(pkg.GetRet());
                // Only entries under "sub" are written. They keep their "sub/" prefix below the
                // target, and small.txt is left out.
                Run(pkg.ExtractDir(new CPkgStream(), "sub", wd.File("dir") + "/"));
                Assert.True(pkg.GetRet());
                Run(pkg.ExtractStream(new CPkgStream(), "small.txt", wd.File("one.txt")));
                Assert.True(pkg.GetRet());
                pkg.ClosePackage();

                foreach (var f in files)
                    Assert.Equal(f.Value, File.ReadAllBytes(Path.Combine(wd.File("all"), "data", f.Key)));
                Assert.Equal(files["sub/large.bin"], File.ReadAllBytes(wd.File("dir/sub/large.bin")));
                Assert.Equal(files["sub/deep/mid.dat"], File.ReadAllBytes(wd.File("dir/sub/deep/mid.dat")));
                Assert.False(File.Exists(wd.File("dir/small.txt")));
                Assert.Equal(files["small.txt"], File.ReadAllBytes(wd.File("one.txt")));

                pkg = PkgOperation.CreatePkgOperation();
                byte[] bytes = File.ReadAllBytes(file);
                // The same file opened from a byte array must give identical entries.
                Assert.True(pkg.OpenPackage(bytes, (uint)bytes.Length));
                foreach (var f in files)
                    Assert.Equal(f.Value, ReadEntry(pkg, f.Key));
                pkg.ClosePackage();
            }
        }

        [Fact]
        public void EntryChainedOverBlocksOfDifferentSizesReadsBack()
        {
            using (var wd = new WorkDir())
            {
                string file = MakePackage(wd, "chain", EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_EMPTY, 5, out var files);
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                // fOffset is where the entry's block starts in the file, and the chain below is
                // built on it.
                int first = (int)pkg.GetStreamInfo("sub/deep/mid.dat").fOffset;
                pkg.ClosePackage();

                // The entry's 5000 bytes become a first block of 1000 and a last one of 4000,
                // appended to the file.
                byte[] data = files["sub/deep/mid.dat"];
                byte[] bytes = File.ReadAllBytes(file);
                // The first uint becomes 12 + 1000, so the block holds a 12-byte head and the
                // first 1000 bytes of data. The uint at +8 becomes the current file length, which
                // is where the second block is appended.
                BitConverter.GetBytes(12u + 1000).CopyTo(bytes, first);
                BitConverter.GetBytes((uint)bytes.Length).CopyTo(bytes, first + 8);
                // The appended block has a 12 + 4000 size, the first block's offset and 0,
                // followed by the 4000 remaining bytes.
                File.WriteAllBytes(file, bytes.Concat(BitConverter.GetBytes(12u + 4000)).Concat(BitConverter.GetBytes((uint)first))
                    .Concat(BitConverter.GetBytes(0u)).Concat(data.Skip(1000)).ToArray());

                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                // Both the direct read and the coroutine extraction must follow the chain.
                Assert.Equal(data, ReadEntry(pkg, "sub/deep/mid.dat"));
                Run(pkg.ExtractStream(new CPkgStream(), "sub/deep/mid.dat", wd.File("mid.dat")));
                Assert.True(pkg.GetRet());
                pkg.ClosePackage();
                Assert.Equal(data, File.ReadAllBytes(wd.File("mid.dat")));
            }
        }

        [Fact]
        public void ExtractionByDirectoryWritesNoEntryOutsideTheTarget()
        {
            using (var wd = new WorkDir())
            {
                string file = wd.File("up.mpk");
                File.WriteAllText(wd.File("a.txt"), "a");
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.CreatePackage(file));
                // The entry name climbs two levels from sub. Extracted to out/dir/, it would
                // resolve to out/dir/sub/../../up.txt, which is out/up.txt.
                Assert.True(pkg.AddStream("sub/../../up.txt", wd.File("a.txt")));
                pkg.ClosePackage();

                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                Run(pkg.ExtractDir(new CPkgStream(), "sub", wd.File("out/dir") + "/"));
                // The extraction must report failure and leave nothing at out/up.txt.
                Assert.False(pkg.GetRet());
                Assert.False(File.Exists(wd.File("out/up.txt")));
                pkg.ClosePackage();
            }
        }

        [Fact]
        public void EditedPackageKeepsItsEntries()
        {
            using (var wd = new WorkDir())
            {
                string file = wd.File("edit.mpk");
                File.WriteAllText(wd.File("a.txt"), "first a");
                File.WriteAllText(wd.File("b.txt"), "bee");
                Directory.CreateDirectory(wd.File("tree/x"));
                File.WriteAllText(wd.File("tree/x/c.txt"), "see");

                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.CreatePackage(file));
                Assert.True(pkg.AddStream("a.txt", wd.File("a.txt")));
                Assert.True(pkg.AddStream("b.txt", wd.File("b.txt")));
                CPath abs = new CPath(wd.File("tree"), true), rel = new CPath("t", true);
                // Adds the contents of tree under "t", giving t/x/c.txt before the rename.
                Assert.True(pkg.AddDir(ref abs, ref rel));
                Assert.True(pkg.RenameStream("b.txt", "bee/b.txt"));
                // Renaming the folder moves every entry under it, so t/x/c.txt becomes u/x/c.txt.
                Assert.True(pkg.RenameDir("t", "u"));
                Assert.True(pkg.FlushPackage());
                pkg.ClosePackage();

                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                Assert.Equal(new[] { "(listfile)", "a.txt", "bee/b.txt", "u/x/c.txt" }, pkg.GetFileList());
                // Lookups ignore case, as with "U/X/C.TXT" here and "BEE/B.Txt" below.
                Assert.Equal("see", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "U/X/C.TXT")));
                Assert.True(pkg.FindStream("BEE/B.Txt") >= 0);
                // After the rename the old name is gone, and FindStream gives a negative result.
                Assert.True(pkg.FindStream("b.txt") < 0);

                Assert.True(pkg.RemoveDir("u"));
                Assert.True(pkg.RemoveStream("a.txt"));
                // Removal is checked after a close and reopen, so it has reached the file.
                pkg.ClosePackage();
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                Assert.Null(pkg.OpenStream("a.txt"));
                Assert.Null(pkg.OpenStream("u/x/c.txt"));

                File.WriteAllText(wd.File("a2.txt"), "second a, longer than the first");
                // Re-adding a.txt with longer content replaces the entry, as the reopened read
                // shows.
                Assert.True(pkg.AddStream("a.txt", wd.File("a2.txt")));
                pkg.ClosePackage();
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                Assert.Equal("second a, longer than the first", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "a.txt")));
                Assert.Equal("bee", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "bee/b.txt")));
                pkg.ClosePackage();

                long before = new FileInfo(file).Length;
                var cleaned = new List<string>();
                // The callback gets each kept entry's name and returns true. The file must shrink
                // and list only a.txt and bee/b.txt.
                Assert.Equal(EMPkgResult.PR_OK, PkgOperation.CleanPackage(file, -1, -1, (n, cur, max, b) => { cleaned.Add(n); return true; }, 1.0f, ""));
                Assert.True(new FileInfo(file).Length < before);
                Assert.Equal(new[] { "a.txt", "bee/b.txt" }, cleaned);
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                Assert.Equal("second a, longer than the first", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "a.txt")));
                Assert.Equal("bee", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "bee/b.txt")));

                // a reused buffer, of which only the given size is the stream
                byte[] reused = new byte[64 * 1024];
                System.Text.Encoding.UTF8.GetBytes("deed").CopyTo(reused, 0);
                // The MemoryStream spans 64 KB, but the size argument of 4 means only "deed" is
                // stored.
                Assert.True(pkg.AddStream("d.txt", new MemoryStream(reused, 0, reused.Length, true, true), 4));
                pkg.ClosePackage();
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                Assert.Equal("deed", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "d.txt")));
                pkg.ClosePackage();
            }
        }

        [Fact]
        public void MergeAddsAndReplacesEntries()
        {
            using (var wd = new WorkDir())
            {
                string target = MakePackage(wd, "base", EMCryptType.CRYPT_TYPE_1, EMCompressType.COMP_TYPE_EMPTY, 1, out var baseFiles);
                string patch = wd.File("patch.mpk");
                File.WriteAllText(wd.File("new.txt"), "added by the patch");
                File.WriteAllText(wd.File("small2.txt"), "replaced small");
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                pkg.SetOptimization(false);
                // An empty source folder creates a package with no entries, which are then added
                // one by one with a different cipher and compression from the target.
                Assert.True(pkg.CreatePackage("", patch, EMCryptType.CRYPT_TYPE_2, EMCompressType.COMP_TYPE_BZIP2));
                Assert.True(pkg.AddStream("new.txt", wd.File("new.txt")));
                Assert.True(pkg.AddStream("small.txt", wd.File("small2.txt")));
                pkg.ClosePackage();

                var merged = new List<string>();
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(target));
                // The callback gets each merged name with its index and the total, giving "new.txt
                // 1/2" and "small.txt 2/2".
                Assert.True(pkg.AddMpk(patch, true, (n, cur, max, b) => { merged.Add(n + " " + cur + "/" + max); return true; }));
                pkg.ClosePackage();
                Assert.Equal(new[] { "new.txt 1/2", "small.txt 2/2" }, merged);
                // No .bak file may be left after a successful merge.
                Assert.False(File.Exists(target + ".bak"));

                byte[] more = File.ReadAllBytes(MakePackage(wd, "more", EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_LZMA, 9, out var moreFiles));
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(target));
                // Merges a package from memory. Its entries share names with the base package, so
                // they replace those, and the null callback is accepted.
                Assert.True(pkg.AddMemoryMpk(more, (uint)more.Length, true, null));
                pkg.ClosePackage();

                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(target));
                Assert.Equal("added by the patch", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "new.txt")));
                foreach (var f in moreFiles)
                    Assert.Equal(f.Value, ReadEntry(pkg, f.Key));
                pkg.ClosePackage();
            }
        }

        [Fact]
        public void EmptyFileInCompressedPackageReadsExtractsAndMerges()
        {
            using (var wd = new WorkDir())
            {
                Directory.CreateDirectory(wd.File("e"));
                // A zero-length file packed with a cipher and BZip2 must read back, extract and
                // merge as empty.
                File.WriteAllBytes(wd.File("e/empty.txt"), new byte[0]);
                File.WriteAllText(wd.File("e/full.txt"), "after the empty one");
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.CreatePackage(wd.File("e"), wd.File("e.mpk"), EMCryptType.CRYPT_TYPE_2, EMCompressType.COMP_TYPE_BZIP2));
                pkg.ClosePackage();
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(wd.File("e.mpk")));
                Assert.Empty(ReadEntry(pkg, "empty.txt"));
                Run(pkg.ExtractPackage(wd.File("all")));
                pkg.ClosePackage();
                Assert.Empty(File.ReadAllBytes(wd.File("all/e/empty.txt")));

                string target = MakePackage(wd, "base", EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_EMPTY, 1, out _);
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(target));
                Assert.True(pkg.AddMpk(wd.File("e.mpk"), true, null));
                pkg.ClosePackage();
                Assert.False(File.Exists(target + ".bak"));
                pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(target));
                Assert.Empty(ReadEntry(pkg, "empty.txt"));
                Assert.Equal("after the empty one", System.Text.Encoding.UTF8.GetString(ReadEntry(pkg, "full.txt")));
                pkg.ClosePackage();
            }
        }

        [Fact]
        public void TwoCiphersDecryptBackToTheInput()
        {
            byte[] input = System.Text.Encoding.UTF8.GetBytes("map cipher, then xor cipher");
            byte[] buf = (byte[])input.Clone();
            Assert.True(Encrypt.encrypt(ref buf, (uint)buf.Length, 77, 6));
            Assert.True(Encrypt.decrypt(ref buf, (uint)buf.Length, 77, 6));
            Assert.Equal(input, buf);
        }

        [Fact]
        public void DamagedPackageIsRefusedAndInterruptedUpdateIsRestored()
        {
            using (var wd = new WorkDir())
            {
                string file = MakePackage(wd, "pk", EMCryptType.CRYPT_TYPE_1, EMCompressType.COMP_TYPE_EMPTY, 5, out var files);
                byte[] good = File.ReadAllBytes(file);

                byte[] bad = (byte[])good.Clone();
                // Inverting the first header byte must make OpenPackage refuse the file.
                bad[0] ^= 0xFF;
                File.WriteAllBytes(file, bad);
                Assert.False(PkgOperation.CreatePkgOperation().OpenPackage(file));

                bad = (byte[])good.Clone();
                // Reads the 32-bit value at byte 16 as htOff and zeroes everything from there to
                // the end of the file.
                int htOff = BitConverter.ToInt32(good, 16);
                Array.Clear(bad, htOff, bad.Length - htOff);
                File.WriteAllBytes(file, bad);
                Assert.False(PkgOperation.CreatePkgOperation().OpenPackage(file));

                // An update writes new blocks over the file list and tables, after keeping the
                // header and those in <file>.bak and marking the header.
                int lstOff = BitConverter.ToInt32(good, 32);
                // The .bak holds the first 40 header bytes followed by everything from lstOff, the
                // 32-bit value at byte 32.
                File.WriteAllBytes(file + ".bak", good.Take(40).Concat(good.Skip(lstOff)).ToArray());
                bad = (byte[])good.Clone();
                for (int i = lstOff; i < bad.Length; i++)
                    bad[i] = 0x5A;
                // Fills everything from lstOff with 0x5A and sets byte 36, as an update cut short
                // would leave the file.
                bad[36] = 1;
                File.WriteAllBytes(file, bad);
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                // Opening restores the kept data: "(listfile)" plus the three entries, each read
                // back intact.
                Assert.Equal(4, pkg.GetFileList().Count);
                foreach (var f in files)
                    Assert.Equal(f.Value, ReadEntry(pkg, f.Key));
                pkg.ClosePackage();
            }
        }

        [Fact]
        public void BinaryPatchTurnsOldFileIntoNew()
        {
            using (var wd = new WorkDir())
            {
                var rnd = new Random(4);
                byte[] old = new byte[100000];
                rnd.NextBytes(old);
                // The first 30,000 bytes of old, 5,000 zeros, then old from byte 32,000 on, for
                // 103,000 bytes in all.
                byte[] neu = old.Take(30000).Concat(new byte[5000]).Concat(old.Skip(32000)).ToArray();
                // XORs every seventh byte from 50,000 to 60,000 with 0x11.
                for (int i = 50000; i < 60000; i += 7)
                    neu[i] ^= 0x11;
                File.WriteAllBytes(wd.File("old.bin"), old);
                File.WriteAllBytes(wd.File("new.bin"), neu);

                BsManager.BsDiff(wd.File("old.bin"), wd.File("new.bin"), wd.File("p.diff"));
                // The diff must come to under a quarter of the new file, 25,750 bytes.
                Assert.True(new FileInfo(wd.File("p.diff")).Length < neu.Length / 4);
                BsManager.BsPatch(wd.File("old.bin"), wd.File("out.bin"), wd.File("p.diff"));
                Assert.Equal(neu, File.ReadAllBytes(wd.File("out.bin")));
                // GetMessage gives an empty string after a successful patch.
                Assert.Equal("", BsManager.GetMessage());

                var patch = new MemoryStream();
                byte[] diff = File.ReadAllBytes(wd.File("p.diff"));
                patch.Write(diff, 0, diff.Length);
                // The same diff is applied again, this time from a stream through the coroutine
                // form.
                Run(BsManager.AsynBsPatch(wd.File("old.bin"), wd.File("out2.bin"), patch));
                Assert.Equal(neu, File.ReadAllBytes(wd.File("out2.bin")));
            }
        }

        private class Sink : IAsyncStreamSink
        {
            public byte[] Data;
            public object UserData;
            public string SaveAs;

            public void OnRequest(CStream stream, object userdata)
            {
                UserData = userdata;
                // Sizes the buffer from the stream's Length and reads from the start, so Data
                // holds the whole stream whatever its position.
                Data = new byte[stream.Length];
                stream.SeekToBegin();
                stream.Read(Data, 0, Data.Length);
                if (SaveAs != null)
                    Assert.True(stream.Save(Path.GetDirectoryName(SaveAs) + "/", Path.GetFileName(SaveAs)));
            }

            public void OnDecode(CStream stream, object userdata)
            {
            }
        }

        private static void Pump(Sink sink)
        {
            Pump(() => sink.Data != null);
        }

        private static void Pump(Func<bool> answered)
        {
            // Up to 5000 frames, each dispatching callbacks, ticking coroutines and sleeping 1 ms,
            // until answered turns true.
            for (int frame = 0; !answered(); frame++)
            {
                Assert.True(frame < 5000, "no answer from the async file");
                Singleton<CallbackDispatcher>.Instance.DispatchCallback(0);
                CoroutineManager.Instance.Tick();
                System.Threading.Thread.Sleep(1);
            }
        }

        [Fact]
        public void AsyncFileRequestWithoutUserdataReachesTheSink()
        {
            using (var wd = new WorkDir())
            {
                // Called at the start of each async test before any async file is used.
                AsynIoFrame.Initialize();
                File.WriteAllText(wd.File("a.txt"), "no userdata");
                var sink = new Sink();
                Assert.True(new CAsyncFileStream(wd.File("a.txt")).Request(sink));
                Pump(sink);
                Assert.Equal("no userdata", System.Text.Encoding.UTF8.GetString(sink.Data));
                // A request made without userdata reaches the sink as 0.
                Assert.Equal(0, sink.UserData);

                // a package entry read through its block, with the package system handling the read
                string file = MakePackage(wd, "nu", EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_EMPTY, 6, out var files);
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                PkgBlock block = pkg.GetStreamInfo("sub/deep/mid.dat");
                // The package is closed before the async read, and the block info taken from it is
                // used alone.
                pkg.ClosePackage();
                IAsyncFile asyncFile = AsynIoFrame.CreateAsyncFile();
                // The async file is opened with a CPkgFileSystem as its handler, which handles the
                // read for the entry stream.
                Assert.True(asyncFile.Open(file, EMOpenMode.READ, new CPkgFileSystem()));
                var entry = new CAsyncPkgStream();
                entry.setBlock(ref block);
                entry.setAsynFile(asyncFile);
                sink = new Sink();
                Assert.True(entry.Request(sink));
                Pump(sink);
                // The async file is released only after the sink has been answered.
                asyncFile.Release();
                Assert.Equal(files["sub/deep/mid.dat"], sink.Data);
                Assert.Equal(0, sink.UserData);
            }
        }

        [Fact]
        public void AsyncStreamsReadFilesWholeAndDecoded()
        {
            using (var wd = new WorkDir())
            {
                AsynIoFrame.Initialize();
                string file = MakePackage(wd, "as", EMCryptType.CRYPT_TYPE_EMPTY, EMCompressType.COMP_TYPE_EMPTY, 6, out var files);

                var sink = new Sink();
                Assert.True(new CAsyncFileStream(wd.File("as-src/sub/large.bin")).Request(sink, 7));
                Pump(sink);
                Assert.Equal(files["sub/large.bin"], sink.Data);
                // The userdata passed with the request, 7, comes back to the sink.
                Assert.Equal(7, sink.UserData);

                // an entry saved encoded (BZip2, XOR cipher) and read back through its header
                IPkgOperation pkg = PkgOperation.CreatePkgOperation();
                Assert.True(pkg.OpenPackage(file));
                Run(pkg.ExtractStreamToDir(new CPkgStream(), "small.txt", wd.File("enc") + "/", 4, 2));
                Assert.True(pkg.GetRet());
                pkg.ClosePackage();
                // The extracted bytes must differ from the plain ones, showing that they were
                // stored encoded.
                Assert.NotEqual(files["small.txt"], File.ReadAllBytes(wd.File("enc/small.txt")));

                sink = new Sink { SaveAs = wd.File("saved/small.txt") };
                // CAsyncEncodeFileStream decodes the file, so both the sink's data and the file it
                // saves equal the plain entry.
                Assert.True(new CAsyncEncodeFileStream(wd.File("enc/small.txt")).Request(sink, 8));
                Pump(sink);
                Assert.Equal(files["small.txt"], sink.Data);
                Assert.Equal(files["small.txt"], File.ReadAllBytes(wd.File("saved/small.txt")));
            }
        }

        private class WriteHandler : IAsyncFileHandler
        {
            public object UserData;

            public void HandleReadSuccess(IAsyncFile file, ulong pos, byte[] data, int len, object userdata) { }
            public void HandleReadFailed(IAsyncFile file, uint err, ulong pos, int expect_bytes, object userdata) { }
            /// <summary>
            /// Records the userdata from a successful write, which ends the pump below.
            /// </summary>
            public void HandleWriteSuccess(IAsyncFile file, ulong pos, int len, object userdata) { UserData = userdata; }
            public void HandleWriteFailed(IAsyncFile file, uint err, ulong pos, int len, object userdata) { }
        }

        [Fact]
        public void AsyncFileWriteHandsBackItsUserdata()
        {
            using (var wd = new WorkDir())
            {
                AsynIoFrame.Initialize();
                var handler = new WriteHandler();
                IAsyncFile file = AsynIoFrame.CreateAsyncFile();
                Assert.True(file.Open(wd.File("w.bin"), EMOpenMode.WRITE, handler));
                // Writes 3 bytes at position 2 with 5 as userdata, matching the order of
                // HandleWriteSuccess's pos, len and userdata.
                Assert.True(file.Write(2, new byte[] { 1, 2, 3 }, 3, 5));
                Pump(() => handler.UserData != null);
                file.Release();
                Assert.Equal(5, handler.UserData);
                // The two bytes before the write position are read back as zeros, followed by the
                // written bytes.
                Assert.Equal(new byte[] { 0, 0, 1, 2, 3 }, File.ReadAllBytes(wd.File("w.bin")));
            }
        }
    }
}
