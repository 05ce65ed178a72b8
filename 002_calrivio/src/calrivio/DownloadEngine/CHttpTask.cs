/*
 * Runs one HTTP download from a single URL into a local directory and checks the finished file
 * against a SHA1 hash. The constructor derives the file name and an expected size. Start opens the
 * data manager, marks the task started, registers the URL as a source with the connect dispatcher
 * and starts a one-second timer. Transfer events arrive through the IHttpDownloadEventHandler
 * methods: an error marks the task failed, and the end of the body only sets a flag. OnTimer polls
 * that flag, starts and waits on the hash verifier, and sets the final state, while Stop takes
 * down what Start set up. m_nState and CDownloadInfo.nState are updated together, so callers of
 * GetDownloadInfo see each change.
 */
using System;
using calrivio.Common;

namespace calrivio.DownloadEngine
{
    internal class CHttpTask : IDownloadTask, IDispatchableTask, IHttpDownloadEventHandler, ITimerHandler
    {
        ~CHttpTask()
        {
        }

        private uint m_nTaskID;
        private CDownloadDataManager m_DataManager;
        private CResourceManager m_ResourceManager;
        private SHA1_HashVerifier m_HashVerifier;
        private string m_strFileName;
        private string m_strRawUrl;
        private string m_strDownloadDir;
        private bool m_bResume;
        private DownloadTaskState m_nState;
        private CDownloadInfo m_DownloadInfo;
        private bool m_bFileOK;

        public CHttpTask(uint id ,string szFileUrl , string szFileName , string szDownloadDir , bool nResume)
        {
            m_nTaskID = id;
            m_strRawUrl = szFileUrl;
            m_strDownloadDir = szDownloadDir;
            m_bResume = nResume;
            m_nState = DownloadTaskState.enIdle;

            m_DataManager = new CDownloadDataManager();
            m_ResourceManager = new CResourceManager();
            m_HashVerifier = new SHA1_HashVerifier();

            if (szFileName.Length > 0)
            {
                m_strFileName = szFileName;
            }
            else
            {
                m_strFileName = m_strRawUrl ;
                int pos = m_strRawUrl.LastIndexOf(@"/");
                if(pos > 0 && pos < m_strRawUrl.Length)
                {
                    m_strFileName = m_strRawUrl.Substring(pos + 1) ;
                }

                pos = m_strFileName.LastIndexOf(@"?");
                if(pos > 0 && pos < m_strFileName.Length)
                {
                    m_strFileName = m_strFileName.Substring(0 , pos) ;
                }
            }

            m_DownloadInfo = new CDownloadInfo();
            // The expected size comes from the running update engine's remote version. Without
            // one (or without an update engine), nTotalBytes stays 0 until SetFileHashInfo
            // supplies a size.
            calrivio.UpdateEngine.CUpdateEngine engine = Help_Update.GetUpdateEngine();
            if (engine != null)
            {
                REMOTE_VERSION remoteVer = engine.GetRemoteVersion();
                if (remoteVer == null)
                {
                    Help_Update.ErrorLn("UpdateFlow_Download Run pRemoteVer==null");
                }
                else
                {
                    m_DownloadInfo.nTotalBytes = (ulong)remoteVer.nFileSize;
                }
            }
        }

        public uint GetTaskID()
        {
            return m_nTaskID;
        }

        public bool Start()
        {
            // The listener is registered before the data manager is opened. If opening fails, the
            // error is raised through the event center and Start returns false with the state
            // still idle.
            CHttpDownloadEventCenter.Instance.AddListener(this , this) ;

            if(!m_DataManager.Initialize(m_strFileName , m_strDownloadDir , m_strDownloadDir , m_bResume))
            {
                CHttpDownloadEventCenter.Instance.OnDownloadError(this, -1, "Initialize data manager failed!");
                return false ;
            }

            // The state must be enStarted before AddSource runs, because AddSource refuses sources
            // in any other state; the raw URL then becomes the task's first source.
            m_nState = DownloadTaskState.enStarted ;
            m_DownloadInfo.nState = m_nState;
            AddSource(EMSourceType.enSourceTypeHTTP , m_strRawUrl , "" , 0 , 0) ;
            // Timer id 1 fires every 1000 ms and calls OnTimer until Stop removes it.
            Help_Update.GetTimerAxis().AddTimer(this, (int)EMTimerDef.Update_Timer, (int)EMTimerDef.Update_Interval, "CHttpTask");

            return true ;
        }

        public bool Pause()
        {
            return false ;
        }

        public bool Resume()
        {
            return false ;
        }

        public bool Stop()
        {
            m_nState = DownloadTaskState.enStoped ;
            m_DownloadInfo.nState = m_nState;
            m_DataManager.Close() ;

            // Each resource is removed from the dispatcher and released before the list is
            // cleared. After that, the listener and the timer are removed.
            IDataResource pRes = m_ResourceManager.GetFirstResource() ;
            while(pRes != null)
            {
                CConnectDispatcher.Instance.RemoveResource(this , pRes) ;
                pRes.Release() ;
                pRes = m_ResourceManager.GetNextResource() ;
            }
            m_ResourceManager.ClearAllResource() ;

            CHttpDownloadEventCenter.Instance.RemoveListener(this , this) ;

            Help_Update.GetTimerAxis().RemoveTimer(this, (int)EMTimerDef.Update_Timer);
            return true ;
        }

        public CDownloadInfo GetDownloadInfo()
        {
            return m_DownloadInfo ;
        }

        public bool GetSourceInfo(ref SourceInfo[] ppSrcList, ref int nCount)
        {
            return false ;
        }

        /// <summary>
        /// Sources are keyed by pSourceID: a second call with the same ID adds nothing but still
        /// returns true.
        /// </summary>
        public bool AddSource(EMSourceType enSourceType , string pSourceID , string szIP , ushort nPort , int nReserve)
        {
            if(m_nState != DownloadTaskState.enStarted)
                return false ;

            if(m_ResourceManager.FindResource(pSourceID) == null)
            {
                CHttpResource pResource = new CHttpResource(pSourceID) ;
                pResource.SetTask(this) ;
                m_ResourceManager.AddResource(pResource) ;
                CConnectDispatcher.Instance.AddResource(this , pResource) ;
            }
            
            return true ;
        }

        /// <summary>
        /// Only a 20-byte whole-file hash is copied into the download info, and only then is
        /// nTotalBytes overridden. The size and hash also go to the data manager (the verifier
        /// reads that many bytes; saved progress must match the hash). Every mode is passed to
        /// the verifier, and its answer is returned.
        /// </summary>
        public bool SetFileHashInfo(byte[] pHashInfo, uint nInfoLen, int nHashMode, ulong nFileSize)
        {
            // A size of 0 leaves the data manager's size as it was, but a 20-byte SHA1 hash below
            // still sets nTotalBytes to 0.
            if (nFileSize > 0)
                m_DataManager.SetFileSize(nFileSize);
            // The data manager gets hyphenated hex over all nInfoLen bytes, e.g. "0A-1B-...", so a
            // block-hash list is passed as one long string.
            m_DataManager.SetFileHash(BitConverter.ToString(pHashInfo, 0, (int)nInfoLen));

            if(nInfoLen == 20 && nHashMode == (int)EMHASH_MODE.HASH_MODE_SHA1)
            {
                if (m_DownloadInfo.TaskHash == null)
                    m_DownloadInfo.TaskHash = new byte[nInfoLen];
                Array.Copy(pHashInfo, m_DownloadInfo.TaskHash, nInfoLen);
                m_DownloadInfo.nTotalBytes = nFileSize;
            }

            return m_HashVerifier.SetHashInfo(pHashInfo , nInfoLen , nHashMode) ;
        }

        public void Release()
        {
            Stop() ;
        }

        public void OnGetFileSize(IDispatchableTask task, ulong nFileSize)
        {
        }

        public void OnRecvData(IDispatchableTask task, string strUrl, ulong offset, byte[] data, uint dataLen)
        {
        }
        /// <summary>
        /// The whole body has gone to the data manager; OnTimer ends the task once it is on disk.
        /// </summary>
        public void OnFileOK(IDispatchableTask task)
        {
            m_bFileOK = true;
        }

        /// <summary>
        /// Once the task has failed it no longer passes OnTimer's first check, so OnTimer neither
        /// starts nor reads a verification after an error.
        /// </summary>
        public void OnDownloadError(IDispatchableTask task, int nErrorCode, string szErrorMsg)
        {
            m_nState = DownloadTaskState.enFailed;
            m_DownloadInfo.nState = m_nState;
            m_DownloadInfo.szErrorMsg = szErrorMsg;
        }

        public IDataManager GetDataManagerPtr()
        {
            return m_DataManager;
        }

        public CResourceManager GetResourceManager()
        {
            return m_ResourceManager ;
        }

        public object GetFileInfo()
        {
            return null;
        }

        /// <summary>
        /// Once the whole body is on disk the task ends: finished, or, when a hash was given,
        /// finished or failed by what the verifier finds. The file is then released.
        /// </summary>
        public void OnTimer(TimerInfo ti)
        {
            // Goes on only while the task is still started, OnFileOK has arrived, and the data
            // manager's complete ranges add up to at least nCompleteBytes; otherwise the tick does
            // nothing.
            if (m_DownloadInfo.nState != DownloadTaskState.enStarted || !m_bFileOK
                || m_DataManager.GetCompleteRanges().all_range_length() < m_DownloadInfo.nCompleteBytes)
                return;

            // Runs once a second. An idle verifier is started over the whole file and the tick
            // ends, and a pending one is waited for. A failed one fails the task with "Hash not
            // match", and any other state finishes it.
            switch ((EMHASH_VERIFY)m_HashVerifier.GetVerifyState())
            {
                case EMHASH_VERIFY.HASH_VERIFY_STATE_IDLE:
                    m_HashVerifier.StartVerify(m_DataManager, 0, (uint)m_DataManager.GetTotalSize());
                    return;
                case EMHASH_VERIFY.HASH_VERIFY_STATE_PENDING:
                    return;
                case EMHASH_VERIFY.HASH_VERIFY_STATE_FAILED:
                    m_nState = DownloadTaskState.enFailed;
                    m_DownloadInfo.szErrorMsg = "Hash not match";
                    break;
                default:
                    m_nState = DownloadTaskState.enFinished;
                    break;
            }
            m_DownloadInfo.nState = m_nState;
            // After this the state is no longer enStarted, so later ticks return at the first
            // check until Stop removes the timer.
            m_DataManager.Close();
        }

        private enum EMTimerDef
        {
            Update_Timer = 1,
            Update_Interval = 1000,   //更新间隔时间单位是毫秒
        };
    }
}
