/*
 * Runs the version check step of the update process for one project. Run looks up the project. If
 * the project has version info, it lazily creates a verifier and checks either the version still
 * awaiting a check or the local version, passing itself as the callback handler. If the project
 * has no version info, it moves straight to the next flow. On a match the checked version is
 * recorded as verified and saved. On a mismatch the local version is rolled back and saved so that
 * a later update downloads again. If matching itself fails, the flow simply moves on.
 */
using calrivio.Common;

namespace calrivio.UpdateEngine
{
    /// <summary>
    /// 热更新的流程流转.
    /// 负责验证文件经常有出错的小问题.
    /// </summary>
    public class UpdateFlow_Verify : IUpdateFlow, IVersionVerifyHandler
    {
        private int m_nProject;
        /// <summary>
        /// Created on the first Run that has version info. Release cancels any pending check for
        /// this handler, releases the verifier and sets it to null.
        /// </summary>
        private IVersionVerify m_pVerify;

        public UpdateFlow_Verify(int project) // constructor
        {
            m_nProject = project;
            m_pVerify = null;
        }

        //======================IUpdateFlow实现=========================
        public bool CanExit () 
        {
        	// Returns false, so this flow does not allow exiting while it is active.
        	return false;
        }
        public bool Run () 
        {
            TRACE.TraceLn("UpdateFlow_Verify .m_nProject =" + m_nProject);
            UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
        	if (project == null)
        	{
                Help_Update.ErrorLn("UpdateFlow_CheckNew Run: project==null ,m_nProject=" + m_nProject);
        		return false;
        	}
        	Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_VERIFY_VERSION_START);
            if (project.strVersionInfo != string.Empty)
            {
                if (m_pVerify == null)
                {
                    m_pVerify = CVersionVerify.CreateVersionVerify();
                }
                // A positive nNeedCheckVersion takes priority. For example, 0 and a local version
                // of 10503 give 10503.
                int nToVer = (project.nNeedCheckVersion > 0) ? project.nNeedCheckVersion : project.nLocalVersion;
                m_pVerify.VerifyVersion(nToVer, project.strVersionInfo, this);

            }
            else
            {
                // 没有验证文件. 直接验证
                TRACE.TraceLn("UpdateFlow_Verify .NextFlow");
                Help_Update.GetUpdateEngine().NextFlow();
            }

            // Returns true in both branches once the project exists. The result of the check
            // arrives later through the handler callbacks.
            return true;
        }
        public void Release ()
        {
			if (m_pVerify!=null)
			{
                m_pVerify.CancelVerify(this);
				m_pVerify.Release();
				m_pVerify=null;
			}
        }
        public void SetFlag (EMUpateFlowFlag flag, bool bState)
        {}
        public bool GetFlag (EMUpateFlowFlag flag)
        {
            return false;
        }

        //=====================IVersionVerifyHandler实现===========================
        public void onVersionMatch(int nVersion)
        {
            TRACE.TraceLn("UpdateFlow_Verify Success.m_nProject =" + m_nProject);
            UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
            if (project != null)
            {
                // Uses the same choice as Run, so the stored verified version equals the version
                // that was checked.
                project.nVerifiedVersion = (project.nNeedCheckVersion > 0) ? project.nNeedCheckVersion : project.nLocalVersion;
                Singleton<UpdateScheme>.Instance.Save();
            }
            
            Help_Update.GetUpdateEngine().OutputLog(UpdateDef.UPDATE_MSG_VERIFY_VERSION_SUCCESS);   
            Help_Update.GetUpdateEngine().NextFlow();
        }
		
        public void onVersionNotMatch(int nVersion, string szErrInfo)
        {
            Help_Update.GetUpdateEngine().OutputLog(UpdateDef.UPDATE_MSG_VERIFY_VERSION_FAILED);
            TRACE.TraceLn("UpdateFlow_CheckNew onVersionNotMatch ,nVersion="+ nVersion);
            
            // Set to 1, so the rollback branch below always runs.
            int bVerifyFailedNeedReDown=1;   //默认需要重新下载，修改的话下次重新下载没有，多加一份资源
			if (bVerifyFailedNeedReDown == 1)
			{
				UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
				if (project != null)
				{
					// When nothing newer than the verified version exists, the local version is
					// lowered. For example, 13512 gives 135 % 100 = 35, which is above 30, so 500
					// is subtracted to give 13012. For 10503, the value 5 is 30 or less, so 700 is
					// subtracted to give 9803.
					if (project.nLocalVersion == project.nVerifiedVersion || project.nVerifiedVersion == 0)
					{
						project.nVerifiedVersion = 0;

						int nOld = project.nLocalVersion / 100;
						nOld %= 100;//得到原来的极小值

						if (nOld > 30) 
						{
							project.nLocalVersion -= (nOld - 30) * 100;
						}
						else
						{
							project.nLocalVersion -= 700;
						}
					}
					else
					{
						// Otherwise the local version drops back to the last version that passed
						// verification.
						project.nLocalVersion = project.nVerifiedVersion;
					}

					Singleton<UpdateScheme>.Instance.Save();			
				}
			}
            Help_Update.ErrorLn(string.Format("{0}{1}", Api._NGT("版本验证失败"), m_pVerify.GetErrorMessage()));
        }
        public void onVersionMatchFailed(int nVersion, string szErrInfo)
        {
            TRACE.TraceLn("UpdateFlow_CheckNew onVersionMatchFailed ,nVersion=" + nVersion);
            // A failure to run the match itself does not stop the process. The engine goes on to
            // the next flow without changing any version.
            Help_Update.GetUpdateEngine().NextFlow();

        }
    }
}
