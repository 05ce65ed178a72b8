/*
 * Holds the commands an update script can run. Every class here derives from Command and sets up
 * its name, description and parameters in its constructor. Execute reads those parameters back and
 * returns a bool, leaving any text for the caller in m_Output. Run, Exec and Replace hand control
 * back to an UpdateFlow_Execute once they have done their work. The message commands raise a
 * message-box event and then queue a confirm flow on the update engine, while the package commands
 * open an IPkgOperation, make one change and close it. Help and checkfile go through
 * CommandFactory to list or build other commands by name.
 */
using System;
using System.Collections.Generic;
using calrivio.Common;

namespace calrivio.UpdateEngine
{
    /// <summary>
    /// Prints either the full command list or the detailed help for one command, both taken from
    /// CommandFactory's registry.
    /// </summary>
    public class Command_Help : Command
    {
        public Command_Help()
            : base("help", "Help command")
        {
            // The one optional parameter is the command name. Execute reads it back under the
            // positional key unnamed0, which is how every command in this file reads its first
            // declared parameter.
            DeclareStrParam("", "", true, "cmd", "Command Name");
        }

        public override bool Execute()
        {
            string CmdName = string.Empty;
            GetStrParam("unnamed0", ref CmdName);

            Dictionary<string, ICommand> CmdList;
            // If no name is given, every registered command is listed; otherwise only the named
            // one is looked up.
            if (String.IsNullOrEmpty(CmdName))
            {
                CmdList = CommandFactory.Instance.GetCommandList();
                // The list is appended to m_Output rather than replacing it. Each entry is one
                // line of the form name, two tabs, description, CRLF, in the registry's
                // enumeration order.
                foreach (KeyValuePair<string, ICommand> pair in CmdList)
                {
                    // The cast to Command assumes every registered ICommand derives from Command,
                    // since GetCommandName and GetCommandDesc are used here.
                    Command Cmd = (Command)(pair.Value);
                    m_Output += Cmd.GetCommandName();
                    m_Output += "\t\t";
                    m_Output += Cmd.GetCommandDesc();
                    m_Output += "\r\n";
                }
            }
            else
            {
                CmdList = CommandFactory.Instance.GetCommandList();
                ICommand Result;
                // The lookup key is the name exactly as typed, so it only matches if it agrees
                // with the registry key. An unknown name sets an error text and makes the command
                // fail.
                if (!CmdList.TryGetValue(CmdName, out Result))
                {
                    m_Output = "The command not exist!";
                    return false;
                }
                else
                {
                    Command Cmd = (Command)Result;
                    // In this branch m_Output is replaced, not appended, so only the detailed text
                    // is returned.
                    m_Output = Cmd.GetCommandDescDetail();
                }
            }
            return true;
        }

        public override ICommand Clone()
        {
            // Returns a new instance, so no parsed parameter values carry over to the copy.
            return new Command_Help();
        }
    }

    /// <summary>
    /// Starts the program with its parameters, then lets the flow given through SetProcessHandle
    /// go on with its next command.
    /// </summary>
    public class Command_Run : Command
    {
        /// <summary>
        /// Flow that is told to continue after the program starts. It stays null unless
        /// SetProcessHandle is called.
        /// </summary>
        private UpdateFlow_Execute m_hProcess;

        public Command_Run()
            : base("run", Api._GT("运行程序"))
        {
            m_hProcess = null;
            // The executable path is required and the two extra arguments are declared as
            // optional. Starting the process itself is left to the base class RunDeclaredProcess.
            DeclareStrParam("", "", false, "file", Api._GT("可执行文件路径."));
            DeclareStrParam("", "", true, "param", Api._GT("参数."));
            DeclareStrParam("", "", true, "param1", Api._GT("参数1."));
        }

        public object GetProcessHandle()
        {
            return m_hProcess;
        }

        public override ICommand Clone()
        {
            // The clone starts with a null handle, so a flow that wants to be notified has to call
            // SetProcessHandle on the clone itself.
            return new Command_Run();
        }

        public override bool Execute()
        {
            return DoStart();
        }

        /// <summary>
        /// Reads the path, starts the process, then notifies the flow. The notification only
        /// happens when the start succeeds, so a failed start leaves the flow waiting rather than
        /// moving it on.
        /// </summary>
        private bool DoStart()
        {
            string Path = string.Empty;

            // A missing path is logged and fails the command before any process is started.
            if (!GetStrParam("unnamed0", ref Path))
            {
                Help_Update.ErrorLn("Command_Run unnamed0 Error");
                return false;
            }
            if (!RunDeclaredProcess(Path))
            {
                return false;
            }

            // Only UpdateFlow_Execute sets the handle; the callback flow runs the command alone.
            if (m_hProcess != null)
            {
                m_hProcess.OnEvent(null);
            }
            return true;
        }

        /// <summary>
        /// Has to be called before Execute for the flow to get its OnEvent callback.
        /// </summary>
        public void SetProcessHandle(UpdateFlow_Execute Handle)
        {
            m_hProcess = Handle;
        }
    }

    /// <summary>
    /// Does the same as run under the name exec: same parameters, same start through
    /// RunDeclaredProcess, and the same optional callback to the flow.
    /// </summary>
    public class Command_Exec : Command
    {
        private UpdateFlow_Execute m_hProcess;

        public Command_Exec()
            : base("exec", Api._GT("运行程序"))
        {
            DeclareStrParam("", "", false, "file", Api._GT("可执行文件路径."));
            DeclareStrParam("", "", true, "param", Api._GT("参数."));
            DeclareStrParam("", "", true, "param1", Api._GT("参数1."));
        }

        public override ICommand Clone()
        {
            return new Command_Exec();
        }

        public object GetProcessHandle()
        {
            return m_hProcess;
        }

        public override bool Execute()
        {
            return DoStart();
        }

        /// <summary>
        /// Follows the same order as Command_Run.DoStart. It reads the path, starts the declared
        /// process, and only calls OnEvent on the flow once the start has succeeded.
        /// </summary>
        private bool DoStart()
        {
            string Path = string.Empty;

            if (!GetStrParam("unnamed0", ref Path))
            {
                Help_Update.ErrorLn("Command_Exec unnamed0 Error");
                return false;
            }
            if (!RunDeclaredProcess(Path))
            {
                return false;
            }

            if (m_hProcess != null)
            {
                m_hProcess.OnEvent(null);
            }
            return true;
        }

        public void SetProcessHandle(UpdateFlow_Execute Handle)
        {
            m_hProcess = Handle;
        }
    }

    /// <summary>
    /// Writes the current UpdateScheme out through its Save method. If that fails, the command
    /// fails and an error text is put in m_Output.
    /// </summary>
    public class Command_SaveScheme : Command
    {
        public Command_SaveScheme()
            : base("save_scheme", Api._GT("保存配置"))
        {
        }

        public override ICommand Clone()
        {
            return new Command_SaveScheme();
        }

        public override bool Execute()
        {
            if (!UpdateScheme.Instance.Save())
            {
                m_Output = Api._GT("存储配置脚本失败!");
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Requires a path parameter and runs it through FilloutPath, the same base helper the file and
    /// package commands use to expand their paths.
    /// </summary>
    public class Command_SetCurDir : Command
    {
        public Command_SetCurDir()
            : base("SetCurrentDir", Api._GT("设置当前路径"))
        {
            DeclareStrParam("", "", false, "path", Api._GT("路径."));
        }

        public override ICommand Clone()
        {
            return new Command_SetCurDir();
        }

        public override bool Execute()
        {
            string path = string.Empty;

            if (!GetStrParam("unnamed0", ref path))
            {
                Help_Update.ErrorLn("Command_SetCurDir unnamed0 Error");
                return false;
            }
            FilloutPath(ref path);
            return true;
        }
    }

    /// <summary>
    /// Does not end the process itself. It fires a message-box event of type EMMessageType_ReStart
    /// with a localized text and leaves the restart to whoever handles that event.
    /// </summary>
    public class Command_Exit : Command
    {
        public Command_Exit()
            : base("exit", Api._GT("退出进程"))
        {
        }

        public override ICommand Clone()
        {
            return new Command_Exit();
        }

        public override bool Execute()
        {
            calrivio.Common.SUpdateMessage message = new calrivio.Common.SUpdateMessage();
            message.Type = calrivio.Common.EMMessageType.EMMessageType_ReStart;
            message.szMessage = Api._GT("游戏更新完成请重新登录游戏");
            TRACE.TraceLn("Command_Exit: Execute   EMMessageType_ReStart");
            // The event goes out on the EVENT_ID_MSG_BOX channel with UPDATE_CLIENT_SHOW_MSG_BOX
            // as its source type, the same call the message commands below use.
            Help_Update.GetEventEngine().FireExecute(GameEvent.EVENT_ID_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, message);

            return true;
        }
    }

    public class Command_Mutex : Command
    {
        public Command_Mutex()
            : base("mutex", Api._GT("检查互斥体"))
        {
            DeclareStrParam("", "", false, "name", Api._GT("互斥体名称."));
        }

        public override ICommand Clone()
        {
            return new Command_Mutex();
        }

        public override bool Execute()
        {
            return true;
        }
    }

    public class Command_CheckSingleton : Command
    {
        public Command_CheckSingleton()
            : base("check_singleton", Api._GT("检查唯一实例"))
        {
            DeclareStrParam("", "", false, "name", Api._GT("进程名"));
        }

        public override ICommand Clone()
        {
            return new Command_CheckSingleton();
        }

        private int check_instance_singleton(string exename)
        {
            return 0;
        }

        private int close_other_instance(string exename)
        {
            return 0;
        }

        public override bool Execute()
        {
            return true;
        }
    }

    /// <summary>
    /// Shows a link-style message box built from the script's parameters, then queues a confirm
    /// flow and advances the update engine.
    /// </summary>
    public class Command_Message : Command
    {
        public Command_Message()
            : base("message", Api._GT("输出信息"))
        {
            DeclareStrParam("", "", false, "msg", Api._GT("信息内容."));
            // The parameters in order are text, continue, quit, loc and url. They map to unnamed0
            // through unnamed4 in Execute.
            DeclareIntParam("", 1, false, "continue", Api._GT("是否继续执行."));
            DeclareIntParam("", 1, false, "quit", Api._GT("是否关闭游戏."));
            DeclareIntParam("", 1, true, "loc", Api._GT("是否本地获取URL"));
            DeclareStrParam("", "", true, "url", "URL.");
        }

        public override ICommand Clone()
        {
            return new Command_Message();
        }

        public override bool Execute()
        {
            string msg = string.Empty;
            string url = string.Empty;
            int nQuit = 0;
            int nConinue = 1;
            int nLoc = 0;

            // The first three parameters must be present or the command fails with a logged error.
            // Loc and url are read without checking the result, so they keep their local defaults,
            // 0 and empty, when absent.
            if (!GetStrParam("unnamed0", ref msg))
            {
                Help_Update.ErrorLn("Command_Message unnamed0 Error");
                return false;
            }
            if (!GetIntParam("unnamed1", ref nConinue))
            {
                Help_Update.ErrorLn("Command_Message unnamed1 Error");
                return false;
            }
            if (!GetIntParam("unnamed2", ref nQuit))
            {
                Help_Update.ErrorLn("Command_Message unnamed2 Error");
                return false;
            }
            GetIntParam("unnamed3", ref nLoc);
            GetStrParam("unnamed4", ref url);

            SUpdateMessage Message = new SUpdateMessage();
            Message.Type = EMMessageType.EMMessageType_Link;
            Message.szMessage = msg;
            Message.szUrl = url;
            // Only the exact value 1 turns a flag on. For example, quit=2 gives bQuit false, and
            // so does loc=0.
            Message.bQuit = nQuit == 1 ? true : false;
            Message.bLoc = nLoc == 1 ? true : false;
            // The box is shown first. Then a new UpdateFlow_CheckConfirm is added and NextFlow is
            // called, so the engine moves into that flow right after the event fires.
            Help_Update.GetEventEngine().FireExecute(GameEvent.EVENT_ID_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, Message);
            UpdateFlow_CheckConfirm Confirm = new UpdateFlow_CheckConfirm(0, true);
            Help_Update.GetUpdateEngine().AddFlow(Confirm);
            Help_Update.GetUpdateEngine().NextFlow();

            // Whatever happened with the box, m_Output returns the raw message text.
            m_Output = msg;
            return true;
        }
    }

    /// <summary>
    /// Like Command_Message, but with a sixth parameter, a version. The box is only shown when the
    /// local scheme version is below it.
    /// </summary>
    public class Command_MessageEx : Command
    {
        public Command_MessageEx()
            : base("messageex", Api._GT("输出信息"))
        {
            DeclareStrParam("", "", false, "msg", Api._GT("信息内容."));
            DeclareIntParam("", 1, false, "continue", Api._GT("是否继续执行."));
            DeclareIntParam("", 1, false, "quit", Api._GT("是否关闭游戏."));
            DeclareIntParam("", 1, false, "loc", Api._GT("是否本地获取URL"));
            DeclareStrParam("", "", false, "url", "URL.");
            DeclareIntParam("", 1, false, "ver", Api._GT("小于这个版本才执行"));
        }

        public override ICommand Clone()
        {
            return new Command_MessageEx();
        }

        /// <summary>
        /// Reads the same five parameters as Command_Message plus ver, which is read from unnamed5
        /// without checking the result.
        /// </summary>
        public override bool Execute()
        {
            string msg = string.Empty;
            string url = string.Empty;
            int nQuit = 0;
            int nConinue = 1;
            int nLoc = 0;
            int ver = 0;

            if (!GetStrParam("unnamed0", ref msg))
            {
                Help_Update.ErrorLn("Command_Message unnamed0 Error");
                return false;
            }
            if (!GetIntParam("unnamed1", ref nConinue))
            {
                Help_Update.ErrorLn("Command_Message unnamed1 Error");
                return false;
            }
            if (!GetIntParam("unnamed2", ref nQuit))
            {
                Help_Update.ErrorLn("Command_Message unnamed2 Error");
                return false;
            }
            GetIntParam("unnamed3", ref nLoc);
            GetStrParam("unnamed4", ref url);
            GetIntParam("unnamed5", ref ver);//小于这个版本才执行
            // The true argument is passed straight to GetUpdateSchemeVer, and the number it
            // returns is compared with ver.
            int nVer = UpdateScheme.Instance.GetUpdateSchemeVer(true);//当前版本ID

            // If the current version has already reached ver, the command succeeds without doing
            // anything. Example: with a current version of 12, ver=12 skips the message and ver=13
            // shows it. If ver stays at its local default of 0, any non-negative version skips.
            if (nVer >= ver)
            {
                return true;
            }

            // The box, the confirm flow and m_Output below work exactly as in Command_Message.
            SUpdateMessage Message = new SUpdateMessage();
            Message.Type = EMMessageType.EMMessageType_Link;
            Message.szMessage = msg;
            Message.szUrl = url;
            Message.bQuit = nQuit == 1 ? true : false;
            Message.bLoc = nLoc == 1 ? true : false;
            Help_Update.GetEventEngine().FireExecute(GameEvent.EVENT_ID_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, Message);
            UpdateFlow_CheckConfirm Confirm = new UpdateFlow_CheckConfirm(0, true);
            Help_Update.GetUpdateEngine().AddFlow(Confirm);
            Help_Update.GetUpdateEngine().NextFlow();

            m_Output = msg;
            return true;
        }
    }

    /// <summary>
    /// Shows the message only when the native tolua library cannot be used. Whether it can is
    /// tested by calling luaL_newstate once.
    /// </summary>
    public class Command_Message_Check_lua : Command
    {
        public Command_Message_Check_lua()
            : base("messagechecklua", Api._GT("输出信息"))
        {
            DeclareStrParam("", "", false, "msg", Api._GT("信息内容."));
            DeclareIntParam("", 1, false, "continue", Api._GT("是否继续执行."));
            DeclareIntParam("", 1, false, "quit", Api._GT("是否关闭游戏."));
            DeclareIntParam("", 1, false, "loc", Api._GT("是否本地获取URL"));
            DeclareStrParam("", "", false, "url", "URL.");
        }

        /// <summary>
        /// A P/Invoke binding to luaL_newstate in the native tolua library, using the cdecl
        /// convention. .NET only resolves such a binding on the first call, so a missing library or
        /// entry point shows up as an exception at the call in Execute, not when the class loads.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("tolua", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl, EntryPoint = "luaL_newstate")]
        public static extern System.IntPtr luaL_newstate();

        public override ICommand Clone()
        {
            return new Command_Message_Check_lua();
        }

        /// <summary>
        /// Parameter handling is the same as Command_Message: the first three are required, and loc
        /// and url are optional.
        /// </summary>
        public override bool Execute()
        {
            string msg = string.Empty;
            string url = string.Empty;
            int nQuit = 0;
            int nConinue = 1;
            int nLoc = 0;

            if (!GetStrParam("unnamed0", ref msg))
            {
                Help_Update.ErrorLn("Command_Message unnamed0 Error");
                return false;
            }
            if (!GetIntParam("unnamed1", ref nConinue))
            {
                Help_Update.ErrorLn("Command_Message unnamed1 Error");
                return false;
            }
            if (!GetIntParam("unnamed2", ref nQuit))
            {
                Help_Update.ErrorLn("Command_Message unnamed2 Error");
                return false;
            }
            GetIntParam("unnamed3", ref nLoc);
            GetStrParam("unnamed4", ref url);

            bool f = false;
            // If the native call succeeds, Lua support counts as present. Any exception, such as a
            // failure to load the DLL or find the entry point, is logged with its stack trace and
            // counts as absent.
            try
            {
                luaL_newstate();
                f = true;
                TRACE.ErrorLn("support toLa");
            }
            catch (Exception e)
            {
                f = false;
                TRACE.ErrorLn("support Lua false: not support toLa" + e.StackTrace);
            }

            // With the library present, the command succeeds and no message is shown.
            if (f)
            {
                return true;
            }

            // Only reached when the library is absent. It builds the same link message, confirm
            // flow and output as Command_Message.
            SUpdateMessage Message = new SUpdateMessage();
            Message.Type = EMMessageType.EMMessageType_Link;
            Message.szMessage = msg;
            Message.szUrl = url;
            Message.bQuit = nQuit == 1 ? true : false;
            Message.bLoc = nLoc == 1 ? true : false;
            Help_Update.GetEventEngine().FireExecute(GameEvent.EVENT_ID_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, Message);
            UpdateFlow_CheckConfirm Confirm = new UpdateFlow_CheckConfirm(0, true);
            Help_Update.GetUpdateEngine().AddFlow(Confirm);
            Help_Update.GetUpdateEngine().NextFlow();

            m_Output = msg;
            return true;
        }
    }

    /// <summary>
    /// Blocks the calling thread for the given number of milliseconds, 1000 by default.
    /// </summary>
    public class Command_Wait : Command
    {
        public Command_Wait()
            : base("wait", Api._GT("等待一定时间"))
        {
            DeclareIntParam("", 1000, false, "time", Api._GT("等待时间(毫秒)"));
        }

        public override ICommand Clone()
        {
            return new Command_Wait();
        }

        public override bool Execute()
        {
            int time = 1000;
            // A missing time parameter fails the command at once, without waiting.
            if (!GetIntParam("unnamed0", ref time))
            {
                return false;
            }
            // Polls the tick counter and sleeps 10 ms between checks. Example: time=1000 loops
            // until the counter has moved on by at least 1000, about a hundred sleeps. Zero or a
            // negative time skips the loop.
            int curTick = Api.GetTickCount();
            while (Api.GetTickCount() - curTick < time)
            {
                System.Threading.Thread.Sleep(10);
            }

            return true;
        }
    }

    /// <summary>
    /// Copies the required DLLs from their data copies in the scripts folder over the ones in the
    /// Managed folder, marks the update as needing a restart and signals the flow.
    /// </summary>
    public class Command_Replace : Command
    {
        private UpdateFlow_Execute m_hProcess;

        public Command_Replace()
            : base("replace", Api._GT("替换文件"))
        {
        }

        public override ICommand Clone()
        {
            return new Command_Replace();
        }

        /// <summary>
        /// The restart flag is set before the flow is told to go on, and only after every copy in
        /// DoCopy has run.
        /// </summary>
        public override bool Execute()
        {
            if (!DoCopy())
            {
                Help_Update.ErrorLn("Command_Replace DoCopy Fail!");
                return false;
            }
            Help_Update.GetUpdateEngine().SetNeedReStart(true);
            m_hProcess.OnEvent(null);
            return true;
        }

        /// <summary>
        /// Works from ResourceConfigManager.m_RequiredDllNames. For a name such as X, it copies
        /// base/scripts/X.data to base/Managed/X.dll, where base is the application base directory.
        /// </summary>
        private bool DoCopy()
        {
            for (int i = 0; i < ResourceConfigManager.m_RequiredDllNames.Length; i++)
            {
                string sourceFileFullPath = string.Empty;
                string targetFileFullPath = string.Empty;

                sourceFileFullPath = string.Format("{0}/scripts/{1}.data", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, ResourceConfigManager.m_RequiredDllNames[i]);
                targetFileFullPath = string.Format("{0}/Managed/{1}.dll", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, ResourceConfigManager.m_RequiredDllNames[i]);
                if (!System.IO.File.Exists(sourceFileFullPath))
                {
                    //继续，可能有的目录里用不到这个文件
                    continue;
                }

                // An existing target is deleted before the copy, which also uses overwrite=true.
                // An exception from Delete or Copy escapes this method rather than being turned
                // into a false result.
                if (System.IO.File.Exists(targetFileFullPath))
                {
                    System.IO.File.Delete(targetFileFullPath);
                }

                System.IO.File.Copy(sourceFileFullPath, targetFileFullPath, true);
            }

            // Returns true whenever the loop completes, including when no source file existed and
            // nothing was copied.
            return true;
        }

        /// <summary>
        /// Must be called before Execute, because Execute calls OnEvent on this handle.
        /// </summary>
        public void SetProcessHandle(UpdateFlow_Execute Handle)
        {
            m_hProcess = Handle;
        }

        public object GetProcessHandle()
        {
            return m_hProcess;
        }
    }

    /// <summary>
    /// Deletes one file from the file system after expanding its path.
    /// </summary>
    public class Command_Remove : Command
    {
        public Command_Remove()
            : base("remove", Api._GT("删除文件"))
        {
            DeclareStrParam("", "", false, "file", Api._GT("文件路径."));
        }

        public override ICommand Clone()
        {
            return new Command_Remove();
        }

        public override bool Execute()
        {
            string file = string.Empty;

            if (!GetStrParam("unnamed0", ref file))
            {
                Help_Update.ErrorLn("Command_Remove unnamed0 Error");
                return false;
            }

            // FilloutPath expands the script path. The result is then wrapped in a CPath and
            // turned into a full path before CFile.Delete is called with its string.
            FilloutPath(ref file);

            CPath oPath = new CPath(file, true, 0, 0);
            CPath.ToggleFullPath(ref oPath);
            CFile.Delete(oPath.str);

            return true;
        }
    }

    /// <summary>
    /// Writes a single option/key/value entry into one of two ini stores.
    /// </summary>
    public class Command_SetConfig : Command
    {
        public Command_SetConfig()
            : base("setconfig", Api._GT("修改配置文件选项"))
        {
            DeclareStrParam("", "", false, "option", Api._GT("选项归类"));
            DeclareStrParam("", "", false, "key", Api._GT("键"));
            DeclareStrParam("", "", false, "value", Api._GT("值"));
            DeclareIntParam("", 0, true, "flag", Api._GT("0 设置游戏配置 1设置自动更新配置"));
        }

        public override ICommand Clone()
        {
            return new Command_SetConfig();
        }

        public override bool Execute()
        {
            string option = string.Empty;
            string key = string.Empty;
            string value = string.Empty;
            int flag = 0;

            if (!GetStrParam("unnamed0", ref option))
            {
                Help_Update.ErrorLn("Command_SetConfig unnamed0 Error");
                return false;
            }
            if (!GetStrParam("unnamed1", ref key))
            {
                Help_Update.ErrorLn("Command_SetConfig unnamed1 Error");
                return false;
            }
            if (!GetStrParam("unnamed2", ref value))
            {
                Help_Update.ErrorLn("Command_SetConfig unnamed2 Error");
                return false;
            }
            // The flag is declared optional with a default of 0, but here its read is checked, so
            // the command fails if unnamed3 cannot be read.
            if (!GetIntParam("unnamed3", ref flag))
            {
                Help_Update.ErrorLn("Command_SetConfig unnamed3 Error");
                return false;
            }

            // A flag of 0 writes to GameIni and any other value writes to UpdateIni. For example,
            // flag=2 behaves like flag=1.
            if (flag == 0)
            {
                GameIni.Instance.SetString(option, key, value);
            }
            else
            {
                UpdateIni.Instance.SetString(option, key, value);
            }
            return true;
        }
    }

    /// <summary>
    /// Sets a variable in the update scheme, so later script text can use it.
    /// </summary>
    public class Command_SetVar : Command
    {
        public Command_SetVar()
            : base("setvar", Api._GT("修改更新计划中的环境变量"))
        {
            DeclareStrParam("", "", false, "key", Api._GT("键"));
            DeclareStrParam("", "", false, "value", Api._GT("值"));
        }

        public override ICommand Clone()
        {
            return new Command_SetVar();
        }

        public override bool Execute()
        {
            string key = "";
            string value = "";

            if (!GetStrParam("unnamed0", ref key))
            {
                Help_Update.ErrorLn("Command_SetVar unnamed0 Error");
                return false;
            }
            if (!GetStrParam("unnamed1", ref value))
            {
                Help_Update.ErrorLn("Command_SetVar unnamed1 Error");
                return false;
            }
            // Variables inside the value are expanded first, so the value stored is already
            // resolved. The key is stored exactly as given.
            UpdateScheme.Instance.ReplaceVariables(ref value);
            UpdateScheme.Instance.SetSchemeVar(key, value);
            
            return true;
        }
    }

    /// <summary>
    /// Runs another command only if a file's presence matches what the script expects: exist=1
    /// means the file is there, exist=0 means it is not.
    /// </summary>
    public class Command_CheckFile : Command
    {
        public Command_CheckFile()
            : base("checkfile", Api._GT("检查文件是否存在"))
        {
            DeclareStrParam("", "", false, "file_path", Api._GT("文件路径"));
            DeclareIntParam("", 1, false, "exist", Api._GT("是否存在"));
            DeclareStrParam("", "", false, "command", Api._GT("执行命令"));
        }

        public override ICommand Clone()
        {
            return new Command_CheckFile();
        }

        public override bool Execute()
        {
            string path = string.Empty;
            int nexit = 0;
            string strYesCmd = string.Empty;
            if (!GetStrParam("unnamed0", ref path))
            {
                Help_Update.ErrorLn("Command_CheckFile unnamed0 Error");
                return false;
            }
            // The flag's local default is 0, but the read is checked, so a missing flag fails the
            // command instead of falling back to that default.
            if (!GetIntParam("unnamed1", ref nexit))
            {
                Help_Update.ErrorLn("Command_CheckFile unnamed1 Error");
                return false;
            }
            if (!GetStrParam("unnamed2", ref strYesCmd))
            {
                Help_Update.ErrorLn("Command_CheckFile unnamed1 Error");
                return false;
            }
            FilloutPath(ref path);
            bool bf = CPath.IsFile(path);//文件是否存在
            // There are two matching cases. Example: when the file exists and exist=1, the command
            // runs; when the file exists and exist=0, it is skipped and the result is still true.
            if ((!bf && nexit == 0) || (bf && nexit == 1))//文件不存在 or 文件存在
            {

                // The same text is passed to CreateCommand and then to Parse, so the factory picks
                // the command from that text and Parse fills in its parameters. If no command is
                // created or parsing fails, checkfile still returns true.
                ICommand cmd = CommandFactory.Instance.CreateCommand(strYesCmd);
                if (cmd == null)
                    return true;
                if (!cmd.Parse(strYesCmd))
                {
                    cmd.Release();
                    return true;
                }
                // The nested command's result is ignored and it is always released afterwards, so
                // checkfile succeeds whatever the nested command did.
                cmd.Execute();
                cmd.Release();
            }
            return true;
        }
    }

    /// <summary>
    /// Stores the install type as the SetupType value in the Update section of UpdateIni.
    /// </summary>
    public class Command_SetSetupType : Command
    {
        public Command_SetSetupType()
            : base("setuptype", Api._GT("设置本地安装类型"))
        {
            DeclareIntParam("", 0, false, "setuptype", Api._GT("安装类型"));
        }

        public override ICommand Clone()
        {
            return new Command_SetSetupType();
        }

        public override bool Execute()
        {
            int setuptype = 3;
            if (!GetIntParam("unnamed0", ref setuptype))
            {
                Help_Update.ErrorLn("Command_SetSetupType unnamed0 Error");
                return false;
            }

            UpdateIni.Instance.SetInt("Update", "SetupType", setuptype);
            return true;
        }
    }

    /// <summary>
    /// Removes a directory from a resource package file. The first parameter is the package and the
    /// second is the directory inside it.
    /// </summary>
    public class Command_RemoveDir : Command
    {
        public Command_RemoveDir()
            : base("RemoveDir", Api._GT("删除目录"))
        {
            DeclareStrParam("", "", false, "packfile", Api._GT("包文件路径."));
            DeclareStrParam("", "", false, "dir", Api._GT("要删除的目录."));
        }

        public override bool Execute()
        {
            string fname = String.Empty;
            string dirname = String.Empty;
            if (!GetStrParam("unnamed0", ref fname))
            {
                Help_Update.ErrorLn("Command_RemoveDir unnamed0 Error");
                return false;
            }
            FilloutPath(ref fname);
            // Only the package path is required. The directory read is not checked, so a missing
            // value stays empty before FilloutPath expands it.
            GetStrParam("unnamed1", ref dirname);
            FilloutPath(ref dirname);

            // The package steps run in this order: create the operation object, open the package,
            // make the change, close the package, release the object. Each failure puts its own
            // text in m_Output.
            calrivio.Common.IPkgOperation pkgOp = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (null == pkgOp)
            {
                m_Output = Api._GT("创建游戏资源包接口失败!");
                return false;
            }
            if (!pkgOp.OpenPackage(fname))
            {
                m_Output = Api._GT("打开游戏资源目录失败!");
                return false;
            }
            if (!pkgOp.RemoveDir(dirname))
            {
                m_Output = Api._GT("删除游戏资源目录失败!");
                pkgOp.ClosePackage();
                return false;
            }
            // On success the package is closed before the operation object is released.
            pkgOp.ClosePackage();
            pkgOp.Release();

            return true;
        }

        public override ICommand Clone()
        {
            return new Command_RemoveDir();
        }
    }

    /// <summary>
    /// Removes a single stream from a package file. The steps and the parameter handling match
    /// Command_RemoveDir.
    /// </summary>
    public class Command_RemoveFile : Command
    {
        public Command_RemoveFile()
            : base("RemoveFile", Api._GT("删除文件"))
        {
            DeclareStrParam("", "", false, "packfile", Api._GT("包文件路径."));
            DeclareStrParam("", "", false, "file", Api._GT("要删除的文件."));
        }

        public override bool Execute()
        {
            string fname = String.Empty;
            string filename = String.Empty;
            if (!GetStrParam("unnamed0", ref fname))
            {
                Help_Update.ErrorLn("Command_RemoveFile unnamed0 Error");
                return false;
            }
            FilloutPath(ref fname);
            GetStrParam("unnamed1", ref filename);
            FilloutPath(ref filename);

            calrivio.Common.IPkgOperation pkgOp = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (null == pkgOp)
            {
                m_Output = Api._GT("创建游戏资源包接口失败!");
                return false;
            }
            // On these failure paths the package is closed and the operation object released
            // before returning false.
            if (!pkgOp.OpenPackage(fname))
            {
                m_Output = Api._GT("打开游戏资源文件失败!");
                pkgOp.ClosePackage();
                pkgOp.Release();
                return false;
            }
            if (!pkgOp.RemoveStream(filename))
            {
                m_Output = Api._GT("删除游戏资源文件失败!");
                pkgOp.ClosePackage();
                pkgOp.Release();
                return false;
            }
            pkgOp.ClosePackage();
            pkgOp.Release();

            return true;
        }

        public override ICommand Clone()
        {
            return new Command_RemoveFile();
        }
    }

    /// <summary>
    /// Renames a stream inside a package. The three parameters are the package path, the current
    /// name and the new name, and each goes through FilloutPath.
    /// </summary>
    public class Command_Rename : Command
    {
        public Command_Rename()
            : base("Rename", Api._GT("文件改名"))
        {
            DeclareStrParam("", "", false, "packfile", Api._GT("包文件路径."));
            DeclareStrParam("", "", false, "srcname", Api._GT("原名称."));
            DeclareStrParam("", "", false, "desname", Api._GT("目标名称."));
        }

        public override bool Execute()
        {
            string fname = String.Empty;
            string srcname = String.Empty;
            string desname = String.Empty;
            if (!GetStrParam("unnamed0", ref fname))
            {
                Help_Update.ErrorLn("Command_Rename unnamed0 Error");
                return false;
            }
            FilloutPath(ref fname);
            GetStrParam("unnamed1", ref srcname);
            FilloutPath(ref srcname);
            GetStrParam("unnamed2", ref desname);
            FilloutPath(ref desname);

            calrivio.Common.IPkgOperation pkgOp = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (null == pkgOp)
            {
                m_Output = Api._GT("创建游戏资源包接口失败!");
                return false;
            }
            if (!pkgOp.OpenPackage(fname))
            {
                m_Output = Api._GT("打开游戏资源包文件失败!");
                return false;
            }
            // The rename goes through RenameStream on the open package. On failure the package is
            // closed and the command returns false with an error text.
            if (!pkgOp.RenameStream(srcname, desname))
            {
                m_Output = Api._GT("更改游戏资源文件失败!");
                pkgOp.ClosePackage();
                return false;
            }
            pkgOp.ClosePackage();
            pkgOp.Release();

            return true;
        }

        public override ICommand Clone()
        {
            return new Command_Rename();
        }
    }

    /// <summary>
    /// Adds one file to a package as a stream, from srcname on disk to desname inside the package.
    /// </summary>
    public class Command_AddFile : Command
    {
        public Command_AddFile()
            : base("AddFile", Api._GT("添加文件"))
        {
            DeclareStrParam("", "", false, "packfile", Api._GT("包文件路径."));
            DeclareStrParam("", "", false, "srcname", Api._GT("原名称."));
            DeclareStrParam("", "", false, "desname", Api._GT("目标名称."));
        }

        public override bool Execute()
        {
            string fname = String.Empty;
            string srcname = String.Empty;
            string desname = String.Empty;
            if (!GetStrParam("unnamed0", ref fname))
            {
                Help_Update.ErrorLn("Command_AddFile unnamed0 Error");
                return false;
            }
            FilloutPath(ref fname);
            GetStrParam("unnamed1", ref srcname);
            FilloutPath(ref srcname);
            GetStrParam("unnamed2", ref desname);
            FilloutPath(ref desname);

            calrivio.Common.IPkgOperation pkgOp = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (null == pkgOp)
            {
                m_Output = Api._GT("创建游戏资源包接口失败!");
                return false;
            }
            if (!pkgOp.OpenPackage(fname))
            {
                m_Output = Api._GT("打开游戏资源包文件失败!");
                return false;
            }
            // AddStream is called with both boolean options set to true. Their meaning is defined
            // by IPkgOperation.
            if (!pkgOp.AddStream(srcname, desname, true, true))
            {
                m_Output = Api._GT("添加游戏资源文件失败!");
                pkgOp.ClosePackage();
                return false;
            }
            pkgOp.ClosePackage();
            pkgOp.Release();

            return true;
        }

        public override ICommand Clone()
        {
            return new Command_AddFile();
        }
    }

    /// <summary>
    /// Adds a whole directory to a package. Unlike AddFile, the two names are wrapped in CPath
    /// objects before being passed on.
    /// </summary>
    public class Command_AddDir : Command
    {
        public Command_AddDir()
            : base("AddDir", Api._GT("添加目录"))
        {
            DeclareStrParam("", "", false, "packfile", Api._GT("包文件路径."));
            DeclareStrParam("", "", false, "srcname", Api._GT("原名称."));
            DeclareStrParam("", "", false, "desname", Api._GT("目标名称."));
        }

        public override bool Execute()
        {
            string fname = String.Empty;
            string srcname = String.Empty;
            string desname = String.Empty;
            if (!GetStrParam("unnamed0", ref fname))
            {
                Help_Update.ErrorLn("Command_AddDir unnamed0 Error");
                return false;
            }
            FilloutPath(ref fname);
            GetStrParam("unnamed1", ref srcname);
            FilloutPath(ref srcname);
            GetStrParam("unnamed2", ref desname);
            FilloutPath(ref desname);

            calrivio.Common.IPkgOperation pkgOp = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (null == pkgOp)
            {
                m_Output = Api._GT("创建游戏资源包接口失败!");
                return false;
            }
            if (!pkgOp.OpenPackage(fname))
            {
                m_Output = Api._GT("打开游戏资源包文件失败!");
                return false;
            }
            // These CPath objects are built with the same constructor arguments as in
            // Command_Remove and passed by ref to AddDir.
            CPath srcdir = new CPath(srcname, true, 0, 0);
            CPath desdir = new CPath(desname, true, 0, 0);
            if (!pkgOp.AddDir(ref srcdir, ref desdir, true))
            {
                m_Output = Api._GT("添加游戏资源目录!");
                pkgOp.ClosePackage();
                return false;
            }
            pkgOp.ClosePackage();
            pkgOp.Release();

            return true;
        }

        public override ICommand Clone()
        {
            return new Command_AddDir();
        }
    }

    /// <summary>
    /// Merges one package file into another. The first parameter is the package that is opened and
    /// the second is the file merged into it, whatever the declared names say.
    /// </summary>
    public class Command_MergeMPK : Command
    {
        public Command_MergeMPK()
            : base("MergeMPK", Api._GT("合并游戏资源文件"))
        {
            DeclareStrParam("", "", false, "srcname", Api._GT("原名称."));
            DeclareStrParam("", "", false, "desname", Api._GT("目标名称."));
        }

        public override bool Execute()
        {
            string fname = String.Empty;
            string srcname = String.Empty;
            if (!GetStrParam("unnamed0", ref fname))
            {
                Help_Update.ErrorLn("Command_MergeMPK unnamed0 Error");
                return false;
            }
            FilloutPath(ref fname);
            // Both paths are required here, unlike the other package commands, where only the
            // first one is.
            if (!GetStrParam("unnamed1", ref srcname))
            {
                Help_Update.ErrorLn("Command_MergeMPK unnamed1 Error");
                return false;
            }
            FilloutPath(ref srcname);

            calrivio.Common.IPkgOperation pkgOp = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (null == pkgOp)
            {
                m_Output = Api._GT("创建游戏资源包接口失败!");
                return false;
            }
            if (!pkgOp.OpenPackage(fname))
            {
                m_Output = Api._GT("打开游戏资源包文件失败!");
                return false;
            }

            // AddMpk takes the second path, true, and a null last argument.
            if (!pkgOp.AddMpk(srcname, true, null))
            {
                m_Output = Api._GT("合并游戏资源文件失败!");
                pkgOp.ClosePackage();
                return false;
            }
            pkgOp.ClosePackage();
            pkgOp.Release();

            return true;
        }

        public override ICommand Clone()
        {
            return new Command_MergeMPK();
        }
    }

    /// <summary>
    /// Defragments a package file through the static PkgOperation.CleanPackage.
    /// </summary>
    public class Command_CleanFragment : Command
    {
        public Command_CleanFragment()
            : base("CleanFragment", Api._GT("清除包碎片"))
        {
            DeclareStrParam("", "", false, "packfile", Api._GT("包文件路径."));
        }

        public override bool Execute()
        {
            string fname = String.Empty;
            if (!GetStrParam("unnamed0", ref fname))
            {
                Help_Update.ErrorLn("Command_CleanFragment unnamed0 Error");
                return false;
            }
            FilloutPath(ref fname);

            // The operation object created here is only checked for null and then released. The
            // cleaning is done by the static CleanPackage call with fixed arguments.
            calrivio.Common.IPkgOperation pkgOp = calrivio.FileSystem.PkgOperation.CreatePkgOperation();
            if (null == pkgOp)
            {
                m_Output = Api._GT("创建游戏资源包接口失败!");
                return false;
            }
            // The command returns true here whatever CleanPackage returns, as long as the
            // operation object could be created.
            calrivio.FileSystem.PkgOperation.CleanPackage(fname, -1, -1, null, 0.95f, "");
            pkgOp.Release();

            return true;
        }

        public override ICommand Clone()
        {
            return new Command_CleanFragment();
        }
    }
}
