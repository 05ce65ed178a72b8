using System;
using calrivio.Common;
using System.Collections.Generic;

namespace calrivio.DownloadEngine
{
	/// <summary>
	/// Shared sink for HTTP download events; only errors have an effect, and they are only logged.
	/// </summary>
	public class CHttpDownloadEventCenter : Singleton<CHttpDownloadEventCenter>, IHttpDownloadEventHandler
	{
		public void OnGetFileSize(IDispatchableTask task, UInt64 nFileSize)
		{
		}
		
		public void OnRecvData(IDispatchableTask task, string strUrl, UInt64 offset, byte[] data, UInt32 dataLen)
		{
		}
		
		public void OnFileOK(IDispatchableTask task)
		{
		}
		
		/// <summary>
		/// Only the message is logged, not the error code.
		/// </summary>
		public void OnDownloadError(IDispatchableTask task, Int32 nErrorCode, string szErrorMsg)
		{
			Help_Update.ErrorLn(szErrorMsg);
		}
		
		public void AddListener(IDispatchableTask task, IHttpDownloadEventHandler handler)
		{
		}
		
		public void RemoveListener(IDispatchableTask task, IHttpDownloadEventHandler handler)
		{
		}
		
		private Dictionary<calrivio.Common.IDispatchableTask, List<IHttpDownloadEventHandler>> m_Listeners;
	}
}
