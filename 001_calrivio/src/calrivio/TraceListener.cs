/*
 * Defines the trace levels and the listener base class that TRACE's worker thread calls for each
 * message, plus a listener that prints to the console.
 */
using System;
using System.Net.Sockets;

namespace calrivio
{
    /// <summary>
    /// Log levels, lowest first; the values index the HTML colours.
    /// </summary>
    public enum EMTraceLevel
    {
        Trace = 0,
        Info = 1,
        Emphasis = 2,
        Warning = 3,
        Error = 4,
    }

    public class TraceListener
    {
        /// <summary>
        /// Shared by all listeners and bumped by each constructor, so ids run 1, 2, 3 in order of
        /// construction; TraceThread.RemoveListener matches on these ids.
        /// </summary>
        protected static int m_nNo = 0;
        protected EMTraceLevel m_nLevel = EMTraceLevel.Trace;
        protected int m_id = 0;

        public TraceListener() 
		{
			m_nNo++;
			m_id = m_nNo;
		}

        public void setTraceLevel(EMTraceLevel lvl)
        {
            m_nLevel = lvl;
        }
        public EMTraceLevel getTraceLevel()
        {
            return m_nLevel;
        }

        public virtual void onTrace(DateTime time, string msg, EMTraceLevel level)
        {
        }

        public virtual void Close()
        {

        }

        public virtual void SetDebugLog(bool isShowDebugLog)
        {
        }


		public int GetID()
		{
			return m_id;
		}
    }

    public class ConsoleTraceListener : TraceListener
    {
        public ConsoleTraceListener() {}


		public bool Create(EMTraceLevel nLevel = EMTraceLevel.Trace)
		{
			// NOTE: 构造函数不进行真正的工作 用户调用此方法才是真正的工作开始
			m_nLevel = nLevel;
			return true;
		}

		public override void Close()
		{
			
		}

        public override void onTrace(DateTime time, string msg, EMTraceLevel level)
        {
            // Only lines at or above the set level are printed; for example, level Warning prints
            // Warning and Error.
            if ((int)level < (int)(m_nLevel))
                return;
            string putin = time.ToString("HH:mm.ss")+"  " + msg;
            System.Console.WriteLine(putin);
        }
    }
}
