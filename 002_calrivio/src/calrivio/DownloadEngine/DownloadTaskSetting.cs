using System;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
	/// <summary>
	/// Resume snapshot for a task: total size, done and missing ranges, and the file hash.
	/// </summary>
	public class DownloadTaskSetting
	{
		public DownloadTaskSetting()
		{
			// The hash stays null until SetFileHash is called.
			m_nTotalSize = 0;
		}
		
		public DownloadTaskSetting(DownloadTaskSetting setting)
		{
			m_nTotalSize = setting.m_nTotalSize;
		    m_CompeleteRanges = setting.m_CompeleteRanges;
			m_UnDownloadRanges = setting.m_UnDownloadRanges;
			m_strFileHash = setting.m_strFileHash;
		}
		//载入进度文件
		public bool Load(string file)
		{
			return false;
		}
		//保存进度文件
		public bool Save(string file)
		{
			return false;
		}
        //获取完成部分
        public range_queue GetCompeletedRanges()
		{
			return m_CompeleteRanges;
		}
		//设置完成部分
        public void SetCompeletedRanges(range_queue CompleteRanges)
		{
			m_CompeleteRanges = CompleteRanges;
		}
        //获取未下载部分
		public range_queue GetUndownloadRanges()
		{
			return m_UnDownloadRanges;
		}
		//设置未下载部分
        public void SetUndownloadRanges(range_queue UnDownloadRanges)
		{
		    m_UnDownloadRanges = UnDownloadRanges;
		}
		//获取文件总大小
        public UInt64 GetTotalSize()
		{
			return m_nTotalSize;
		}
		//	设置文件总大小
        public void SetTotalSize(UInt64 nTotalSize)
		{
		    m_nTotalSize = nTotalSize;
		}
		//获取文件HASH
		public string GetFileHash()
		{
			return m_strFileHash;
		}

		/// <summary>
		/// Set on the manager's own snapshot, this hash is what saved progress must match.
		/// </summary>
		public void SetFileHash(string szFileHash)
		{
			m_strFileHash = szFileHash;
		}

		private UInt64 m_nTotalSize;
		private range_queue m_CompeleteRanges;
		private range_queue m_UnDownloadRanges;
		private string m_strFileHash;
	}
}
