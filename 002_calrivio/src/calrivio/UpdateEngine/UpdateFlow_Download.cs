/*
 * Downloads the package of the current remote version and then hands off to the Execute flow. Run
 * normalizes the temp directory. It goes straight to Execute when the first HTTP resource is
 * already present with the right hash, or when there is nothing to download. Otherwise it creates
 * an HTTP task, attaches whole-file and per-block SHA-1 data, starts the task, adds each HTTP URL
 * as a source and registers a 500 ms timer. OnTimer polls the task: while it runs, it shows
 * progress; when it finishes, it checks the file hash and queues Execute; when it fails, it
 * deletes the task and shows an OK box. uint.MaxValue in m_dwTaskID means no task, and Release
 * relies on that.
 */
namespace calrivio.UpdateEngine
{
    //下载远程版本文件流程
    public class UpdateFlow_Download : calrivio.Common.IUpdateFlow, ITimerHandler
    {
        private int m_nProject;
        /// <summary>
        /// Download task id, or uint.MaxValue when no task exists; Release deletes the task only if
        /// this holds a real id.
        /// </summary>
        private uint m_dwTaskID;
        /// <summary>
        /// Complete bytes seen at the previous poll, used as the speed baseline. In first-run mode
        /// it is overwritten with the scaled byte count that is shown to the user.
        /// </summary>
        private ulong m_nCompleteBytes;
        /// <summary>
        /// Sum of P2P and P2S bytes at the previous poll, the second speed baseline.
        /// </summary>
        private ulong m_nDownloadedBytes;
        private uint m_dwGetTickCount;
        /// <summary>
        /// These three are set only on the HTTP path; while they are empty, IsDownloadedFileValid
        /// accepts the file.
        /// </summary>
        private string m_strHashDir;
        private string m_strFileName;
        private string m_strExpectedHash;

        /// <summary>
        /// True unless the AppFristRun preference is 1; it switches OnTimer to the rescaled
        /// progress display.
        /// </summary>
        private bool m_bAppFristRun;

        public UpdateFlow_Download(int id)
        {
            m_nProject = id;
            m_dwTaskID = uint.MaxValue;
            m_nCompleteBytes = 0;
            m_dwGetTickCount = 0;
            m_nDownloadedBytes = 0;
            m_strHashDir = "";
            m_strFileName = "";
            m_strExpectedHash = "";

            m_bAppFristRun = false;
        }

        /// <summary>
        /// Passes without checking when either the expected hash or the file name is empty.
        /// Otherwise it hashes the file in the temp directory and requires an exact string match.
        /// </summary>
        private bool IsDownloadedFileValid()
        {
            if (string.IsNullOrEmpty(m_strExpectedHash) || string.IsNullOrEmpty(m_strFileName))
                return true;
            string fileHash = calrivio.Common.Help_Update.CheckFileExit(m_strHashDir, m_strFileName);
            return !string.IsNullOrEmpty(fileHash) && fileHash == m_strExpectedHash;
        }

        public bool CanExit()
        {
            return true;
        }

        private void kill_process(string exename)
        {

        }

        //开始下载文件 
        public bool Run()
        {
            TRACE.TraceLn("UpdateFlow_Download running...");

            // 判断是否为第一次安装启动，进度条加快
            if (IniHelper.PlayerPrefGetInt("AppFristRun", 0) == 1)
            {
                m_bAppFristRun = false;
            }
            else
            {
                m_bAppFristRun = true;
            }

            calrivio.Common.Help_Update.GetUpdateEngine().OutputMsg(calrivio.Common.UpdateDef.UPDATE_MSG_DOWNLOAD_FILES);

            calrivio.Common.UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);

            if (project == null)
            {
                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_Download Run: project==null ,m_nProject=" + m_nProject);
                return false;
            }

            calrivio.Common.REMOTE_VERSION pRemoteVer = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersion();

            if (pRemoteVer == null)
                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_Download Run pRemoteVer==null");
            int nVer = pRemoteVer.nVersion;

            CPath x = new CPath(project.strTempDir, true, 0, 0);
            x.normalize();
            project.strTempDir = x.str;

            // Adds a trailing slash, so "tmp" becomes "tmp/" and root + directory + file name
            // joins correctly.
            if (project.strTempDir != "" && project.strTempDir[project.strTempDir.Length - 1] != '/')
                project.strTempDir += '/';
            string remoteurl, strTempDir;
            // A package left over from an earlier run with a matching hash skips the download
            // entirely.
            if (pRemoteVer.strHttpResources.Count > 0)
            {
                string fileName = pRemoteVer.strHttpResources[0].Substring(pRemoteVer.strHttpResources[0].LastIndexOf('/') + 1);
                string fileNameHash = calrivio.Common.Help_Update.CheckFileExit(x.str, fileName);
                if (!string.IsNullOrEmpty(fileNameHash) && pRemoteVer.strFileHash == fileNameHash)
                {
                    strTempDir = Singleton<UpdateScheme>.Instance.GetRootDir() + project.strTempDir;
                    Singleton<UpdateScheme>.Instance.SetDownloadDir(strTempDir);

                    calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Execute(m_nProject));
                    calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
                    return true;
                }

            }

            // An empty torrent file selects the HTTP path.
            if (pRemoteVer.strTorrentFile == "")
            {
                if (pRemoteVer.strHttpResources.Count <= 0)
                {
                    calrivio.Common.Help_Update.GetUpdateEngine().OutputLog(Api._GT("没有文件需要下载"));

                    calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Execute(m_nProject));
                    calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
                    return true;
                }

                remoteurl = pRemoteVer.strHttpResources[0];
                strTempDir = Singleton<UpdateScheme>.Instance.GetRootDir() + project.strTempDir;

                Singleton<UpdateScheme>.Instance.SetDownloadDir(strTempDir);

                m_strHashDir = x.str;
                m_strFileName = remoteurl.Substring(remoteurl.LastIndexOf('/') + 1);
                m_strExpectedHash = pRemoteVer.strFileHash;

                // The file is saved under root + temp directory, and the task id is kept for
                // polling, hash setup and Release.
                m_dwTaskID = calrivio.Common.Help_Update.GetDownloadEngine().CreateHttpDownloadTask(remoteurl, "", strTempDir, true);
                // The SHA-1 hashes go to the task, whose verifier checks the file once it is down.
                if (pRemoteVer.strFileHash.Length == 40)
                {
                    string file_hash = Api.HexString2BinString(pRemoteVer.strFileHash, 20);
                    calrivio.Common.Help_Update.GetDownloadEngine().SetFileHashInfo(m_dwTaskID, System.Text.Encoding.GetEncoding(28591).GetBytes(file_hash), 20,
                        (int)calrivio.Common.EMHASH_MODE.HASH_MODE_SHA1, (ulong)pRemoteVer.nFileSize);
                }

                // Each 40-character hex block hash becomes 20 bytes, so block_count is half the
                // string length: two hashes (80 chars) give 40 bytes.
                if (pRemoteVer.strBlockHash.Length != 0 && pRemoteVer.strBlockHash.Length % 40 == 0)
                {
                    int block_count = pRemoteVer.strBlockHash.Length / 2;
                    string block_hash = Api.HexString2BinString(pRemoteVer.strBlockHash, block_count);
                    calrivio.Common.Help_Update.GetDownloadEngine().SetFileHashInfo(m_dwTaskID, System.Text.Encoding.GetEncoding(28591).GetBytes(block_hash), (uint)block_count,
                        (int)calrivio.Common.EMHASH_MODE.HASH_BLOCK_SHA1, (ulong)pRemoteVer.nFileSize);
                }
            }
            else
            {
                // 取得更新文件名
                string szRemoteFile = pRemoteVer.strTorrentFile;

                // On this path, no task is created, so m_dwTaskID stays uint.MaxValue.
                int t = szRemoteFile.LastIndexOf('/');
                if (t >= 0 && t < szRemoteFile.Length)
                    szRemoteFile = szRemoteFile.Substring(t + 1);

                // 将文件保存到临时目录               
                strTempDir = Singleton<UpdateScheme>.Instance.GetRootDir() + project.strTempDir;
                szRemoteFile = strTempDir + szRemoteFile;
            }

            if (m_dwTaskID != uint.MaxValue)
            {
                // If the task fails to start, the error text from the task info is reported and
                // Run returns false before any timer is registered.
                if (!calrivio.Common.Help_Update.GetDownloadEngine().StartDownloadTask(m_dwTaskID))
                {
                    calrivio.Common.CDownloadInfo tmp = calrivio.Common.Help_Update.GetDownloadEngine().GetDownloadInfo(m_dwTaskID);
                    string szMessage = (string.Format(calrivio.Common.UpdateDef.UPDATE_MSG_DOWNLOAD_ERROR, tmp.szErrorMsg));

                    calrivio.Common.Help_Update.GetUpdateEngine().OutputErrorMsg(szMessage, 1);
                    kill_process("yzonline_update.exe");
                    return false;
                }
            }
            else
            {
                kill_process("yzonline_update.exe");
            }


            // 添加源，在mirror之前先添加source，为了后续添加mirror时能够复制source
            for (int i = 0; i < pRemoteVer.strHttpResources.Count; ++i)
            {
                remoteurl = pRemoteVer.strHttpResources[i];
                calrivio.Common.Help_Update.GetDownloadEngine().AddSourceToTask(m_dwTaskID, calrivio.Common.EMSourceType.enSourceTypeHTTP, remoteurl, "", 0, 0);
            }

            calrivio.Common.Help_Update.GetUpdateEngine().SetIsHaveNewVer(true);

            // 添加下载进度消息响应
            calrivio.Common.Help_Update.GetTimerAxis().AddTimer(this, 0, 500, "UpdateFlow_Download");

            return true;
        }

        public void Release()
        {
            if (m_dwTaskID != uint.MaxValue)
            {
                calrivio.Common.Help_Update.GetDownloadEngine().DeleteDownloadTask(m_dwTaskID);
                m_dwTaskID = uint.MaxValue;
            }

            // 移除消息响应
            calrivio.Common.Help_Update.GetTimerAxis().RemoveTimer(this, 0);
        }

        public void SetFlag(calrivio.Common.EMUpateFlowFlag flag, bool bState)
        {
        }

        public bool GetFlag(calrivio.Common.EMUpateFlowFlag flag)
        {
            return false;
        }

        public void OnTimer(TimerInfo ti)
        {
            calrivio.Common.CDownloadInfo pInfo = calrivio.Common.Help_Update.GetDownloadEngine().GetDownloadInfo(m_dwTaskID);
            if (pInfo != null)
            {
                switch (pInfo.nState)
                {
                    case calrivio.Common.DownloadTaskState.enStarted:
                        {
                            if (!string.IsNullOrEmpty(pInfo.szErrorMsg))
                            {
                                calrivio.Common.Help_Update.GetUpdateEngine().OutputLog(pInfo.szErrorMsg);
                            }
                            else
                            {
                                // 更新进度信息
                                string buf = "";

                                // The +1 guards against a total of 0. For example, 50 of 199 bytes
                                // gives 50*100/200 = 25.
                                int nProgress = (int)(pInfo.nCompleteBytes * 100 / (pInfo.nTotalBytes + 1));

                                // 计算传输速度
                                float speed = 0.0f, t;

                                // Speed is in bytes per second and is skipped on the first poll,
                                // while the baseline is still 0. For example, 100000 new bytes
                                // over 500 ms gives 100000*1000/501 = 199600 with integer
                                // division.
                                if (m_nCompleteBytes != 0)
                                {
                                    t = (pInfo.nCompleteBytes - m_nCompleteBytes) * 1000 / (ulong)(Api.GetTickCount() + 1 - (long)m_dwGetTickCount);
                                    speed = (float)t;
                                }

                                if (m_nDownloadedBytes != 0)
                                {
                                    t = (pInfo.nP2PBytes + pInfo.nP2SBytes - m_nDownloadedBytes) * 1000 / (ulong)(Api.GetTickCount() + 1 - (long)m_dwGetTickCount);
                                    speed = System.Math.Max(speed, t);
                                }

                                m_dwGetTickCount = (uint)Api.GetTickCount();
                                m_nCompleteBytes = pInfo.nCompleteBytes;
                                m_nDownloadedBytes = pInfo.nP2PBytes + pInfo.nP2SBytes;

                                calrivio.Common.Help_Update.GetUpdateEngine().SetDownloadedBytes(m_nCompleteBytes);

                                if (m_bAppFristRun)
                                {
                                    calrivio.Common.Help_Update.GetUpdateEngine().SetIsDownload(true);

                                    // First-run remap: 1 becomes 30, 2 becomes 60, and above 2 the
                                    // value is 60 + 0.4p capped at 100, so 50 becomes 80. The
                                    // shown byte count follows: a total of 1000 at 80 shows 800,
                                    // and that value becomes the next poll's baseline.
                                    if (nProgress <= 2)
                                    {
                                        nProgress *= 30;
                                    }
                                    else
                                    {
                                        nProgress = (int)(60 + nProgress * 0.4);
                                        if (nProgress > 100)
                                        {
                                            nProgress = 100;
                                        }
                                    }
                                    m_nCompleteBytes = (pInfo.nTotalBytes * (ulong)nProgress) / 100;
                                }
                                buf = string.Format(Api._GT("正在下载资源，请勿关闭({1}/{0})"), calrivio.Common.Help_Update.GetUpdateEngine().FormatByteValue(pInfo.nTotalBytes), calrivio.Common.Help_Update.GetUpdateEngine().FormatByteValue(m_nCompleteBytes));

                                calrivio.Common.Help_Update.GetUpdateEngine().OutputMsg(buf);
                                calrivio.Common.Help_Update.GetUpdateEngine().SetProgress(nProgress);
                            }
                            break;
                        }
                    case calrivio.Common.DownloadTaskState.enFinished:
                        {
                            calrivio.Common.Help_Update.GetUpdateEngine().SetIsDownload(false);
                            // A hash mismatch deletes the task and shows a retry error, without
                            // queueing Execute.
                            if (!IsDownloadedFileValid())
                            {
                                calrivio.Common.Help_Update.GetDownloadEngine().DeleteDownloadTask(m_dwTaskID);
                                calrivio.Common.Help_Update.GetUpdateEngine().OutputErrorMsg(string.Format(calrivio.Common.UpdateDef.UPDATE_MSG_DOWNLOAD_ERROR, Api._GT(",文件校验失败,点击确认重试")), 1);
                                break;
                            }
                            ReportDownloadStatistic(pInfo);
                            string buf = string.Format(Api._GT("正在下载资源，请勿关闭({1}/{0})"), calrivio.Common.Help_Update.GetUpdateEngine().FormatByteValue(pInfo.nTotalBytes), calrivio.Common.Help_Update.GetUpdateEngine().FormatByteValue(pInfo.nTotalBytes));

                            calrivio.Common.Help_Update.GetUpdateEngine().OutputMsg(buf);

                            // Progress is shown as full and the in-progress byte count is cleared;
                            // AddCompletedBytes below adds the last polled value, which is the
                            // scaled value in first-run mode.
                            calrivio.Common.Help_Update.GetUpdateEngine().SetProgress(100);
                            calrivio.Common.Help_Update.GetUpdateEngine().SetDownloadedBytes(0);

                            // 添加完成字节
                            calrivio.Common.Help_Update.GetUpdateEngine().AddCompletedBytes(m_nCompleteBytes);

                            // Queued only after the hash check passes, so Execute runs on a
                            // verified file or on one with no expected hash.
                            calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Execute(m_nProject));

                            calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();

                            calrivio.Common.PCReport.Instacne().Q1StartEventReported(2, "");
                            break;
                        }
                    case calrivio.Common.DownloadTaskState.enFailed:
                        {
                            // On failure the task is deleted, and both an engine error and a panel
                            // OK box are raised; the flow does not advance.
                            calrivio.Common.Help_Update.GetUpdateEngine().SetIsDownload(false);
                            calrivio.Common.Help_Update.GetDownloadEngine().DeleteDownloadTask(m_dwTaskID);

                            calrivio.Common.REMOTE_VERSION pRemoteVer = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersion();
                            if (pRemoteVer == null)
                                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_Execute OnTimer pRemoteVer==null");

                            int nVer = pRemoteVer.nVersion;
                            string buf = (string.Format(calrivio.Common.UpdateDef.UPDATE_MSG_DOWNLOAD_ERROR, Api._GT("\\n请检查网络连接是否正常点击确认重试")));

                            calrivio.Common.Help_Update.GetUpdateEngine().OutputErrorMsg(string.Format(calrivio.Common.UpdateDef.UPDATE_MSG_DOWNLOAD_ERROR, Api._GT(",请检查网络连接是否正常点击确认重试")), 1);


                            //发送消息给面板
                            {
                                calrivio.Common.SUpdateMessage msg = new calrivio.Common.SUpdateMessage();
                                msg.Type = calrivio.Common.EMMessageType.conMsgTypeOk;
                                msg.szMessage = buf;
                                calrivio.Common.Help_Update.GetEventEngine().FireExecute((ushort)EM_UpdateClient.UPDATE_CLIENT_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, msg);
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        private void ReportDownloadStatistic(calrivio.Common.CDownloadInfo pInfo)
        {
        }
    }
}
