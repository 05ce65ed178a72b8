/*
 * Applies the remote version data fetched by the update engine to one project's saved settings,
 * then runs the remote command list one command at a time. Run starts the work by calling OnEvent.
 * OnEvent copies the version, banner and info text into the project, then drains the command list.
 * A command that must be waited on gets this flow as its handle, and OnEvent returns at once.
 * Because each command is removed before it runs, a later OnEvent call resumes at the next
 * command. When the list is empty, UpdateOK saves the scheme and queues an UpdateFlow_GetLast flow
 * for the same project.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using calrivio.Common;
using calrivio.UpdateEngine;

namespace calrivio.UpdateEngine
{
    public class UpdateFlow_Execute : IUpdateFlow
    {
        /// <summary>
        /// Project id used to look up the project in UpdateScheme on every OnEvent pass and handed
        /// on to the follow-up flow.
        /// </summary>
        private int m_nProject;

        private object m_hWaitThread;
        private object m_hWaitEvent;
        /// <summary>
        /// Handle taken from the most recent waiting command; each later waiting command overwrites
        /// it.
        /// </summary>
        private object m_hWaitProcess;

        public UpdateFlow_Execute(int id)
        {
            m_nProject = id;
            m_hWaitThread = null;
            m_hWaitEvent = null;
            m_hWaitProcess = null;
        }
        /// <summary>
        /// This flow never reports that it can exit.
        /// </summary>
        public bool CanExit()
        {
            return false;
        }

        /// <summary>
        /// Returns true even when OnEvent stops on an error, because errors are reported through
        /// the engine's message output instead.
        /// </summary>
        public bool Run()
        {
            TRACE.TraceLn("UpdateFlow_Execute running...");
            Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_EXECUTE_UPDATE);
            OnEvent(null);

            return true;
        }


        public void OnEvent(IAsyncResult result)
        {
            TRACE.TraceLn("UpdateFlow_Execute OnEvent");
            // The project is fetched again on each pass, so changes made by earlier commands are
            // seen.
            UPDATE_PROJECT pProject = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
            string szErr;
            if (pProject == null)
            {
                // Without the project nothing is applied and no command runs.
                szErr = String.Format(UpdateDef.UPDATE_MSG_EXECUTE_ERROR, Api._GT("数据丢失"));
                Help_Update.GetUpdateEngine().OutputErrorMsg(szErr, 1);
                return;
            }

            REMOTE_VERSION pRemoteVer = Help_Update.GetUpdateEngine().GetRemoteVersion();
            if (pRemoteVer == null)
            {
                Help_Update.ErrorLn("UpdateFlow_Execute OnEvent pRemoteVer==null");
            }

            // A partner jump drops the remote target version, banner, info text and all commands,
            // and keeps the pre-update version as the one to check. For example, with local 100
            // and remote 120, nNeedCheckVersion becomes 100 and nLocalVersion becomes 120.
            if (pRemoteVer.bPartnerJump)
            {
                pRemoteVer.nChangeToVer = 0;
                pRemoteVer.strBanner = string.Empty;
                pRemoteVer.strVersionInfo = string.Empty;
                pRemoteVer.strExecuteList.Clear();
                pProject.nNeedCheckVersion = pProject.nLocalVersion;
            }

            if (!string.IsNullOrEmpty(pRemoteVer.strVersionInfo))
            {
                pProject.strVersionInfo = pRemoteVer.strVersionInfo;
            }

            // A positive nChangeToVer overrides the remote version. With nChangeToVer 95 and
            // nVersion 120, the local version becomes 95; with nChangeToVer 0, it becomes 120.
            if (pRemoteVer.nChangeToVer > 0)
            {
                pProject.nLocalVersion = pRemoteVer.nChangeToVer;
            }
            else
            {
                pProject.nLocalVersion = pRemoteVer.nVersion;
            }
            
            
            // On a normal update the version to check follows the newly set local version, so both
            // end up equal.
            if (!pRemoteVer.bPartnerJump)
            {
                pProject.nNeedCheckVersion = pProject.nLocalVersion;
            }
            

            if (pRemoteVer.strBanner != String.Empty)
            {
                pProject.strBannerUrl = pRemoteVer.strBanner;
            }

            TRACE.TraceLn("UpdateFlow_Execute Do Command ：Count= " + pRemoteVer.strExecuteList.Count);
            // The loop only keeps going through commands that finish inline. Every named command
            // below returns out of OnEvent.
            while (pRemoteVer.strExecuteList.Count > 0)
            {
                string szCommand = pRemoteVer.strExecuteList[0];
                if (string.IsNullOrEmpty(szCommand))
                {
                    TRACE.TraceLn("UpdateFlow_Execute Do Command ：szCommand IsNullOrEmpty");
                }
                TRACE.TraceLn("UpdateFlow_Execute Do Command:" + szCommand);
                ICommand pCommand = CommandFactory.GetCommandFactory().CreateCommand(szCommand);
                // A command that cannot be created or parsed stops the flow, and it stays first in
                // the list.
                if (pCommand == null || !pCommand.Parse(szCommand))
                {
                    szErr = String.Format(UpdateDef.UPDATE_MSG_EXECUTE_ERROR, Api._GT("命令格式不合法!"));
                    Help_Update.GetUpdateEngine().OutputErrorMsg(szErr, 1);
                    Help_Update.ErrorLn(szErr + "szCommand=" + szCommand);
                    return;
                }

                // The command is removed before it executes, so re-entering OnEvent never repeats
                // it.
                pRemoteVer.strExecuteList.Remove(pRemoteVer.strExecuteList[0]);
                if (pCommand.GetCommandName() == "run")
                {
                    Command_Run pCmdRun = (Command_Run)pCommand;
                    // The command gets this flow as its process handle before Execute, so the
                    // handle is in place when it starts.
                    pCmdRun.SetProcessHandle(this);
                    m_hWaitProcess = ((Command_Run)pCommand).GetProcessHandle();
                    pCmdRun.Execute();
                    return;//wait
                }
                else if (pCommand.GetCommandName() == "exec")
                {
                    Command_Exec pCmdExec = (Command_Exec)pCommand;
                    pCmdExec.SetProcessHandle(this);
                    m_hWaitProcess = ((Command_Exec)pCommand).GetProcessHandle();
                    pCmdExec.Execute();
                    return;//wait
                }
                else if (pCommand.GetCommandName() == "replace")
                {
                    Command_Replace pCmdReplace = (Command_Replace)pCommand;
                    pCmdReplace.SetProcessHandle(this);
                    m_hWaitProcess = ((Command_Replace)pCommand).GetProcessHandle();
                    pCmdReplace.Execute();
                    return;//wait
                }
                else if (pCommand.GetCommandName() == "setup")
                {
                    Command_Setup pCmdSetup = (Command_Setup)pCommand;
                    pCmdSetup.SetProcessHandle(this);
                    m_hWaitProcess = ((Command_Setup)pCommand).GetProcessHandle();
                    pCmdSetup.Execute();
                    return; //wait
                }
                else if (pCommand.GetCommandName() == "exit")
                {
                    // Exit and message end this pass without reaching UpdateOK; any commands after
                    // them stay in the list.
                    Help_Update.GetUpdateEngine().SetProgress(100);
                    Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("系统重启！！"), 1);
                    Command_Exit pCmdExit = (Command_Exit)pCommand;
                    pCmdExit.Execute();
                    return;
                }
                else if (pCommand.GetCommandName() == "message")
                {
                    Help_Update.GetUpdateEngine().SetProgress(100);
                    Command_Message pCmdMessage = (Command_Message)pCommand;
                    pCmdMessage.Execute();
                    return;
                }
                else if (pCommand.GetCommandName() == "updateBuiltIn")
                {
                    Command_UpdateBuiltInAsset pBuiltInResourceUpd = (Command_UpdateBuiltInAsset)pCommand;
                    pBuiltInResourceUpd.SetProcessHandle(this);
                    m_hWaitProcess = ((Command_UpdateBuiltInAsset)pCommand).GetProcessHandle();
                    pBuiltInResourceUpd.Execute();
                    return; //wait
                }
                else if (!pCommand.Execute())
                {
                    // Any other command runs inline. On failure its error text is reported and the
                    // rest of the list is left unrun.
                    szErr = String.Format(UpdateDef.UPDATE_MSG_EXECUTE_ERROR, pCommand.GetError());
                    Help_Update.GetUpdateEngine().OutputErrorMsg(szErr, 1);
                    Help_Update.ErrorLn(szErr + "szCommand=" + szCommand);
                    return;
                }
            }

            // Reached only when the list is empty after a pass with no waiting, terminating or
            // failing command, including a list that was empty from the start.
            UpdateOK();
        }

        /// <summary>
        /// Only the event and thread references are cleared here.
        /// </summary>
        public void Release()
        {
            if (m_hWaitEvent != null)
            {
                m_hWaitEvent = null;
            }
            if (m_hWaitThread != null)
            {
                m_hWaitThread = null;
            }
        }

        /// <summary>
        /// Flags are ignored by this flow, and GetFlag always reports false.
        /// </summary>
        public void SetFlag(EMUpateFlowFlag flag, bool bState)
        {
        }


        public bool GetFlag(EMUpateFlowFlag flag)
        {
            return false;
        }

        /// <summary>
        /// Completion step. The follow-up flow is queued only if the updated project settings were
        /// saved.
        /// </summary>
        private void UpdateOK()
        {
            TRACE.TraceLn("UpdateFlow_Execute UpdateOK");
            REMOTE_VERSION pRemoteVer = Help_Update.GetUpdateEngine().GetRemoteVersion();
            if (pRemoteVer == null)
            {
                Help_Update.ErrorLn("UpdateFlow_Execute UpdateOK pRemoteVer==null");
            }

            int barGress = pRemoteVer.nVersion;

            if (!Singleton<UpdateScheme>.Instance.Save())
            {
                string szErr = String.Format(UpdateDef.UPDATE_MSG_EXECUTE_ERROR, Api._GT("存储配置脚本失败!"));
                // A failed save is only logged, and the engine is not advanced to another flow.
                Help_Update.GetUpdateEngine().OutputLog(szErr);
            }
            else
            {
                // The project version check runs next as a new flow, started at once by NextFlow.
                Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_GetLast(m_nProject, null));
                Help_Update.GetUpdateEngine().NextFlow();
            }
        }
    }

}
