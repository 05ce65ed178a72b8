/*
 * Exercises the project's pools, reference counter, priority queue, week-date and time helpers,
 * formatting helpers, enum name cache and MyEvent with xUnit facts. Each fact builds its own
 * objects, except the pools, which are static per element type. Their facts therefore expect the
 * instance just released to be the next one handed out.
 */
using System;
using calrivio;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class CollectionTests
    {
        [Fact]
        public void PoolsHandBackReleasedObjectsCleared()
        {
            var list = ListPool<int>.Get();
            list.Add(3);
            ListPool<int>.Release(list);
            var again = ListPool<int>.Get();
            Assert.Same(list, again);
            Assert.Empty(again);

            SafeList<string> safe;
            // Disposing the SafeList at the end of the using block is expected to return it to its
            // pool, emptied.
            using (safe = SafeListPool<string>.Get())
                safe.Add("x");
            Assert.Same(safe, SafeListPool<string>.Get());
            Assert.Empty(safe);
        }

        [Fact]
        public void ReferenceCounterKeepsConfiguredModeAndEvictsOldestIdle()
        {
            var counter = new ReferenceCounter<string> { maxNum = 2 };
            string removed = null;
            counter.onItemRemove = key => removed = key;
            counter.ConfigReferenceRecord("kept", ReferenceCounter<string>.RecordRemoveMode.NeverRemove);
            Assert.Equal(ReferenceCounter<string>.RecordRemoveMode.NeverRemove, counter.GetRecordRemoveMode("kept"));

            // With maxNum 2, retaining "b" is expected to evict "a", the record released to zero.
            // "kept" is configured NeverRemove.
            counter.RetainReference("a");
            counter.ReleaseReference("a");
            counter.RetainReference("b");
            Assert.Equal("a", removed);
            Assert.Equal(1, counter.GetReferenceCount("b"));
        }

        [Fact]
        public void PriorityQueueServesHighestFirstInArrivalOrder()
        {
            // Priority 9 is labelled clamped, given the constructor argument 3. It is expected out
            // first, then 3, then 1.
            var queue = new PriorityQueue<string>(3);
            queue.EnQueue(1, "low");
            queue.EnQueue(9, "clamped high");
            queue.EnQueue(3, "high");
            Assert.Equal("clamped high", queue.DeQueue());
            Assert.Equal("high", queue.DeQueue());
            Assert.Equal("low", queue.DeQueue());
        }

        [Fact]
        public void WeekOfYearRangeHoldsTheDate()
        {
            // Runs over every day of eight years, year boundaries included. For each day, the week
            // YearOfWeek reports, paired with the day's own year, must give a range holding that
            // day.
            for (DateTime d = new DateTime(2020, 1, 1); d.Year < 2028; d = d.AddDays(1))
            {
                Assert.True(CDateTime.GetWeekDateRange(d.Year, CDateTime.YearOfWeek(d), out DateTime begin, out DateTime end));
                Assert.InRange(d, begin, end);
            }
        }

        [Fact]
        public void HelpersFormatHashAndConvert()
        {
            Assert.Same(string.Intern("a-1-b"), ZStringEx.CachedFormat("{0}-{1}-{2}", "a", 1, "b"));
            Assert.Equal("x 2", StringEx.Format("{0} {1}", "x", 2));
            Assert.Equal("Info", EnumHelper<EMTraceLevel>.Instance.GetEnumCacheName(EMTraceLevel.Info));

            Assert.True(CDateTime.GetWeekDateRange(2024, 1, out DateTime begin, out DateTime end));
            Assert.Equal(new DateTime(2024, 1, 1), begin);
            Assert.Equal(new DateTime(2024, 1, 7), end);
            // One second past the epoch is expected to read eight hours later. The conversion must
            // apply a UTC+8 offset for this to hold.
            Assert.Equal("1970-01-01 08:00:01", CDateTime.ConvertUtcTimeSecToCurZoneTimeString(1));

            int calls = 0;
            var ev = new MyEvent<int, int>();
            MyEvent<int, int>.EventFunc add = (a, b) => calls += a + b;
            ev.AddListener(add);
            ev.Invoke(1, 2);
            ev.RemoveListener(add);
            ev.Invoke(1, 2);
            // The first Invoke adds 1 + 2. The second runs after removal and adds nothing.
            Assert.Equal(3, calls);
        }
    }
}
