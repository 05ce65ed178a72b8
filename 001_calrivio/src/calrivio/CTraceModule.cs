/*
 * Sets up logging for the program. It builds a TRACE, starts it, makes sure the user directory
 * exists, and registers an HTML file listener there; a socket listener can be added later.
 * Failures other than TRACE.Create are only printed, so Create still returns true without a file
 * listener.
 */
using System;
using System.IO;     //引用了命名空间System.IO
namespace calrivio
{
    public class CTraceModule
    {
        

        private TRACE m_trace = null;
        private bool m_bCreate = false;

		private SocketTraceListener m_socketTraceListener = null;

        public CTraceModule()
        {
            m_trace = new TRACE();
        }

		public bool Create(string filename = null)
        {
            if (!m_trace.Create())
            {
                System.Console.WriteLine("Game::InitTrace m_trace.Create() == false");
                return false;
            }

            // HtmlTraceListener joins this path to file names by plain concatenation.
            string str = Api.GetApplicationUserPath();
			try
			{
				if (!Directory.Exists(str))
				{
					Directory.CreateDirectory(str);
				}
			}
			catch (System.Exception e)
			{
				System.Console.WriteLine("Game::InitTrace--创建用户根目录失败！ " + e.Message);
			}

            string curlog = "";
            string oldlog = "";
            // A null or empty name gives log.html and oldlog.html; "game.html" gives game.html and
            // oldgame.html.
            if (filename == null || filename.Length <= 0)
			{
				curlog = "log.html";
				oldlog = "oldlog.html";
			}
			else
			{
				curlog = filename;
				oldlog = ("old" + curlog);
			}

            HtmlTraceListener htmlTraceListener = new HtmlTraceListener();
            if (!htmlTraceListener.Create(curlog, oldlog, str, EMTraceLevel.Info))
            {
                System.Console.WriteLine("Game::InitTrace htmlTraceListener.Create() == false");
            }
            else
            {
                m_trace.AddListener(htmlTraceListener);
            }

			m_bCreate = true;
			return true;
        }

		public void AddSocketTraceListener(string ip, ushort nPort)
		{
			// Any earlier socket listener is unregistered and closed first, so at most one is
			// held.
			RemoveocketTraceListener();

            m_socketTraceListener = new SocketTraceListener(ip, nPort);
			// create returns true even when the connection fails, so this branch registers the
			// listener anyway.
			if (!m_socketTraceListener.create(EMTraceLevel.Info))
			{
                System.Console.WriteLine("Game::InitTrace SocketTraceListener.Create() == false");
			}
			else
			{
				m_trace.AddListener(m_socketTraceListener);
			}
		}

		public void RemoveocketTraceListener()
		{
			if (m_socketTraceListener == null)
				return;

			m_trace.RemoveListener(m_socketTraceListener);
			m_socketTraceListener.Close();
			m_socketTraceListener = null;
		}

        public void Release()
        {
            // Closes every registered listener through TRACE, including the HTML and socket ones.
            m_trace.Release();
        }
    }
}
