/*
 * Downloads a project's torrent file over HTTP, then hands off to the download flow. Run checks
 * that the project and the remote version exist, creates and starts one download task into the
 * project's temp directory, and registers a timer. OnTimer polls that task's status, shows byte
 * progress, and on completion queues UpdateFlow_Download and advances the engine. The task id is
 * shared between Run, OnTimer and Release. uint.MaxValue marks "no task", so Release deletes a
 * task only if one was actually created, and it always removes the timer.
 */
using calrivio.Common;
using calrivio.UpdateEngine;

namespace calrivio.UpdateEngine
{
    public class UpdateFlow_GetTorrent : IUpdateFlow, ITimerHandler  //获取种子文件
    {

        /// <summary>
        /// Project id used to look up UPDATE_PROJECT in UpdateScheme and passed on to the follow-up
        /// download flow.
        /// </summary>
        private int m_nProject;
        /// <summary>
        /// Download engine task id. It holds uint.MaxValue whenever no task exists, both before Run
        /// and after Release.
        /// </summary>
        private uint m_dwTaskID;


        public UpdateFlow_GetTorrent(int  id ) //constructor
	{
        m_nProject = id;
        m_dwTaskID = uint.MaxValue;
        }

        //======================IUpdateFlow实现=========================
        public bool CanExit()
        {
            return true;
        }
        public bool Run()
        {
            TRACE.TraceLn("UpdateFlow_GetTorrent running...");
            Help_Update.GetUpdateEngine().OutputLog(UpdateDef.UPDATE_MSG_DOWNLOAD_TORRENT);
            Help_Update.GetUpdateEngine().SetProgress(0);

            UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
            if (project == null)
            {
                Help_Update.ErrorLn("UpdateFlow_GetTorrent Run: project==null ,m_nProject=" + m_nProject);
                return false;
            }

            REMOTE_VERSION pRemoteVer = Help_Update.GetUpdateEngine().GetRemoteVersion();
            if (pRemoteVer == null)
            {
                Help_Update.ErrorLn("UpdateFlow_GetTorrent Run pRemoteVer==null");
                return false;
            }

            // When the create returns uint.MaxValue the flow logs an error and adds no timer.
            m_dwTaskID = Help_Update.GetDownloadEngine().CreateHttpDownloadTask(pRemoteVer.strTorrentFile, "", project.strTempDir, true);
            if (m_dwTaskID == uint.MaxValue)
            {
                Help_Update.ErrorLn("UpdateFlow_GetTorrent Run: CreateHttpDownloadTask failed, m_nProject=" + m_nProject);
                return false;
            }
            // Creating the task and starting it are separate calls, so this step must follow the
            // failure check above.
            Help_Update.GetDownloadEngine().StartDownloadTask(m_dwTaskID);

            // Timer id 0 with interval 3000 drives OnTimer. Release removes the timer by the same
            // id 0, so both must stay in step.
            Help_Update.GetTimerAxis().AddTimer(this, 0, 3000, "UpdateFlow_GetTorrent");

            return true;
        }
        public void Release()
        {
            if(m_dwTaskID != uint.MaxValue)
            {
                Help_Update.GetDownloadEngine().DeleteDownloadTask(m_dwTaskID);
                m_dwTaskID = uint.MaxValue;
            }
            Help_Update.GetTimerAxis().RemoveTimer(this, 0);
        }
        public void SetFlag(EMUpateFlowFlag flag, bool bState)
        {}
        public bool GetFlag(EMUpateFlowFlag flag)
        {
            return false;
        }

        //=====================ITimerHandler实现=========================
        public void OnTimer(TimerInfo ti)
        {
            // Polls the task created in Run. A null result, such as for an unknown id, skips the
            // tick with no output.
            CDownloadInfo di = Help_Update.GetDownloadEngine().GetDownloadInfo(m_dwTaskID);
            if(di != null)
            {
                string szText = "";
                switch (di.nState)
                {
                    case DownloadTaskState.enStarted:
                        szText = "";
                        // Guards against a zero total before the size is known. For example, 512
                        // of 2048 bytes gives 512*100/2048 = 25.
                        int nCur = di.nTotalBytes > 0 ? (int)(di.nCompleteBytes*100 / di.nTotalBytes) : 0;
                        szText = string.Format(Api._GT("正在下载种子文件 {0:d} 已下载 {1:d}% 下载点{2:d}{3:d}"),di.nTotalBytes,nCur , di.nActiveSource,di.nTotalSource);
                        Help_Update.GetUpdateEngine().OutputMsg(szText);
                        Help_Update.GetUpdateEngine().SetProgress(nCur);
                        break;
                    case DownloadTaskState.enFinished:
                        // The download flow is queued before NextFlow so the engine has it to move
                        // on to.
                        Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Download(m_nProject));
                        Help_Update.GetUpdateEngine().NextFlow();
                        Help_Update.GetUpdateEngine().SetProgress(100);
                        break;
                    case DownloadTaskState.enFailed:
                        szText = string.Format(Api._GT("下载过程中发生错误 {0}"),di.szErrorMsg);
                        // No timer is removed here, so polling continues after a failure.
                        Help_Update.GetUpdateEngine().OutputErrorMsg(szText, 1);
                        break;

                }
            }
        }
    }

}
