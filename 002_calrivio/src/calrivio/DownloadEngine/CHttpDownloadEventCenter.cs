/*
 * Hands each HTTP download event to the handlers registered for the task it concerns; a task with
 * no handlers gets nothing. Listeners are kept per task in the order added, with no duplicates,
 * and a task's entry goes away when its last listener is removed. Error events are logged before
 * they are passed on.
 */
using System;
using calrivio.Common;
using System.Collections.Generic;

namespace calrivio.DownloadEngine
{
	/// <summary>
	/// Shared hub for HTTP download events: each event goes to the listeners added for its task.
	/// </summary>
	public class CHttpDownloadEventCenter : Singleton<CHttpDownloadEventCenter>, IHttpDownloadEventHandler
	{
		public void OnGetFileSize(IDispatchableTask task, UInt64 nFileSize)
		{
			foreach (IHttpDownloadEventHandler handler in GetListeners(task))
				handler.OnGetFileSize(task, nFileSize);
		}
		
		public void OnRecvData(IDispatchableTask task, string strUrl, UInt64 offset, byte[] data, UInt32 dataLen)
		{
			foreach (IHttpDownloadEventHandler handler in GetListeners(task))
				handler.OnRecvData(task, strUrl, offset, data, dataLen);
		}
		
		public void OnFileOK(IDispatchableTask task)
		{
			foreach (IHttpDownloadEventHandler handler in GetListeners(task))
				handler.OnFileOK(task);
		}
		
		public void OnDownloadError(IDispatchableTask task, Int32 nErrorCode, string szErrorMsg)
		{
			// The message is logged even when no listener is registered for the task.
			Help_Update.ErrorLn(szErrorMsg);
			foreach (IHttpDownloadEventHandler handler in GetListeners(task))
				handler.OnDownloadError(task, nErrorCode, szErrorMsg);
		}
		
		public void AddListener(IDispatchableTask task, IHttpDownloadEventHandler handler)
		{
			List<IHttpDownloadEventHandler> list;
			if (!m_Listeners.TryGetValue(task, out list))
			{
				list = new List<IHttpDownloadEventHandler>();
				m_Listeners.Add(task, list);
			}
			// Adding the same handler twice for a task keeps one entry, so it gets each event
			// once.
			if (!list.Contains(handler))
				list.Add(handler);
		}
		
		public void RemoveListener(IDispatchableTask task, IHttpDownloadEventHandler handler)
		{
			List<IHttpDownloadEventHandler> list;
			// The task's entry is dropped only when this call really removed a handler and none
			// are left.
			if (m_Listeners.TryGetValue(task, out list) && list.Remove(handler) && list.Count == 0)
				m_Listeners.Remove(task);
		}

		// A copy, so a listener may remove itself while the event is handed on.
		private IHttpDownloadEventHandler[] GetListeners(IDispatchableTask task)
		{
			List<IHttpDownloadEventHandler> list;
			// An unknown task yields an empty array, so the event loops do nothing.
			return m_Listeners.TryGetValue(task, out list) ? list.ToArray() : new IHttpDownloadEventHandler[0];
		}
		
		/// <summary>
		/// Keyed by task object, so lookups use the task's own equality.
		/// </summary>
		private Dictionary<calrivio.Common.IDispatchableTask, List<IHttpDownloadEventHandler>> m_Listeners = new Dictionary<IDispatchableTask, List<IHttpDownloadEventHandler>>();
	}
}
