/*
 * Stands for one HTTP URL as a source of a task and carries the GET transfer itself. SetTask binds
 * the task and starts the request at once, from the end of the leading run of bytes already done.
 * Body chunks arrive in OnDataStream, are written to the data manager at a running offset, and are
 * reported as the task's completed bytes. A redirect restarts from that same offset, success
 * raises OnFileOK through the event center, and an error marks the task's download info as failed.
 */
using System;
using calrivio.Common;
using System.Collections.Generic;

namespace calrivio.DownloadEngine
{
	public class CHttpResource : IDataResource, HTTP_Response_Handler
	{
        public CHttpResource()
        {
        	m_PipeList = new List<CHttpPipe>();
        	m_pTask = null;
        	m_dwAbandonReason = 0;
        	m_strFileUrl = "";
        	m_PipeListTemp = new List<int>();
        }

        public CHttpResource(string strFileUrl)
        {
        	m_PipeList = new List<CHttpPipe>();
        	m_pTask = null;
        	m_dwAbandonReason = 0;
        	m_PipeListTemp = new List<int>();
        	m_strFileUrl = strFileUrl;
        }

		~CHttpResource()
		{
			Release();
		}

		public void SetTask(IDispatchableTask task)
		{
			m_pTask = task;
			// A resumed task goes on from the end of the data already on disk.
			List<range> done = task.GetDataManagerPtr().GetCompleteRanges().ranges();
			// Only a done range starting at 0 counts: done ranges [0,4096] and [8192,100] start
			// the request at byte 4096.
			if (done.Count > 0 && done[0].pos() == 0)
				m_nCompleteBytes = done[0].length();
			CHttp.Instance.Request(GetCurrentHttpMethod(), m_strFileUrl, this, m_nCompleteBytes, false);
		}

		public IDispatchableTask GetTask()
		{
			return m_pTask;
		}

		public string GetID()
		{
			return m_strFileUrl;
		}

		//暂时只支持HTTP连接，所以返回域名
		public string GetIP()
		{
			return m_strFileUrl;
		}
		
		public UInt16 GetPort()
		{
			// Fixed at 80 whatever the URL says.
			return 80;
		}

		//创建一个数据管道
		public IDataPipe CreatePipe()
		{
			// Each pipe is made in normal mode, not whole-download.
			CHttpPipe pipe = new CHttpPipe(this, false);
			m_PipeList.Add(pipe);
			return pipe;
		}

		//删除一个数据管道
		public void DeletePipe(IDataPipe pipe)
		{
			// Matching indexes are collected first and removed from the highest down, so earlier
			// removals don't shift the ones still to go.
			m_PipeListTemp.Clear ();
			
            for (int i = 0; i < m_PipeList.Count; ++i)
            {
            	if (m_PipeList[i] == pipe)
            	{
            		pipe.Close ();
            		m_PipeListTemp.Add (i);
                }
            }
            for (int i = m_PipeListTemp.Count - 1; i >= 0; --i)
            {
            	m_PipeList.RemoveAt (m_PipeListTemp[i]);
            }
		}

		//允许的管道数
		public UInt32 GetMaxPipeAllow()
		{
			return 1;
		}

		//在使用中的管道数量
		public UInt32 GetPipeCount()
		{
			return (UInt32)m_PipeList.Count;
		}

		//获取管道指针
		public IDataPipe GetPipePtr(UInt32 index)
		{
			if (index < m_PipeList.Count) return m_PipeList[(int)index]; else return null;
		}
		//中止资源的数据交换
		public bool Abandon(UInt32 reason)
		{
			// Pipes are closed but stay in the list; the reason is what IsAbandon checks.
			for (int i = 0; i < m_PipeList.Count; ++i)
            {
            	m_PipeList[i].Close();
            }
            m_dwAbandonReason = reason;
			return true;
		}
		
		//资源是否已经中止了数据交换
		public bool IsAbandon(UInt32 reason)
		{
			reason = m_dwAbandonReason;
            // True once Abandon was called with a nonzero reason.
            return (m_dwAbandonReason == 0 ? false : true);
		}

		//释放资源
		public void Release()
		{
			if (m_PipeList != null)
            {
                for (int i = 0; i < m_PipeList.Count; ++i)
                {
                    m_PipeList[i].Close();
                }
                m_PipeList.Clear();
            }

			if (m_PipeListTemp != null)
			{
				m_PipeListTemp.Clear();
				m_PipeListTemp = null;
			}
			// With the task dropped, later HTTP callbacks return early and OnDataStream returns
			// false.
			m_pTask = null;
		}

		/// <summary>
		/// The body has already gone to the data manager chunk by chunk through OnDataStream;
		/// the task ends once it is all on disk.
		/// </summary>
		public void OnResponse(byte[] pContent, UInt32 dwLen, string url)
		{
			if (m_pTask == null)
			{
				return ;
			}
			CHttpDownloadEventCenter.Instance.OnFileOK(m_pTask);
		}

		public void OnError(UInt32 dwError, string url)
		{
			if (m_pTask == null)
			{
				return ;
			}
			// Failure is recorded only in the download info state; no event goes through the event
			// center.
			CDownloadInfo info = ((CHttpTask)m_pTask).GetDownloadInfo();
			if (info == null)
			{
				return ;
			}
			info.nState = DownloadTaskState.enFailed;
		}

		public void OnLocation(string new_url, string url)
		{
			// The redirect is followed from where the data stands.
			CHttp.Instance.Request(GetCurrentHttpMethod(), new_url, this, m_nCompleteBytes, false);
		}

		/// <summary>
		/// Returns false, which stops the request, once the task has let this resource go.
		/// </summary>
		public bool OnDataStream(byte[] pData, UInt32 dwLen, float fProgress, string url)
		{
			if (m_pTask == null)
			{
				return false;
			}
			// An empty chunk writes nothing but still refreshes the reported byte count.
			if (pData != null && dwLen != 0)
			{
				IDataManager dataMgr = m_pTask.GetDataManagerPtr();
				if (dataMgr == null)
				{
					return false;
				}
				// Chunks are written back to back: 1000 bytes at offset 4096 fill bytes 4096 to
				// 5095 and move the offset to 5096.
				dataMgr.WriteData(m_nCompleteBytes, pData, dwLen);

				m_nCompleteBytes += dwLen;
			}

			CDownloadInfo info = ((CHttpTask)m_pTask).GetDownloadInfo();
			if (info == null)
			{
				return false;
			}
			info.nCompleteBytes = m_nCompleteBytes;
            return true;
		}

		public EMHTTP_METHOD GetCurrentHttpMethod()
		{
			return EMHTTP_METHOD.DLHM_GET;
		}

		private List<CHttpPipe> m_PipeList; 
		private IDispatchableTask m_pTask;
		private UInt32  m_dwAbandonReason;
		private string m_strFileUrl;
		private List<int> m_PipeListTemp;
		private UInt64 m_nCompleteBytes;
	}
}
