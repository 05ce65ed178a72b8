/*
 * Provides a static logging front end that prints each line to the console at once and queues it
 * for a background thread, which hands it to registered listeners. A TRACE instance must be
 * constructed before any static output call, because its constructor builds the shared CTraceImp
 * that the static methods write to. Create then starts that thread. TraceThread keeps a locked
 * queue that AddMsg fills from any thread; every 20 ms, run takes a snapshot, clears the queue and
 * calls onTrace on each listener for each message. Release stops the loop, closes every listener
 * and aborts the thread.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;


namespace calrivio
{
    public class STraceMsg
    {
        public DateTime m_time;
        public EMTraceLevel m_level;
        public string m_string;
    }

	public class TRACE
	{
		private enum EMTraceStatus
		{
			Normal = 0,	//正常
			Limit = 1,	//限制
		}

		private static float m_fLastStatisticsTime;

        /// <summary>
        /// Replaces the shared static m_cTrace, so a second TRACE drops the reference to the first
        /// one's thread and listeners.
        /// </summary>
        public TRACE()
		{
			m_cTrace = new CTraceImp();
        }

		// 输出流
		public static CTraceImp m_cTrace = null;

		// 输出字符级别
		public static EMTraceLevel m_nTraceLevel = EMTraceLevel.Trace;

		//是否将调试日志写进log文件
		private static bool s_StopLog = true;

		// 是否关闭日志，-1为关闭
		private static int s_StopLogConfig = -1;

		public static int GetStopLogConfig()
		{
			return s_StopLogConfig;
		}

		/// <summary>
		/// Returns true only when the stop flag is set and the config value is still -1; any other
		/// config value makes it false.
		/// </summary>
		public static bool IsStop()
		{
			if (s_StopLog)
			{
				if (s_StopLogConfig == -1)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts the worker thread. A second call would start the same Thread again, which throws
		/// ThreadStateException.
		/// </summary>
		public bool Create()
        {
			if (!m_cTrace.Create())
				return false;
            return true;
        }

		public void Release()
		{
			if (!((null == m_cTrace)))
			{
				m_cTrace.Close();
			}
		}

		public void AddListener(TraceListener listener)
		{
			if (!((null == m_cTrace)))
			{
				m_cTrace.AddListener(listener);
			}
		}

		public bool RemoveListener(TraceListener listener)
		{
			if (!((null == m_cTrace)))
			{
				return m_cTrace.RemoveListener(listener);
			}
			return false;
		}

		public static void SetTraceLevel(EMTraceLevel traceLevel)
		{
			m_nTraceLevel = traceLevel;
		}

		public static void SetStopLogFlag(bool flag)
		{
			s_StopLog = flag;
		}

		public static bool GetStopLogFlag()
		{
			return s_StopLog;
		}

		#region 下面为提供的统一输出格式

		/// <summary>
		/// 输出信息
		/// </summary>
		private static void TraceByLevel(EMTraceLevel nTraceLevel, string szFormat)
		{
			// The level is not checked here: the console gets every line, and any filtering by
			// level is left to each listener's onTrace.
			System.Console.WriteLine(szFormat);
			m_cTrace.Input(szFormat, nTraceLevel, DateTime.Now);
		}

		public static void TraceLn(string szFormat)
		{
			TraceByLevel(EMTraceLevel.Trace, szFormat);
		}

		public static void EmphasisLn(string szFormat)
		{
			TraceByLevel(EMTraceLevel.Emphasis, szFormat);
		}

		public static void WarningLn(string szFormat)
		{
			TraceByLevel(EMTraceLevel.Warning, szFormat);
		}

		public static void ErrorLn(string szFormat)
		{
            TraceByLevel(EMTraceLevel.Error, szFormat);
		}

        public static void DebugLog(string szFormat)
        {
            TraceByLevel(EMTraceLevel.Info, szFormat);
        }
        
		#endregion

		//修改服务器端StopLogConfig参数
		public static void ChangeStopLogConfig(int value)
		{
			Singleton<GameIni>.Instance.SetInt("StopLogConfig", value);
			// Reads the value back with -1 as the default, so the stored value, not the argument,
			// becomes s_StopLogConfig.
			s_StopLogConfig = Singleton<GameIni>.Instance.GetInt("StopLogConfig", -1);
            
			TRACE.TraceLn("服务端修改s_StopLogConfig值＝" + s_StopLogConfig.ToString());
		}



        public class CTraceImp
        {
            private Thread m_traceThread = null;
            private TraceThread m_traceThreadClass = null;

            public CTraceImp()
            {
                m_traceThreadClass = new TraceThread();
                // The thread is built here but is not started until Create.
                m_traceThread = new Thread(new ThreadStart(m_traceThreadClass.run));
            }

			public bool Create()
			{
				m_traceThread.Start();
				return true;
			}

            public void AddListener(TraceListener listener)
            {
                if (!((null == m_traceThreadClass)))
                {
					m_traceThreadClass.AddListener(listener);
                }
            }

            public bool RemoveListener(TraceListener listener)
			{
				if(!((null == m_traceThreadClass)))
				{
					return m_traceThreadClass.RemoveListener(listener);
				}
				return false;
			}

            //关闭线程
            public void Close()
            {
                if (!((null == m_traceThreadClass)))
                {
                    // The exit flag ends run after its current pass; listeners are closed before
                    // the thread is aborted.
                    m_traceThreadClass.m_bThreadExit = true;
                    m_traceThreadClass.RemoveAllListener();
                }

                if (null != m_traceThread && m_traceThread.IsAlive)
                {
                    m_traceThread.Abort();
                }
            }

            // 缓冲
            public void Input(string szMsg, EMTraceLevel nLevel, System.DateTime times)
            {
                m_traceThreadClass.AddMsg(szMsg, nLevel, times);
            }
        }

        public class TraceThread
        {
            public bool m_bThreadExit = false;
            private Object m_guard;
            //输入缓冲区
            private Queue<STraceMsg> m_msgInList = new Queue<STraceMsg>();
            private List<TraceListener> m_ListenerList;

            public TraceThread()
            {
                m_guard = new object();
                m_ListenerList = new List<TraceListener>();
			}

            public void AddListener(TraceListener listener)
            {
                if (!((null == listener)))
                {
                    m_ListenerList.Add(listener);
                }
            }

			public bool RemoveListener(TraceListener listener)
			{
				if (null == listener)
				{
					return false;
				}
				// Matches by the listener's id rather than by reference, and removes only the most
				// recently added match.
				for (int i = m_ListenerList.Count - 1; i >= 0; i--)
				{
					if (m_ListenerList[i].GetID() == listener.GetID())
					{
						m_ListenerList.RemoveAt(i);
						return true;
					}
				}
				return false;
			}

            public void RemoveAllListener()
            {
                // Closes each listener before dropping it, so the HTML listener writes out its
                // buffer and ends its file here.
                foreach (TraceListener listener in m_ListenerList)
                {
                    listener.Close();
                }
                m_ListenerList.Clear();
            }
            
            // 线程基本函数体
            public void run()
            {
                STraceMsg msg = null;
                // The exit flag is tested only after each pass, so one pass always runs.
                do
                {
                    // 20 ms skip
                    System.Threading.Thread.Sleep(20);

                    //有消息
                    STraceMsg[] myFlipList = null;
                    // Locks the queue itself, the same object AddMsg locks, so producers and this
                    // swap never overlap.
                    lock (m_msgInList)
                    {
                        // When 150 or more messages have built up, the clear below still runs but
                        // the snapshot stays null, so that whole batch reaches no listener; for
                        // example, 149 queued messages are delivered and 150 are not.
                        if (m_msgInList.Count < 150)
                        {
                            myFlipList = m_msgInList.ToArray();
                        }
                        // 交换
                        m_msgInList.Clear();
                    }

                    if (myFlipList != null)
                    {
                        for (int i = 0; i < myFlipList.Length; i++)
                        {
                            msg = myFlipList[i];
                            // Each message goes to every listener in list order.
                            for (int j = 0; j < m_ListenerList.Count; j++)
                            {
                                m_ListenerList[j].onTrace(msg.m_time, msg.m_string, msg.m_level);
                            }
                        }
                    }
                } while (!(this.m_bThreadExit));
            }

            public void AddMsg(string szMsg, EMTraceLevel nLevel, DateTime time)
            {
                // Callable from any thread; the message waits in the queue until the next 20 ms
                // pass of run.
                STraceMsg objMsg = new STraceMsg();
                objMsg.m_time = time;
                objMsg.m_level = nLevel;
                objMsg.m_string = szMsg;

                lock (m_msgInList)
                {
                    m_msgInList.Enqueue(objMsg);
				}
            }
            
            
        }
    }

}
