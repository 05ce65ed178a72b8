/*
 * Drives the download engine and the HTTP client against a StubServer that serves a seeded random
 * file from a WorkDir. Each download test starts a task, then pumps the timer manager and the
 * callback dispatcher by hand until the task leaves enStarted. The constructor writes the served
 * file and starts the server before the engine is initialized, and Dispose tears them down in
 * reverse order. RangeQueueTests check range_queue merging, intersection, subtraction and
 * containment, and the range + operator, by comparing their to_string output.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using calrivio;
using calrivio.Common;
using calrivio.DownloadEngine;
using calrivio.FileSystem;
using Xunit;

namespace Security.Tests.Calrivio
{
    /// <summary>
    /// The download engine driven alone, as a caller without the update engine does: its timers
    /// on Singleton&lt;CTimerManager&gt;, the HTTP and file results through CallbackDispatcher.
    /// </summary>
    public class HttpDownloadTests : IDisposable
    {
        private readonly WorkDir m_dir = new WorkDir();
        private readonly StubServer m_server;
        private readonly IDownloadEngine m_engine = new CDownloadEngine();
        /// <summary>
        /// 5 * 1024 * 1024 + 123 = 5,243,003 bytes. The constructor fills it from Random(5), so
        /// every run serves the same content.
        /// </summary>
        private readonly byte[] m_data = new byte[5 * 1024 * 1024 + 123];

        public HttpDownloadTests()
        {
            new TRACE();
            // Passes null as the update engine, so the download engine is driven with none set.
            Api.SetUpdateEngine(null);
            new Random(5).NextBytes(m_data);
            // The served folder must exist and hold pkg.bin before the server is built over it.
            Directory.CreateDirectory(m_dir.File("served"));
            File.WriteAllBytes(m_dir.File("served/pkg.bin"), m_data);
            m_server = new StubServer(m_dir.File("served"));
            // Initialize runs only after the server is up, so tasks can be created against its
            // Url.
            m_engine.Initialize();
        }

        public void Dispose()
        {
            // Teardown is the reverse of construction: engine, then server, then the directory
            // holding the served and downloaded files.
            m_engine.Release();
            m_server.Dispose();
            m_dir.Dispose();
        }

        /// <summary>
        /// Pumps the engine as a host does each frame until the task leaves enStarted or done says so.
        /// </summary>
        private CDownloadInfo Pump(uint id, Func<bool> done = null)
        {
            // Uses a 60-second wall-clock limit. A task still in enStarted after that raises
            // TimeoutException, so a test fails instead of hanging.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < end)
            {
                // Timers are dispatched before callbacks on each pass, so work a timer queues can
                // be delivered in the same pass.
                Singleton<CTimerManager>.Instance.Dispatch();
                Singleton<CallbackDispatcher>.Instance.DispatchCallback(0);
                CDownloadInfo info = m_engine.GetDownloadInfo(id);
                // Any state but enStarted ends the pump, including enFailed and enStoped, so each
                // caller asserts the state it expects. done lets a test stop while the task is
                // still running.
                if (info.nState != DownloadTaskState.enStarted || (done != null && done()))
                    return info;
                Thread.Sleep(5);
            }
            throw new TimeoutException("download task " + id + " still running");
        }

        private uint Start(bool resume, byte[] sha1 = null)
        {
            // The tests later read dl/pkg.bin, so the saved name is the last path segment without
            // the "?v=2" query.
            uint id = m_engine.CreateHttpDownloadTask(m_server.Url + "pkg.bin?v=2", "", "dl", resume);
            if (sha1 != null)
                Assert.True(m_engine.SetFileHashInfo(id, sha1, 20, (int)EMHASH_MODE.HASH_MODE_SHA1, (ulong)m_data.Length));
            Assert.True(m_engine.StartDownloadTask(id));
            return id;
        }

        [Fact]
        public void DownloadsFileByteForByteAndVerifiesItsHash()
        {
            // The digest of the exact served bytes, so verification has to pass for the task to
            // finish.
            uint id = Start(false, SHA1.Create().ComputeHash(m_data));

            CDownloadInfo info = Pump(id);

            Assert.Equal(DownloadTaskState.enFinished, info.nState);
            Assert.Equal((ulong)m_data.Length, info.nCompleteBytes);
            Assert.Equal((ulong)m_data.Length, info.nTotalBytes);
            // The task is deleted before the downloaded file is read back.
            Assert.True(m_engine.DeleteDownloadTask(id));
            Assert.Equal(m_data, File.ReadAllBytes(m_dir.File("dl/pkg.bin")));
        }

        [Fact]
        public void ResumedDownloadGoesOnFromTheSavedProgress()
        {
            uint first = Start(true);
            // The done check stops pumping as soon as the progress file exists, so the first task
            // can be left partway through.
            Pump(first, () => File.Exists(m_dir.File("dl/pkg.bin.DP")));
            Assert.True(m_engine.DeleteDownloadTask(first));
            // A byte the saved progress counts as done: a download that started over would
            // overwrite it.
            using (FileStream fs = File.OpenWrite(m_dir.File("dl/pkg.bin")))
                fs.WriteByte((byte)~m_data[0]);

            // A second task for the same URL, again with resume on, so it should pick up the saved
            // progress instead of starting over.
            uint second = Start(true);
            CDownloadInfo info = Pump(second);

            Assert.Equal(DownloadTaskState.enFinished, info.nState);
            Assert.Equal((ulong)m_data.Length, info.nCompleteBytes);
            m_engine.DeleteDownloadTask(second);
            byte[] got = File.ReadAllBytes(m_dir.File("dl/pkg.bin"));
            Assert.Equal((byte)~m_data[0], got[0]);
            // Every byte past the first must match the served data, so the resumed part completed
            // the file.
            Assert.Equal(m_data.Skip(1), got.Skip(1));
        }

        [Fact]
        public void HashMismatchFailsTheTask()
        {
            byte[] wrong = SHA1.Create().ComputeHash(m_data);
            // Flips the lowest bit of the first digest byte, so the expected hash differs from the
            // real one by one bit.
            wrong[0] ^= 1;
            uint id = Start(false, wrong);

            CDownloadInfo info = Pump(id);

            Assert.Equal(DownloadTaskState.enFailed, info.nState);
        }

        [Fact]
        public void StoppedTaskReportsStopped()
        {
            uint id = Start(false);
            // The state is read without pumping, so the stop has to show up at once.
            Assert.True(m_engine.StopDownloadTask(id));
            Assert.Equal(DownloadTaskState.enStoped, m_engine.GetDownloadInfo(id).nState);
        }

        private class Reply : HTTP_Response_Handler
        {
            /// <summary>
            /// Collects the chunks passed to OnDataStream in arrival order. Whole holds the content
            /// passed to OnResponse, and Error holds the code passed to OnError.
            /// </summary>
            public readonly MemoryStream Streamed = new MemoryStream();
            public byte[] Whole;
            public uint Error;

            public void OnResponse(byte[] pContent, uint dwLen, string url) { Whole = pContent; }
            public void OnError(uint dwError, string url) { Error = dwError; }
            public void OnLocation(string new_url, string url) { }
            public bool OnDataStream(byte[] pData, uint dwLen, float fProgress, string url) { Streamed.Write(pData, 0, (int)dwLen); return true; }
            public EMHTTP_METHOD GetCurrentHttpMethod() { return EMHTTP_METHOD.HTTP_GET; }
        }

        [Fact]
        public void HttpRequestStreamsTheBodyThenHandsItWholeOrReportsTheStatus()
        {
            Reply found = new Reply(), missing = new Reply();
            Assert.True(CHttp.Instance.Request(EMHTTP_METHOD.HTTP_GET, m_server.Url + "pkg.bin", found));
            Assert.True(CHttp.Instance.Request(EMHTTP_METHOD.HTTP_GET, m_server.Url + "missing.bin", missing));

            // Only the callback dispatcher is pumped here, for up to 30 seconds, until the found
            // reply has its content and the missing one has an error.
            for (DateTime end = DateTime.Now.AddSeconds(30); (found.Whole == null || missing.Error == 0) && DateTime.Now < end; Thread.Sleep(5))
                Singleton<CallbackDispatcher>.Instance.DispatchCallback(0);

            Assert.Equal(m_data, found.Whole);
            // The streamed chunks, joined together, must equal the whole body handed over at the
            // end.
            Assert.Equal(m_data, found.Streamed.ToArray());
            // A missing file is reported as the HTTP status 404, and OnResponse is never called.
            Assert.Equal(404u, missing.Error);
            Assert.Null(missing.Whole);
        }

        [Fact]
        public void MissingFileEndsFailed()
        {
            uint id = m_engine.CreateHttpDownloadTask(m_server.Url + "missing.bin", "", "dl", false);
            Assert.True(m_engine.StartDownloadTask(id));

            Assert.Equal(DownloadTaskState.enFailed, Pump(id).nState);
        }
    }

    public class RangeQueueTests
    {
        public RangeQueueTests()
        {
            new TRACE();
        }

        [Fact]
        public void AddKeepsRangesSortedAndMergesOverlappingOrTouchingOnes()
        {
            var q = new range_queue();
            q.Add(new range(15, 15));
            q.Add(new range(0, 5));
            q.Add(new range(8, 4));
            Assert.Equal("[0,5],[8,4],[15,15]", q.to_string());

            // [4,5] covers 4..9. It bridges [0,5] (0..5) and [8,4] (8..12), so all three join into
            // [0,12].
            q.Add(new range(4, 5));
            Assert.Equal("[0,12],[15,15]", q.to_string());
            // [10,30] covers 10..40. It overlaps [0,12] and swallows [15,15] (15..30), leaving the
            // single range [0,40].
            q.Add(new range(10, 30));
            Assert.Equal("[0,40]", q.to_string());
        }

        [Fact]
        public void MergingAnotherQueueGivesTheUnion()
        {
            var q = new range_queue(new System.Collections.Generic.List<range> { new range(0, 10), new range(20, 10), new range(50, 5) });
            var other = new range_queue(new System.Collections.Generic.List<range> { new range(5, 20), new range(40, 5) });

            // Union of 0..10 and 5..25 and 20..30 gives 0..30. The ranges 40..45 and 50..55 stay
            // apart, and other is not changed.
            Assert.NotNull(q.Add(other));
            Assert.Equal("[0,30],[40,5],[50,5]", q.to_string());
            Assert.Equal("[5,20],[40,5]", other.to_string());
        }

        [Fact]
        public void IntersectionKeepsEveryOverlap()
        {
            var q = new range_queue(new System.Collections.Generic.List<range> { new range(0, 10), new range(20, 10) });

            // The query covers 5..25. It overlaps 0..10 in 5..10 and 20..30 in 20..25, and both
            // pieces are kept.
            q.same(new range_queue(new range(5, 20)));

            Assert.Equal("[5,5],[20,5]", q.to_string());
        }

        [Fact]
        public void SubtractSplitsTrimsAndDropsRanges()
        {
            var q = new range_queue(new range(0, 100));
            var copy = new range_queue();
            // Assignment gives copy ranges of its own: the later subtractions on q leave copy at
            // [0,100].
            copy.Assignment(q);
            // 50..60 falls inside 0..100, so the range splits in two.
            q.Subtract(new range(50, 10));
            Assert.Equal("[0,50],[60,40]", q.to_string());
            // 40..70 trims the tail of 0..50 and the head of 60..100.
            q.Subtract(new range(40, 30));
            Assert.Equal("[0,40],[70,30]", q.to_string());
            // 0..40 covers the first range exactly, so it is dropped.
            q.Subtract(new range(0, 40));
            Assert.Equal("[70,30]", q.to_string());
            Assert.Equal("[0,100]", copy.to_string());
        }

        [Fact]
        public void ContainmentReportsTheLargestContainedRangeAndNullRangesCompareEqual()
        {
            var q = new range_queue(new range(0, 100));
            var largest = new range();
            // All three ranges lie inside 0..100. largest is filled with the biggest of them,
            // 30..50, printed with its end as [30,20,50).
            Assert.True(q.is_contain(new range_queue(new System.Collections.Generic.List<range> { new range(10, 5), new range(30, 20), new range(60, 10) }), largest));
            Assert.Equal("[30,20,50) ", largest.to_string());

            range none = null;
            // == and != handle a null range on either side, so a null compares equal to null and
            // unequal to a real range.
            Assert.True(none == null);
            Assert.True(new range(0, 1) != none);
        }

        [Fact]
        public void RangePlusLeavesThePartOfTheFirstThatTheSecondDoesNotCover()
        {
            // Written as [start,length,end). 0..100 minus 0..40 leaves 40..100.
            Assert.Equal("[40,60,100) ", (new range(0, 100) + new range(0, 40)).to_string());
            // 10..30 minus 20..50 keeps only the head, 10..20.
            Assert.Equal("[10,10,20) ", (new range(10, 20) + new range(20, 30)).to_string());
            // 40..45 does not touch 10..30, so the first range is unchanged.
            Assert.Equal("[10,20,30) ", (new range(10, 20) + new range(40, 5)).to_string());
            // 5..15 covers the head of 10..30, leaving 15..30.
            Assert.Equal("[15,15,30) ", (new range(10, 20) + new range(5, 10)).to_string());
            // 5..35 covers all of 10..30, leaving an empty range at its start.
            Assert.Equal("[10,0,10) ", (new range(10, 20) + new range(5, 30)).to_string());
        }
    }
}
