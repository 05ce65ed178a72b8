/*
 * Holds every live download task by ID. Create must run before any other call, since it builds the
 * table and resets the ID counter; Close releases each task and drops the table. Tasks are walked
 * with GetFirstDownloadTask and then GetNextDownloadTask, which share one stored dictionary
 * enumerator, so a task added or deleted between those calls makes the next step throw.
 */
using System;
using calrivio.Common;
using System.Collections.Generic;

namespace calrivio.DownloadEngine
{
	public class CDownloadTaskFactory :Singleton<CDownloadTaskFactory>
	{
		//创建任务工厂
		public bool Create()
		{
			m_nTaskIDIndex = 0;
			m_TaskMap = new Dictionary<UInt32, IDownloadTask>();
			return true;
		}
		
		//创建Http任务
        public IDownloadTask CreateHTTPTask(string szFileUrl, string szFileName, string szDownloadDir, bool nResume)
        {
            // Pre-increment makes the first ID 1.
            UInt32 dwTaskID = ++m_nTaskIDIndex;
            IDownloadTask pTask = new CHttpTask(dwTaskID, szFileUrl, szFileName, szDownloadDir, nResume);
            // IDs only grow, so the indexer never replaces an existing entry unless the counter
            // wraps.
            m_TaskMap[dwTaskID] = pTask;
            return pTask;
        }
		
		//获取下载任务
		public IDownloadTask GetTask(UInt32 id)
		{
			IDownloadTask pTask = null;
			if (m_TaskMap.TryGetValue(id, out pTask))
			{
				return pTask;
			}
			else
			{
				return null;
			}
		}

		//删除下载任务
		public bool DeleteTask(UInt32 id)
		{
			IDownloadTask pTask = null;
			if (m_TaskMap.TryGetValue(id, out pTask))
			{
				// The task is released before it leaves the table.
				pTask.Release();
				pTask = null;
				m_TaskMap.Remove(id);
				return true;
			}
			else
			{
				return false;
			}
		}

		//获取任务数
		public int Count()
		{
			return m_TaskMap.Count;
		}
		
		//获取第一个下载任务
        public IDownloadTask GetFirstDownloadTask()
        {
			m_TaskMapIter = m_TaskMap.GetEnumerator ();
			// Starts a fresh enumerator each time, so any earlier walk is abandoned.
			return GetNextDownloadTask();
        }
		
		//获取下一个下载任务
        public IDownloadTask GetNextDownloadTask()
        {
			if(m_TaskMapIter.MoveNext()){
				return m_TaskMapIter.Current.Value;
			}else{
				return null;
			}
        }

		//关闭
		public void Close()
		{
			foreach (var item in m_TaskMap)
			{
				item.Value.Release();
			}
			m_TaskMap.Clear();
			// After this, every lookup needs Create again.
			m_TaskMap = null;
		}
		
		//任务ID索引
		private UInt32 m_nTaskIDIndex;
		//任务表
		private Dictionary<UInt32, IDownloadTask> m_TaskMap;
		private Dictionary<UInt32, IDownloadTask>.Enumerator m_TaskMapIter;
	}
}
