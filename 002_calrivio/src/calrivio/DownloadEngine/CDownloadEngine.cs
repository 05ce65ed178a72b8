/*
 * Front door of the download engine. It starts and stops the shared task factory, connect
 * dispatcher and download dispatcher, and passes each per-task call by ID to the task the factory
 * holds. Initialize must come before any task call, because the factory's task table is only made
 * there; a second Initialize does nothing until Release clears the flag. The per-task calls look
 * the task up first, and an unknown ID gives false, null or uint.MaxValue.
 */
using System;
using calrivio.Common;
using calrivio.FileSystem;

namespace calrivio.DownloadEngine
{
	public class CDownloadEngine : IDownloadEngine
	{
		public CDownloadEngine()
		{
		}
		
        ~CDownloadEngine()
		{
		}
		
		/// <summary>
		/// Returns true also when this engine object was already initialized.
		/// </summary>
		public bool Initialize()
		{
			if(g_bDownloadEngineIntialized){
				return true;
			}
			// The flag lives in this engine object, so only repeated calls on the same object are
			// skipped.
			g_bDownloadEngineIntialized = true;
			
			// The tasks write through the async file frame, which may not be up yet when the
			// engine runs without the update engine.
			AsynIoFrame.Initialize();
			CDownloadTaskFactory.Instance.Create();
			//创建连接连接器
			CConnectDispatcher.Instance.Start();
			//创建分发器
			CDownloadDispatcher.Instance.Start();

			return true;
		}
		
		/// <summary>
		/// Closes the factory first, which releases every task and drops its table, then stops both
		/// dispatchers; Initialize must run again before any task call.
		/// </summary>
		public void Release()
		{
			g_bDownloadEngineIntialized = false;
			CDownloadTaskFactory.Instance.Close();
			//关闭连接连接器
			CConnectDispatcher.Instance.Stop();
			//关闭分发器
			CDownloadDispatcher.Instance.Stop();
		}
		
		//创建一个HTTP下载任务
		public UInt32 CreateHttpDownloadTask(string szFileUrl, string szFileName, string szDownloadDir, bool nResume = false)
		{
			// uint.MaxValue is returned for every failure, the callers' "no task" value.
			if (szFileUrl == null || szFileUrl.Length <= 0)
            {
            	Help_Update.ErrorLn ("CDownloadEngine CreateHttpDownloadTask failed! Incorrect szFileUrl");
            	return uint.MaxValue;
            }
			
			// nResume is handed to the new task as its resume switch.
			IDownloadTask pTask = CDownloadTaskFactory.Instance.CreateHTTPTask(szFileUrl, szFileName, szDownloadDir, nResume);
			if(pTask == null){
				return uint.MaxValue;
			}
			
			// The ID comes from the factory's counter, which starts at 1.
			return pTask.GetTaskID();
		}
		
		//开始下载
		public bool StartDownloadTask(UInt32 id)
		{
			IDownloadTask pTask = CDownloadTaskFactory.Instance.GetTask(id);
			if(pTask == null){
				return false;
			}
			
			return pTask.Start();
		}
		
		//停止下载
		public bool StopDownloadTask(UInt32 id)
		{
			IDownloadTask pTask = CDownloadTaskFactory.Instance.GetTask(id);
			if(pTask == null){
				return false;
			}
			
			return pTask.Stop();
		}
		
		//删除下载任务
		public bool DeleteDownloadTask(UInt32 id)
		{
			// Deleting also releases the task; an unknown ID gives false.
			return CDownloadTaskFactory.Instance.DeleteTask(id);
		}
		
		//获取下载任务信息
		public CDownloadInfo GetDownloadInfo(UInt32 id)
		{
			IDownloadTask pTask = CDownloadTaskFactory.Instance.GetTask(id);
			if(pTask == null){
				return null;
			}
			
			return pTask.GetDownloadInfo();
		}
		
		//获取下载源列表
        public bool GetSourceInfo(UInt32 id, ref SourceInfo[] ppSourceList, ref int nSourceCount)
		{
			IDownloadTask pTask = CDownloadTaskFactory.Instance.GetTask(id);
			if(pTask == null){
				// Only the count is cleared on an unknown ID; the list is left as it was.
				nSourceCount = 0;
				return false;
			}
			
			return pTask.GetSourceInfo(ref ppSourceList, ref nSourceCount);
		}
		
		//添加下载源
		public bool AddSourceToTask(UInt32 nTaskID, EMSourceType enSourceType, string pSourceID, string szIP, UInt16 nPort, int nReserve)
		{
			IDownloadTask pTask = CDownloadTaskFactory.Instance.GetTask(nTaskID);
			if(pTask == null){
				return false;
			}
			
			return pTask.AddSource(enSourceType, pSourceID, szIP, nPort, nReserve);
		}
		
		//设置信息文件信息
        public bool SetFileHashInfo(UInt32 nTaskID, byte[] pHashInfo, uint nInfoLen, int nHashMode, ulong nFileSize)
		{
			IDownloadTask pTask = CDownloadTaskFactory.Instance.GetTask(nTaskID);
			if(pTask == null){
				return false;
			}
			return pTask.SetFileHashInfo(pHashInfo, nInfoLen, nHashMode, nFileSize);
		}
		
		private bool g_bDownloadEngineIntialized = false;
	}
}
