/*
 * Runs a project's list of callback commands in order, and pauses whenever a "run" command starts
 * a process. Run logs a message and calls OnExecute. OnExecute builds each command through
 * CommandFactory, then parses and executes it. If parsing or execution fails, it reports an error
 * and returns without asking the engine for the next flow. After a "run" command, OnExecute stores
 * the process handle and the next index, then starts a worker thread that waits for that process
 * and calls OnExecute again from the stored index. Once the list is used up, the engine is told to
 * move to the next flow.
 */
using System;
using System.Threading;
namespace calrivio.UpdateEngine
{
    //下载回调文件流程
    public class UpdateFlow_Callback : calrivio.Common.IUpdateFlow
    {
        private int m_nProject;
        private System.Threading.Thread m_hWaitThread;
        private System.Threading.EventWaitHandle m_hWaitEvent;
        /// <summary>
        /// Process handle from the last "run" command, kept as object and cast back to Process in
        /// CallbackThreadProc; if the cast gives null, the worker skips the wait and resumes at
        /// once.
        /// </summary>
        private object m_hWaitProcess;
        /// <summary>
        /// Index in strExecuteList where the next OnExecute pass starts: 0 on the first pass, then
        /// i + 1 after each "run" command, so a resumed pass never repeats commands already
        /// executed.
        /// </summary>
        private int m_nCallIndex;

        public UpdateFlow_Callback(int id)
        {
            m_nProject = id;
            m_hWaitThread = null;
            m_hWaitEvent = null;
            m_hWaitProcess = null;
            m_nCallIndex = 0;
        }

        /// <summary>
        /// Worker thread body. pParam is the flow instance itself. The thread blocks until the
        /// stored process exits, then continues the command list, so everything after a "run"
        /// command executes on this thread rather than on the one that called Run.
        /// </summary>
        private void CallbackThreadProc(System.Object pParam)
        {
            calrivio.UpdateEngine.UpdateFlow_Callback pFlow = (calrivio.UpdateEngine.UpdateFlow_Callback)pParam;	
            System.Diagnostics.Process hProcess = pFlow.m_hWaitProcess as System.Diagnostics.Process;
            if (hProcess != null)
                hProcess.WaitForExit();
            pFlow.OnExecute();
        }

        public bool CanExit()
        {
            return true;
        }

        //开始执行回调文件
        public bool Run()
        {
            TRACE.TraceLn("UpdateFlow_Callback running...");
            calrivio.Common.Help_Update.GetUpdateEngine().OutputLog(calrivio.Common.UpdateDef.UPDATE_MSG_CALLBACK_APPLICATION);

            OnExecute();
            return true;
        }

        public void  OnExecute()
        {
            calrivio.Common.UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
            if (project == null)
                return;

            // Example: list ["a", "run x", "b"]. The first pass executes a and run x, sets the
            // index to 2 and returns. The resumed pass executes b and then calls NextFlow.
            for (int i = m_nCallIndex; i < project.strExecuteList.Count; ++i)
            {
                string szExecute = project.strExecuteList[i];
                calrivio.Common.ICommand pCommand = calrivio.UpdateEngine.CommandFactory.GetCommandFactory().CreateCommand(szExecute);
                if (pCommand == null || pCommand.Parse(szExecute) == false)
                {
                    string szMessage = string.Format(calrivio.Common.UpdateDef.UPDATE_MSG_EXECUTE_ERROR,Api._GT("命令格式不合法!"));
                    calrivio.Common.Help_Update.GetUpdateEngine().OutputErrorMsg(szMessage, 1);
                    return;
                }

                if (pCommand.Execute() == false)
                {
                    string szMessage = string.Format(calrivio.Common.UpdateDef.UPDATE_MSG_EXECUTE_ERROR, pCommand.GetError());
                    calrivio.Common.Help_Update.GetUpdateEngine().OutputErrorMsg(szMessage, 1);
                    return;
                }

                // The name must be exactly "run", and the cast assumes every command with that
                // name is a Command_Run.
                if (pCommand.GetCommandName() == "run")
                {
                    m_hWaitProcess = ((calrivio.UpdateEngine.Command_Run)pCommand).GetProcessHandle();
                    m_nCallIndex = i + 1;
                    m_hWaitThread = new System.Threading.Thread(new ParameterizedThreadStart(CallbackThreadProc));
                    m_hWaitThread.Start(this);
                    // Returning here skips NextFlow, so the engine only advances after a resumed
                    // pass reaches the end of the list.
                    return;
                }
            }

            // Also reached straight away when the project's command list is empty.
            calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
        }

        public void Release()
        {
            // Aborts a worker that is still waiting on a process, so that it no longer resumes the
            // remaining commands after release.
            if (m_hWaitThread != null)
            {
                m_hWaitThread.Abort();
                m_hWaitThread = null;
            }
        }

        public void SetFlag(calrivio.Common.EMUpateFlowFlag flag, bool bState)
        {
        }

        public bool GetFlag(calrivio.Common.EMUpateFlowFlag flag)
        {
            return false;
        }
    }
}
