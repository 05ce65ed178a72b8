/*
 * Runs one confirm step of the update pipeline for a project. Run advances to the next flow at
 * once unless the engine reports a project change or the step was forced, and then it waits for
 * SetFlag with conUpdateFile. On that flag it reads the engine's remote version and checks the
 * engine's partner ID against it. An excluded partner is marked for a jump and an execute flow is
 * queued; an allowed partner with an empty torrent string gets a download flow. Both branches set
 * progress to 100 before advancing.
 */
namespace calrivio.UpdateEngine
{
    public class UpdateFlow_CheckConfirm : calrivio.Common.IUpdateFlow
    {
        private int m_nProject;
        private bool m_bIsForce;

        public UpdateFlow_CheckConfirm(int project, bool bIsForce = false)
        {
            m_nProject = project;
            m_bIsForce = bIsForce;
        }

        public bool CanExit()
        {
            return true;
        }

        /// <summary>
        /// Returns true on both paths; it calls NextFlow only when neither the project-change flag
        /// nor the force flag is set.
        /// </summary>
        public bool Run()
        {
            // While a confirm is awaited this flow stays current; SetFlag(conUpdateFile) moves on.
            if (calrivio.Common.Help_Update.GetUpdateEngine().GetProjectChanger() || m_bIsForce)
                return true;

            calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
            return true;
        }

        public void SetFlag(calrivio.Common.EMUpateFlowFlag flag, bool bState)
        {
            if (flag == calrivio.Common.EMUpateFlowFlag.conUpdateFile)
            {
                calrivio.Common.REMOTE_VERSION pRemoteVer = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersion();
                if (pRemoteVer == null)
                {
                    calrivio.Common.Help_Update.ErrorLn("UpdateFlow_CheckConfirm :OnTimer pRemoteVer==null");
                    return;
                }
                // The partner check runs before the torrent check, so an excluded partner goes to
                // execute even when a torrent file is set.
                if (CheckPartnerInfo(pRemoteVer) == false)
                {
                    //不在渠道升级内,渠道跳转
                    pRemoteVer.bPartnerJump = true;
                    calrivio.Common.Help_Update.GetUpdateEngine().SetProgress(100);
                    calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Execute(m_nProject));
                    calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();

                }
                else if (pRemoteVer.strTorrentFile == "")
                {
                    // Reached only for an allowed partner whose torrent string is empty; a
                    // non-empty string leaves this flow current.
                    calrivio.Common.Help_Update.GetUpdateEngine().SetProgress(100);
                    calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Download(m_nProject));
                    calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
                }
            }
        }

        public bool GetFlag(calrivio.Common.EMUpateFlowFlag flag)
        {
            return true;
        }

        /// <summary>
        /// A non-empty allow list is exclusive: with allow {3,5} and partner 4 the result is false,
        /// and the limit list is not read. The limit list is checked only when the allow list is
        /// empty, and both lists empty gives true.
        /// </summary>
        private bool CheckPartnerInfo(calrivio.Common.REMOTE_VERSION remoteVer)
        {
            int nCurrentPartnerID = calrivio.Common.Help_Update.GetUpdateEngine().GetPartnerID();

            for (int i = 0; i < remoteVer.nAllowPartners.Count; ++i)
            {
                if (remoteVer.nAllowPartners[i] == nCurrentPartnerID)
                {
                    return true;
                }
            }
                     

            if (remoteVer.nAllowPartners.Count > 0)
            {
                return false;
            }

            for (int i = 0; i < remoteVer.nLimitPartners.Count; ++i)
            {
                if (remoteVer.nLimitPartners[i] == nCurrentPartnerID)
                {
                    return false;
                }
            }

            return true;
        }

        public void Release()
        {
        }
    }
}
