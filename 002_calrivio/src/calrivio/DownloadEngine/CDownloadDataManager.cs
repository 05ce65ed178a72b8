/*
 * Keeps one downloading file on disk with two range queues: the byte ranges still to fetch and the
 * ranges already written. Initialize must run first. It fixes up the directories, opens the file
 * through the async file frame with this object as its handler, and for resumable tasks restores
 * saved ranges. WriteData takes a range off the to-fetch queue when the write is queued, and
 * HandleWriteSuccess later adds it to the done queue, sets completion once nothing is left to
 * fetch, and saves progress to the .DP file at most once per save interval. Reads are queued as
 * requests, then answered in HandleReadSuccess or dropped in HandleReadFailed.
 */
using System;
using calrivio.Common;
using calrivio.FileSystem;

using READ_REQUEST = calrivio.DownloadEngine.CDownloadDataManager.READ_REQUEST;

namespace calrivio.DownloadEngine
{
	class CDownloadDataManager : IDataManager, IAsyncFileHandler
	{

		#region static variable

		/// <summary>
		/// Compared with differences of Api.GetTickCount() in HandleWriteSuccess, so progress is
		/// saved at most once per this many ticks.
		/// </summary>
		public static readonly int PROGRESS_SAVE_INTERVAL = 60000;
		/// <summary>
		/// Suffix of the progress file in the config directory, whose path is plain concatenation:
		/// "cfg/" + "a.bin" + ".DP" gives "cfg/a.bin.DP".
		/// </summary>
		public static readonly string DP_EXTERN_NAME = ".DP";

		#endregion

		#region IDataManager members

		/// <summary>
		/// Returns false, with the reason logged, when the temp directory can't be created, no
		/// async file can be made, or the file can't be opened; after a failed open the file object
		/// is released and cleared, so Close has nothing left to free.
		/// </summary>
		public bool Initialize(string szFileName, string szTempDir, string szConfigDir, bool bResume)
		{
			m_szFileName = szFileName;
			m_szTempDir = szTempDir;
			m_szConfigDir = szConfigDir;
			m_bSupportResume = bResume;

			// A trailing slash is added to the temp directory before CPath turns it into the full
			// path used both to create the directory and to open the file.
			if (!string.IsNullOrEmpty(m_szTempDir) && m_szTempDir[m_szTempDir.Length - 1] != '/')
			{
				m_szTempDir += '/';
			}

			// The progress path is built by plain concatenation, so the config directory needs
			// this trailing slash.
			if (!string.IsNullOrEmpty(m_szConfigDir) && m_szConfigDir[m_szConfigDir.Length - 1] != '/')
			{
				m_szConfigDir += '/';
			}

            CPath path = new CPath(m_szTempDir, true, 0, 0);
            CPath.ToggleFullPath(ref path);
            m_szTempDir = path.str;

            // Failure is tolerated when the update engine's last error is 183; any other error,
            // or no update engine, stops initialization.
            calrivio.UpdateEngine.CUpdateEngine engine = Help_Update.GetUpdateEngine();
            if (!CPath.CreateDirectoryRecursive(m_szTempDir) && (engine == null || engine.GetLastError() != 183))
			{
				Help_Update.ErrorLn("Create directory failed!" + m_szTempDir + " error=" + (engine == null ? 0 : engine.GetLastError()));
				return false;
			}

			m_pFile = AsynIoFrame.CreateAsyncFile();
			if (m_pFile == null)
			{
				Help_Update.ErrorLn("CreateAsynFile failed!");
				return false;
			}

			string file = string.Format("{0}/{1}", m_szTempDir, m_szFileName);
			// Opened for both reading and writing, with this manager as the handler that receives
			// the HandleRead and HandleWrite callbacks.
			if (!m_pFile.Open (file, EMOpenMode.READ | EMOpenMode.WRITE, this))
			{
				Help_Update.ErrorLn("Open file failed!" + file);
				m_pFile.Release();
				m_pFile = null;
				return false;
			}

			// With no size known yet, a placeholder size of 1 gives a to-fetch queue of [0,1) and
			// an empty done range; a later SetFileSize(1000) then appends range(1, 999), so the
			// queue covers all 1000 bytes.
			if (m_nTotalSize == 0)
			{
				m_nTotalSize = 1;
				m_UndownloadRanges = new range_queue (new range (0, m_nTotalSize));
				m_CompleteRanges = new range_queue (new range (0, 0));
			}

			// A resumed task takes the progress saved beside the file, when it still fits.
			if (m_bSupportResume)
			{
				DownloadTaskSetting setting = new DownloadTaskSetting();
				// VerifyLoadedProgress checks against the total size held at this moment (1 when
				// no size was set earlier), so saved progress is only taken when its saved total
				// matches it.
				if (setting.Load(string.Format("{0}{1}{2}", m_szConfigDir, m_szFileName, DP_EXTERN_NAME)) && VerifyLoadedProgress(setting))
				{
					m_CompleteRanges = setting.GetCompeletedRanges();
					m_UndownloadRanges = setting.GetUndownloadRanges();
				}
			}

			return true;
		}

		public string GetErrorMessage()
		{
			return m_szErrorMsg;
		}

		/// <summary>
		/// Growing appends the new tail to the to-fetch queue, e.g. going from 1 to 1000 adds
		/// range(1, 999). A size that is not larger passes [0, nFileSize) to same() and replaces
		/// the total, so a shrink is also accepted.
		/// </summary>
		public void SetFileSize(UInt64 nFileSize)
		{
			if (m_nTotalSize < nFileSize)
			{
				m_UndownloadRanges.Add(new range(m_nTotalSize, nFileSize - m_nTotalSize));
				m_nTotalSize = nFileSize;
			}
			else
			{
				m_UndownloadRanges.same(new range(0, nFileSize));
				m_nTotalSize = nFileSize;
			}
		}

        /// <summary>
        /// The hash is kept in m_SettingFile, so it is both what loaded progress is checked against
        /// and what the next save writes.
        /// </summary>
        public void SetFileHash(string szHash)
        {
            m_SettingFile.SetFileHash(szHash);
        }

		/// <summary>
		/// Rejects saved progress when the open file is empty, when the saved total differs from
		/// the current one, or when a hash was set through SetFileHash and the saved hash differs;
		/// with no hash set, any saved hash is accepted.
		/// </summary>
		public bool VerifyLoadedProgress(DownloadTaskSetting setting)
		{
			if (m_pFile.Size() == 0)
			{
				Help_Update.ErrorLn("载入进度失败,文件不存在");
				return false;
			}

			if (setting.GetTotalSize() != m_nTotalSize)
			{
				Help_Update.ErrorLn("载入进度失败,文件大小不匹配" + setting.GetTotalSize() + " != " + m_nTotalSize);
				return false;
			}

			if (!string.IsNullOrEmpty(m_SettingFile.GetFileHash()) && string.Compare(setting.GetFileHash(), m_SettingFile.GetFileHash()) != 0)
			{
				Help_Update.ErrorLn("载入进度失败,哈西值不匹配" + setting.GetFileHash() + " != " + m_SettingFile.GetFileHash());
				return false;
			}

			return true;
		}

        public void Close()
        {
            if (m_pFile != null)
            {
                m_pFile.Release();
                m_pFile = null;
            }
        }

		public UInt64 GetTotalSize()
		{
            return m_nTotalSize;
		}

        public range_queue GetCompleteRanges()
		{
            return m_CompleteRanges;
		}

        /// <summary>
        /// A copy: the pipes and the dispatcher narrow and subtract what they get for their own
        /// bookkeeping, which must not change this manager's ranges.
        /// </summary>
        public range_queue GetUndownloadRanges()
		{
			// Each range is rebuilt from its pos and length, so the copy shares no range object
			// with the manager.
			return new range_queue(m_UndownloadRanges.ranges().ConvertAll(r => new range(r.pos(), r.length())));
		}

		/// <summary>
		/// Puts ranges back to be fetched: they leave the done queue, join the to-fetch queue, and
		/// the completed flag is cleared.
		/// </summary>
		public void AddUndownloadRanges(range_queue ranges)
		{
			m_bCompleted = false;

			m_CompleteRanges.Subtract (ranges);
			m_UndownloadRanges.Add (ranges);
		}

        public void WriteData(UInt64 nPos, byte[] pData, uint nLen)
		{
			// The range leaves the to-fetch queue at once, before the async write ends; only
			// HandleWriteSuccess marks it done, and HandleWriteFailed puts it back.
			m_UndownloadRanges.Subtract(new range(nPos, nLen));
			m_pFile.Write(nPos, pData, (int)nLen, null);
		}

        /// <summary>
        /// The request is remembered so HandleReadSuccess can hand the bytes to pResult; the return
        /// value only says whether the read was queued.
        /// </summary>
        public bool ReadData(UInt64 nPos, uint nLen, IDataReadHandler pResult, uint nUserData)
		{
			READ_REQUEST request = new READ_REQUEST();

			request.nPos = nPos;
			request.nLen = nLen;
			request.pHandler = pResult;
			request.nUserData = nUserData;

			m_ReadRequest.Add (request);

			return m_pFile.Read((uint)nPos, (int)nLen, null);
		}

		public bool IsAllCompleted()
		{
			return m_bCompleted;
		}

        /// <summary>
        /// Answers each pending request whose range lies wholly inside the bytes read, then drops
        /// it, stepping the index back so the next item isn't skipped. For example, a read at 100
        /// of 50 bytes answers a request at 120 for 10 bytes (130 ≤ 150) but not one at 120 for 40
        /// (160 &gt; 150). Requests with no handler stay queued.
        /// </summary>
        public void HandleReadSuccess(IAsyncFile file, UInt64 pos, byte[] data, int len, object userdata)
		{
			for (int i = 0; i < m_ReadRequest.Count; ++i)
			{
				READ_REQUEST request = m_ReadRequest[i];
				if (request.nPos >= pos && (request.nPos + request.nLen) <= (pos + (uint)len))
				{
					if (request.pHandler != null)
					{
                        byte[] newData = new byte[data.Length - (long)request.nPos + (long)pos];

                        Buffer.BlockCopy(data, (int)(request.nPos - pos), newData, 0, newData.Length);

                        request.pHandler.onReadResult(true, request.nPos, newData, request.nLen, request.nUserData);

						m_ReadRequest.RemoveAt(i);
						--i;
					}
				}
			}
		}

        public void HandleWriteSuccess(IAsyncFile file, UInt64 pos, int len, object userdata)
		{
			// Completion is judged from the to-fetch queue, which WriteData already shrank, so the
			// flag can turn true while other writes are still pending.
			m_CompleteRanges.Add(new range(pos, (UInt64)len));
			if (m_UndownloadRanges.all_range_length() == 0)
			{
				m_bCompleted = true;
			}

			if (m_bSupportResume)
			{
				// m_dwLastSaveTime starts at 0, so the first save happens on the first successful
				// write once the tick count exceeds the interval.
				if ((Api.GetTickCount() - m_dwLastSaveTime) > PROGRESS_SAVE_INTERVAL)
				{
					m_SettingFile.SetCompeletedRanges(m_CompleteRanges);
					m_SettingFile.SetUndownloadRanges(m_UndownloadRanges);
					m_SettingFile.SetTotalSize(m_nTotalSize);

					string file_path = string.Format("{0}{1}{2}", m_szConfigDir, m_szFileName, DP_EXTERN_NAME);

					m_SettingFile.Save(file_path);
					m_dwLastSaveTime = (uint)Api.GetTickCount();
				}
			}
        }

        /// <summary>
        /// Drops each request whose position and length match the failed read exactly; its handler
        /// is not called.
        /// </summary>
        public void HandleReadFailed(IAsyncFile file, uint err, UInt64 pos, int expect_bytes, object userdata)
		{
			for (int i = 0; i < m_ReadRequest.Count; ++i)
			{
				READ_REQUEST request = m_ReadRequest[i];
				if (request.nPos == pos && request.nLen == expect_bytes)
				{
					m_ReadRequest.RemoveAt(i);
					--i;
				}
			}
        }

        public void HandleWriteFailed(IAsyncFile file, uint err, UInt64 pos, int len, object userdata)
		{
			// A failed write puts its range back among those to fetch; the done queue is left as
			// it was.
			m_UndownloadRanges.Add(new range(pos, (UInt64)len));
		}

        #endregion

        public CDownloadDataManager()
		{
			m_nTotalSize = 0;
			m_pFile = null;
			m_bCompleted = false;
			m_bSupportResume = false;
		    m_dwLastSaveTime = 0;
			m_CompleteRanges = new range_queue ();
			m_UndownloadRanges = new range_queue ();
			m_SettingFile = new DownloadTaskSetting ();
			m_ReadRequest = new System.Collections.Generic.List<READ_REQUEST>();
		}

		~CDownloadDataManager()
		{
            Close();
		}

		/// <summary>
		/// One pending read: the range asked for, the handler that gets the bytes, and a caller
		/// value passed back unchanged to onReadResult.
		/// </summary>
		public struct READ_REQUEST
		{
			public UInt64 nPos;
			public uint nLen;
			public IDataReadHandler pHandler;
			public uint nUserData;
		}

		private UInt64 m_nTotalSize;
		private string m_szFileName;
		private string m_szTempDir;
		private string m_szConfigDir;
		private string m_szErrorMsg;
		private range_queue m_CompleteRanges;
		private range_queue m_UndownloadRanges;
		private bool m_bCompleted;
		private bool m_bSupportResume;
		private IAsyncFile m_pFile;
		private DownloadTaskSetting m_SettingFile;
		private uint m_dwLastSaveTime;
		/// <summary>
		/// Pending reads in the order they were asked, matched by range in the read callbacks.
		/// </summary>
		private System.Collections.Generic.List<READ_REQUEST> m_ReadRequest;
	}
}
