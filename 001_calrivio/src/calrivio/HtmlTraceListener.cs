/*
 * Writes log lines to an HTML file from a worker thread of its own. onTrace only queues a message.
 * Every 20 ms, run moves the queue into m_htmlBuff as coloured lines, and the buffer is written
 * once it holds more than 10 lines or 10 seconds have passed since the last write. When the
 * written size passes 10 MB, InitLogFile closes the file and rotates the log files. Close stops
 * and joins the thread, then writes what is left along with the closing tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace calrivio
{
    public class HtmlTraceListener : TraceListener
    {
        public bool m_bThreadExit = false;    //关闭线程Flag
        //输入缓冲区
        Queue<STraceMsg> m_msgInList = new Queue<STraceMsg>();
        public Object m_guard;
        Thread m_traceThread = null;
        CFile m_file = null;
        /// <summary>
        /// Indexed by (int)EMTraceLevel, so its five entries match the five levels.
        /// </summary>
        string[] m_color;
        /// <summary>
        /// Touched only by the worker thread, or by Close after the thread has been joined.
        /// </summary>
        string m_htmlBuff;

        public bool m_bDebugLog = true;

		private string m_strFileName;
		private string m_strOldFileName;
		private string m_strFilePath;

        /// <summary>
        /// Lines added to m_htmlBuff since it was last written.
        /// </summary>
        private int m_logCount = 0;
        /// <summary>
        /// Tick of the last write, used by the 10 second flush in run.
        /// </summary>
        private int m_curTickCount = 0;
        private const int WAIT_TICK = 1000 * 10;// 10s
        
        /// <summary>
        /// Sums string lengths, so it counts UTF-16 characters, not bytes on disk.
        /// </summary>
        private UInt64 m_nLogSize = 0;              //当前日志文件大小
		private const UInt64 MAX_HTML_LOG_FILE_SIZE = 1024 * 1024 * 10;             //10M文件大小
        private const int MAX_COUNT = 10;

		public bool Create(string filename, string oldfilename, string filePath, EMTraceLevel nLevel)
        {
			m_strFileName = filename;
			m_strOldFileName = oldfilename;
			m_strFilePath = filePath;
			m_nLevel = nLevel;
            m_color = new string[] { "<font color=\"#000000\">", "<font color=\"#0000FF\">", "<font color=\"#FF00FF\">", "<font color=\"#FF0000\">", "<font color=\"#FF8000\">" };

            InitLogFile();
            m_curTickCount = Environment.TickCount;
            m_guard = new object();

			// Create must be called once, because Start on an already started Thread throws
			// ThreadStateException.
			if (null == m_traceThread)
			{
				m_traceThread = new Thread(new ThreadStart(this.run));
			}
			m_traceThread.Start();

			return true;
        }

        private void InitLogFile()
        {
			// Closes the current file first, writing its buffer and closing tags.
			CloseLogFile();

			try
			{
				string filename = m_strFilePath + m_strFileName;
				string oldfilename = m_strFilePath + m_strOldFileName;

				// Rotation keeps up to 10 backups: backup_log_10 is deleted, 9 becomes 10, and so
				// on until 1 becomes 2. The old log then becomes backup_log_1 and the current log
				// becomes the old log, which frees the name for the new file.
				if (CFile.Exists(oldfilename))
				{
                    string backupFileName = m_strFilePath + "backup_log_" + 1 + ".html";

                    //根据数量 创建备份文件
                    for (int i = MAX_COUNT; i > 1; i--)
                    {
                        string currentBackFileName = m_strFilePath + "backup_log_" + i + ".html";
                        string preBackFileName = m_strFilePath + "backup_log_" + (i-1) + ".html";

                        if (CFile.Exists(currentBackFileName))
                        {
                            CFile.Delete(currentBackFileName);
                        }

                        if (CFile.Exists(preBackFileName))
                        {
                            CFile.Move(preBackFileName,currentBackFileName);
                        }
                    }

					CFile.Move(oldfilename, backupFileName);
					CFile.Delete(oldfilename);
				}

				if (CFile.Exists(filename))
				{
					CFile.Move(filename, oldfilename);
				}

				m_file = new CFile();
				m_file.Start(m_strFileName, m_strFilePath);

				// Opening tags; the matching closing tags come from CloseLogFile.
				m_file.WriteFile("<html>\n<head>\n<meta http-equiv=\"content-type\" content=\"text/html; charset=UTF-8\">\n"
					+ "<title>Html Output</title>\n</head>\n<body>\n<font face=\"Fixedsys\" size=\"2\" color=\"#0000FF\">\n");
			}
			catch (System.Exception ex)
			{
                System.Console.WriteLine("HtmlTraceListener::Create--处理日志文件失败!!! error = " + ex);
                // If rotation failed before a file was opened, a bare file is opened without the
                // header; if that also fails, m_file stays null and the null checks skip writes.
                if (null == m_file)
                {
                    try
                    {
                        m_file = new CFile();
                        m_file.Start(m_strFileName, m_strFilePath);
                    }
                    catch
                    {
                        m_file = null;
                    }
                }
			}
        }

        /// <summary>
        /// Any write or close error is swallowed, so Close and rotation carry on regardless.
        /// </summary>
        private void CloseLogFile()
        {
            try
            {
                if (null != m_file)
                {
                    m_file.WriteFile(m_htmlBuff);
                    m_file.WriteFile("</font>\n</body>\n</html>");
                    m_file.Destroy();
                    m_file = null;
                }
            }
            catch { }
        }

        public void OnDestroy()
        {
            Close();
        }

        //关闭线程
        public override void Close()
        {
            if (!((null == m_traceThread)))
            {
                m_bThreadExit = true;
            }

            // Join waits for run to finish its current pass, after which this thread alone uses
            // m_htmlBuff.
            if (null != m_traceThread && m_traceThread.IsAlive)
            {
                m_traceThread.Join();
                // Lines queued after the thread's last pass are written here.
                PopMsgList();
            }
            CloseLogFile();
        }

        /// <summary>
        /// Takes every queued message off the input list and hands each to PopMsg.
        /// </summary>
        private void PopMsgList()
        {
            STraceMsg msg = null;
            //有消息
            STraceMsg[] myFlipList = null;
            lock (m_msgInList)
            {
                myFlipList = m_msgInList.ToArray();
                m_msgInList.Clear();
            }

            if (myFlipList != null)
            {
                for (int i = 0; i < myFlipList.Length; i++)
                {
                    msg = myFlipList[i];
                    PopMsg(msg.m_time, msg.m_string, msg.m_level);
                }
            }
        }

        // 线程基本函数体
        public void run()
        {
            do
            {
                // 20 ms skip
                System.Threading.Thread.Sleep(20);

                PopMsgList();

				// Writes a partial buffer once 10000 ms have passed since the last write, so quiet
				// periods still reach the file; with an empty buffer the timer is not reset.
				if ((Environment.TickCount - m_curTickCount) > WAIT_TICK)
				{
					if (!string.IsNullOrEmpty(m_htmlBuff))
					{
						if (null != m_file) m_file.WriteFile(m_htmlBuff);
						m_nLogSize += (UInt64)m_htmlBuff.Length;
						CheckFileFull();
						m_htmlBuff = "";

						m_logCount = 0;
						m_curTickCount = Environment.TickCount;
					}
				}

            } while (!(this.m_bThreadExit));
        }

        public void PushMsg(string szMsg, EMTraceLevel nLevel, DateTime time)
        {
            STraceMsg objMsg = new STraceMsg();
            objMsg.m_time = time;
            objMsg.m_level = nLevel;
            objMsg.m_string = szMsg;

            lock (m_msgInList)
            {
                m_msgInList.Enqueue(objMsg);
            }
        }

		public void PopMsg(DateTime time, string msg, EMTraceLevel level)
		{
            // Each line is the level's colour font tag, the time as yyyy-MM-dd HH:mm:ss, a space
            // and colon, the message, then the closing font tag and a line break.
            m_htmlBuff += m_color[(int)level] + time.ToString("yyyy-MM-dd HH:mm:ss") + " :" + msg + "</font><br>\n";
            m_logCount++;
            // The write happens on the 11th buffered line, because the test is greater than
            // MAX_COUNT.
            if (m_logCount > MAX_COUNT)
            {
                if (null != m_file) m_file.WriteFile(m_htmlBuff);
                m_nLogSize += (UInt64)m_htmlBuff.Length;
                CheckFileFull();
                m_htmlBuff = "";
                m_logCount = 0;
                m_curTickCount = Environment.TickCount;
            }
		}

        public override void onTrace(DateTime time, string msg, EMTraceLevel level)
        {
			PushMsg(msg, level, time);
        }

        //检测文件是否写满,超过尺寸则 新增文件来存储
        private void CheckFileFull()
        {
            // MAX_HTML_LOG_FILE_SIZE is 10485760; once m_nLogSize passes it, InitLogFile rotates
            // the files and the new file starts counting from 0.
            if (m_nLogSize > MAX_HTML_LOG_FILE_SIZE)
            {
                InitLogFile();
                m_nLogSize = 0;
            }
        }
    }
}
