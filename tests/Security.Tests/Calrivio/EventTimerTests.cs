/*
 * Tests CEventEngine subscription and firing, and CTimerManager intervals and call counts, all
 * driven from the test thread. Sink records each OnExecute as event/source type/source id/context
 * and can run an action during the call, which lets tests unsubscribe or fire again from inside a
 * handler. Counter stores the tick count at each timer call so the gaps between calls can be
 * measured. The constructor creates a TRACE before each test.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using calrivio;
using Xunit;

namespace Security.Tests.Calrivio
{
    public class EventTimerTests
    {
        private class Sink : IEventExecuteSink
        {
            public readonly List<string> Heard = new List<string>();
            /// <summary>
            /// Runs after the call is recorded, so Heard already holds the current call when this
            /// action acts.
            /// </summary>
            public Action<ushort, byte, uint> OnCall;

            public void OnExecute(ushort wEventID, byte bSrcType, uint dwSrcID, object pContext)
            {
                // Each entry reads like "1/2/5/ctx"; a null context leaves the entry ending in
                // "/".
                Heard.Add(wEventID + "/" + bSrcType + "/" + dwSrcID + "/" + pContext);
                OnCall?.Invoke(wEventID, bSrcType, dwSrcID);
            }
        }

        public EventTimerTests()
        {
            new TRACE();
        }

        /// <summary>
        /// A subscriber with source ID 0 hears every source of its event ID and type, one with ID 5
        /// hears only source 5, and a subscriber to another type hears nothing.
        /// </summary>
        [Fact]
        public void FireReachesExactSourceAndSourceZero()
        {
            IEventEngine engine = new CEventEngine();
            var exact = new Sink();
            var any = new Sink();
            var other = new Sink();
            engine.Subscibe(exact, 1, 2, 5, "exact");
            engine.Subscibe(any, 1, 2, 0, "any");
            engine.Subscibe(other, 1, 3, 0, "other type");

            Assert.True(engine.FireExecute(1, 2, 5, "ctx"));
            engine.FireExecute(1, 2, 7, "second");

            Assert.Equal(new[] { "1/2/5/ctx" }, exact.Heard);
            Assert.Equal(new[] { "1/2/5/ctx", "1/2/7/second" }, any.Heard);
            Assert.Empty(other.Heard);
        }

        /// <summary>
        /// first unsubscribes itself during the first fire: it hears that call but not the second,
        /// while second hears both.
        /// </summary>
        [Fact]
        public void UnsubscribingInsideHandlerStopsLaterCallsOnly()
        {
            var engine = new CEventEngine();
            var first = new Sink();
            var second = new Sink();
            // The unsubscribe passes source 0, matching the source the subscription was made with.
            first.OnCall = (id, type, src) => engine.UnSubscibe(first, id, type, 0);
            engine.Subscibe(first, 4, 1, 0, "first");
            engine.Subscibe(second, 4, 1, 0, "second");

            engine.FireExecute(4, 1, 0, null);
            engine.FireExecute(4, 1, 0, null);

            Assert.Single(first.Heard);
            Assert.Equal(2, second.Heard.Count);
        }

        /// <summary>
        /// The handler fires its own event again, so calls nest; the engine stops the nesting at
        /// five levels, leaving five recorded calls.
        /// </summary>
        [Fact]
        public void ReFiringOwnEventStopsAtNestingLimit()
        {
            var engine = new CEventEngine();
            var loop = new Sink();
            loop.OnCall = (id, type, src) => engine.FireExecute(id, type, src, null);
            engine.Subscibe(loop, 9, 1, 0, "loop");

            engine.FireExecute(9, 1, 0, null);

            Assert.Equal(5, loop.Heard.Count);
        }

        private class Counter : ITimerHandler
        {
            public readonly List<int> Ticks = new List<int>();

            public void OnTimer(TimerInfo info)
            {
                Ticks.Add(Environment.TickCount);
            }
        }

        /// <summary>
        /// counted is limited to three calls 50 ms apart, while endless runs until it is removed;
        /// adding the same handler and ID again returns false.
        /// </summary>
        [Fact]
        public void TimerHonoursIntervalAndCallCount()
        {
            var timers = new CTimerManager();
            timers.Create();
            var counted = new Counter();
            var endless = new Counter();
            int start = Environment.TickCount;
            Assert.True(timers.AddTimer(counted, 1, 50, 3, "three calls"));
            timers.AddTimer(endless, 2, 50, "endless");
            Assert.False(timers.AddTimer(counted, 1, 50, 3, "same id again"));

            // run until the endless timer has outlived the counted one, however slow the machine
            while (endless.Ticks.Count < 6 && Environment.TickCount - start < 10000)
            {
                timers.Dispatch();
                Thread.Sleep(5);
            }
            // After RemoveTimer, two dispatches 60 ms apart must add no more calls.
            timers.RemoveTimer(endless);
            int after = endless.Ticks.Count;
            timers.Dispatch();
            Thread.Sleep(60);
            timers.Dispatch();

            Assert.Equal(3, counted.Ticks.Count);
            // Each gap is at least the 50 ms interval, and the first call is measured from when
            // the timers were added.
            Assert.True(counted.Ticks[0] - start >= 50);
            Assert.True(counted.Ticks[1] - counted.Ticks[0] >= 50);
            // Exactly six means the Dispatch that reached six added no more than one call.
            Assert.Equal(6, after);
            for (int i = 1; i < after; i++)
                Assert.True(endless.Ticks[i] - endless.Ticks[i - 1] >= 50);
            Assert.Equal(after, endless.Ticks.Count);
        }
    }
}
