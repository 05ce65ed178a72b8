/*
 * Runs a client update as a queue of flow objects driven by a heartbeat timer. Create builds the
 * event center, timer manager, coroutine pool, HTTP manager and download engine, registers this
 * object as timer 0, then InitEnvironment either queues an init flow or starts the coroutine that
 * reads the update scheme. ReadCallback queues one flow per project that needs updating, and each
 * timer tick calls OnUpdate, which runs the head of m_TaskSchedule only after NextFlow has cleared
 * the m_bChocked lock. Flows report back through the shared state here: progress counters, the
 * message pool, error codes, remote versions and the info strings they set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using calrivio.FileSystem;
using calrivio.Common;
using calrivio.DownloadEngine;

namespace calrivio.UpdateEngine
{
	public class CUpdateEngine : IUpdateEngine, ITimerHandler
	{
		/// <summary>
		/// Returns false at the first subsystem that fails to start. Fields are reset first because
		/// InitEnvironment, at the end, may already queue flows and start a coroutine that reads
		/// them.
		/// </summary>
		public bool Create()
		{
			//初始化变量
			m_TaskSchedule = new List<IUpdateFlow>();
			// Created here because OnStart writes nVersion on this object.
			m_RemoteVersion = new REMOTE_VERSION();
			m_RemoteVersionList = new Dictionary<int, REMOTE_VERSION>();
			m_MsgPool = new CSwappingList<string>();
			m_ForeceSetup = new Dictionary<int, bool>();

			m_strBannder = string.Empty;
			m_strProjectName = string.Empty;
			m_strErrorMsg = string.Empty;
			m_strVersionBranch = string.Empty;
			m_strVersionAlias = string.Empty;
			m_pCurrentFlow = null;
			m_nProgress = 0;
			m_totalBytesNeedDownload = 0;
			m_DownloadedBytes = 0;
			m_CompletedBytes = 0;
			m_dwLastestVersion = 0;
			// -1 means no project is selected yet; GetLocalVersion treats any negative project as
			// "use the branch or current project".
			m_nCurProject = -1;
			m_nLastError = 0;
			m_nBranchProject = -1;
			m_bNeedCleanFragment = false;
			m_bUpdateOK = false;
			// Starts locked, so heartbeat ticks do nothing until something calls NextFlow.
			m_bChocked = true;
			m_nPartnerID = 0;
			m_InitFinish = false;
			m_bNeedReStart = false;
			m_bProjectChanger = false;
			m_bIsUpdate = false;
			m_szBlock = string.Empty;
			m_bMinipack = false;

            m_bDownload = false;

			// 打开游戏配置文件GameIni
			Singleton<GameIni>.Instance.Open();
			m_pTrace = new CTraceModule();

			// 创建事件中心对象
			m_eventEngine = new CEventEngine();
			if (!m_eventEngine.Create())
			{
				return false;
			}
			// 定时器对象
			m_TimerAxis = new CTimerManager();
			if (!m_TimerAxis.Create())
			{
				Help_Update.ErrorLn(Api._NGT("定时器初始化失败"));
				return false;
			}
			// 协程池
			m_CoroutinePoolExcutor = new CoroutinePoolExecutor();
			if (m_CoroutinePoolExcutor == null)
			{
				Help_Update.ErrorLn(Api._NGT("协程池初始化失败"));
				return false;
			}
			// Http请求管理器
			if (!Singleton<CHttp>.Instance.Create())
			{
				Help_Update.ErrorLn(Api._NGT("Http请求管理器初始化失败"));
				return false;
			}
			m_DownloadEngine = new CDownloadEngine();
			if (!m_DownloadEngine.Initialize())
			{
				Help_Update.ErrorLn(Api._NGT("下载引擎初始化失败!请查看官方网站相关说明或联系官方客服人员"));
				return false;
			}

			// 添加心跳定时器
			Help_Update.GetTimerAxis().AddTimer(this, 0, 300, "UpdateEngine Create");

			// 指定剧本
			m_szUpdateSchemeName = UpdateDef.UPDATE_SCHEME_FILE;
            // m_bIsUpdate stays true for the normal update, which makes StopBlockDownload refuse
            // until RequestBlockDownload clears it.
            m_bIsUpdate = true;
			Singleton<UpdateScheme>.Instance.SetUpdateSchemeName(m_szUpdateSchemeName, EMUpdateSchemeType.IS_UPDATE);
			// 初始化更新环境
			if (!InitEnvironment()){ return false; }

			return true;
		}

        /// <summary>
        /// Reuses the same flow machinery with another scheme file in BLOCK_DOWNLOAD mode. It
        /// resets the update state and calls OnStart directly, so the scheme is read again at once;
        /// it always returns true.
        /// </summary>
        public bool RequestBlockDownload(string szFileName)
        {
            m_szUpdateSchemeName = szFileName;

            m_bUpdateOK = false;
            m_nCurProject = -1;
            m_bIsUpdate = false;
            m_bNeedReStart = false;
            m_nProgress = 0;
            m_totalBytesNeedDownload = 0;
            m_nLastError = 0;

            Singleton<UpdateScheme>.Instance.SetUpdateSchemeName(m_szUpdateSchemeName, EMUpdateSchemeType.BLOCK_DOWNLOAD); 
            OnStart();
            return true;
        }

        /// <summary>
        /// Returns false during the normal update. Otherwise it drops every queued flow and
        /// releases only the one currently running.
        /// </summary>
        public bool StopBlockDownload()
        {
            if(m_bIsUpdate)
            {
                return false;
            }
            m_nProgress = 0;
            m_DownloadedBytes = 0;

            m_TaskSchedule.Clear();
            if (m_pCurrentFlow != null)
            {
                m_pCurrentFlow.Release();
                m_pCurrentFlow = null;
            }
            return true;
        }

		public void Release()
		{
			Close();
		}

		public void SetIsHaveNewVer(bool flag) { IsHaveDownloadNewVer = flag; }

		public bool GetIsHaveNewVer() { return IsHaveDownloadNewVer; }

		#region get - set
		public IUpdateFlow GetCurrentFlow()
		{
			return m_pCurrentFlow;
		}


		public REMOTE_VERSION GetRemoteVersion()
		{
			return m_RemoteVersion;
		}


		public void SetRemoteVersion(REMOTE_VERSION ver)
		{
			m_RemoteVersion = ver;
		}


		public Dictionary<int, REMOTE_VERSION> GetRemoteVersionList()
		{
			return m_RemoteVersionList;
		}


		/// <summary>
		/// Takes one message from the pool, or returns an empty string when the pool reports none.
		/// </summary>
		public string GetUpdateMsg()
		{
			string msg = string.Empty;
			if (!m_MsgPool.Get(out msg))
			{
				return "";
			}
			return msg;
		}


		public void OutputMsg(string msg)
		{
			m_MsgPool.Add(msg);
		}


		public void OutputLog(string msg)
		{
			TRACE.TraceLn(msg);
		}


		/// <summary>
		/// Also queues the text for display. OnUpdate checks the recorded code: a nonzero code
		/// keeps it from adding its generic failure message on top.
		/// </summary>
		public void OutputErrorMsg(string msg, int error_code = 1)
		{
			OutputMsg(msg);
			m_nLastError = error_code;
			m_strErrorMsg = msg;
		}


		public string GetLastErrorMsg()
		{
			return m_strErrorMsg;
		}


		public int GetLastError()
		{
			return m_nLastError;
		}


		public int GetProgress()
		{
			return m_nProgress;
		}


		public void SetProgress(int value)
		{
			m_nProgress = value;
		}


		/// <summary>
		/// Keeps the largest value reported, so the total never shrinks until RequestBlockDownload
		/// resets it; reporting 500 and then 300 leaves 500.
		/// </summary>
		public void TotalBytesNeedDownload(ulong bytes)
		{
			if (bytes > m_totalBytesNeedDownload)
			{
				m_totalBytesNeedDownload = bytes;
			}
		}

		public ulong GetTotalBytesNeedDownload()
		{
			return m_totalBytesNeedDownload;
		}

		// 包体进度
		public int GetTotalProgress()
		{
			ulong t = (m_DownloadedBytes + m_CompletedBytes) * 100 / (m_totalBytesNeedDownload + 1);
			return (int)(t >= 100 ? 100 : t);
		}

		/// <summary>
		/// Replaces the in-progress byte count, while AddCompletedBytes accumulates. Their sum is
		/// what the progress and finish-size methods report.
		/// </summary>
		public void SetDownloadedBytes(ulong bytes)
		{
			m_DownloadedBytes = bytes;
		}

		public void AddCompletedBytes(ulong bytes)
		{
			m_CompletedBytes += bytes;
		}

		string GetBanner()
		{
			return m_strBannder;
		}


		public void SetBanner(string banner)
		{
			m_strBannder = banner;
		}


		string GetProjectName()
		{
			return m_strProjectName;
		}


		public void SetProjectName(string name)
		{
			m_strProjectName = name;
		}


		public void SetLastestVersion(uint ver)
		{
			m_dwLastestVersion = ver;
		}


		public uint GetLastestVersion()
		{
			return m_dwLastestVersion;
		}


		string GetVersionBranch()
		{
			return m_strVersionBranch;
		}


		string GetVersionAlias()
		{
			return m_strVersionAlias;
		}


		/// <summary>
		/// m_bProjectChanger records whether the project differs from the previous one: -1 to 2
		/// gives true, 2 to 2 gives false.
		/// </summary>
		public void SetCurrentProject(int pj)
		{
			m_bProjectChanger = !(m_nCurProject == pj);
			m_nCurProject = pj;
		}


		public int GetCurrentProject()
		{
			return m_nCurProject;
		}


		int GetBranchProject()
		{
			return m_nBranchProject;
		}


		public bool NeedCleanFragment()
		{
			return m_bNeedCleanFragment;
		}


		public void SetCleanFragment(bool flag)
		{
			m_bNeedCleanFragment = flag;
		}


		public bool IsUpdateOK()
		{
			return m_bUpdateOK;
		}


		public int GetPartnerID()
		{
			return m_nPartnerID;
		}
		#endregion


		#region
		/// <summary>
		/// Opens the trace log, starts the async IO frame and writes a default district when none
		/// is stored. It then compares the two scheme versions to pick between the init flow and
		/// the normal start; it returns false only when the trace module cannot be created.
		/// </summary>
		bool InitEnvironment()
		{
			if (m_pTrace == null || !m_pTrace.Create("updatelog.html"))
			{
				Help_Update.ErrorLn("InitEnvironment failed! m_pTrace.Create() == false!");
				return false;
			}

			AsynIoFrame.Initialize();

            string strDistrict = Singleton<UpdateIni>.Instance.GetString("Login", "District", "");
            // An empty district would make every district filter in NeedUpdate fail, so a default
            // is stored here.
            if (strDistrict.Length <= 0)
            {
                strDistrict = Api._GT("内测区 龙腾");
                Singleton<UpdateIni>.Instance.SetString("Login", "District", strDistrict);

            }
            
			bool needCheck = false;
			int nSchemeVer = Singleton<UpdateScheme>.Instance.GetUpdateSchemeVer(false);

			int nSchemeVerFromLocal = Singleton<UpdateScheme>.Instance.GetUpdateSchemeVer(true);
			int nForceUpdate = IniHelper.PlayerPrefGetInt("UpdateCheckValidity", 0);
			// With UpdateCheckValidity set to 1, the check runs only when the value read with true
			// is higher. Otherwise it also runs when nSchemeVer is 0. The two rules differ only
			// when nSchemeVer is 0 and the other value is not above it: for example 0 and 0 check
			// under the default rule but not under 1.
			if (nForceUpdate == 1)
			{
				if (nSchemeVerFromLocal > nSchemeVer)
				{
					needCheck = true;
				}
				else
				{
					needCheck = false;
				}
			}
			else
			{
				if (nSchemeVer == 0 || nSchemeVer < nSchemeVerFromLocal)
				{
					needCheck = true;
				}
				else
				{
					needCheck = false;
				}
			}
			
			if (needCheck)
			{
				// The init flow is told whether nSchemeVer was 0. NextFlow only unlocks the queue,
				// so the flow starts on the next tick.
				AddFlow(new UpdateFlow_Init(nSchemeVer == 0));
				NextFlow();
			}
			else
			{
				TRACE.ErrorLn("开始热更新==========================");

				// NeedDownLoadUpdate defaults to 1. When it is 0, resource init and OnStart are
				// skipped, and only NextFlow is called on the engine that Help_Update returns.
				bool bNeedDownLoad = Singleton<GameIni>.Instance.GetInt("NeedDownLoadUpdate", 1) > 0;// 是否需要下载资源
				if (!bNeedDownLoad)
				{
					Help_Update.GetUpdateEngine().NextFlow();

				}
				else
				{
					CoroutineManager.Instance.Start(DoStart());
				}

			}

			return true;
		}


		/// <summary>
		/// Loads the resource config and mpk data, waits one frame, and only then marks init
		/// finished and starts reading the scheme.
		/// </summary>
		IEnumerator DoStart()
		{
			Singleton<ResourceConfigManager>.Instance.Init();
			Singleton<ResourceConfigManager>.Instance.InitMpk();
			yield return new WaitForOneFrame();
			m_InitFinish = true;
			OnStart();
		}
		// 启动
		public void OnStart()
		{
			m_MsgPool.Clear();
			m_RemoteVersion.nVersion = 0;
			TRACE.TraceLn("CUpdateEngine Start.....");
			SetProgress(0);
			// 发送事件

			PCReport.Instacne().Q1StartEventReported(1, "");
			Singleton<UpdateScheme>.Instance.Read(ReadCallback);
		}


		//剧本读取回调
		public void ReadCallback(bool bRet)
		{
			if (!bRet)
			{
				OutputMsg(UpdateDef.UPDATE_MSG_READ_SCHEME_FAILED);
				TRACE.TraceLn(UpdateDef.UPDATE_MSG_READ_SCHEME_FAILED);
				return;
			}
			int nProjectNum = Singleton<UpdateScheme>.Instance.GetProjectNum();
			TRACE.TraceLn("nProjectNum = " + nProjectNum);
			if (nProjectNum <= 0) { return; }

			// 取得分区名称
            string section = Singleton<UpdateIni>.Instance.GetString("Login", "District", "");


			// 每一个需要更新的项目，创建任务添加到列表中	
			for (int i = nProjectNum - 1; i >= 0; i--)
			{
				UPDATE_PROJECT pProj = Singleton<UpdateScheme>.Instance.GetProjectInfo(i);
				if (pProj == null) { continue; }
				// 判断本项目应该需要更新
				if (!Singleton<UpdateScheme>.Instance.NeedUpdate(pProj, section))
				{
					continue;
				}
				// 选择一个最长的别名作为当前项目的分支显示版本，显示的是别名
				if (pProj.strAlias.Length > m_strVersionAlias.Length)
				{
					m_strVersionBranch = pProj.strShowName == string.Empty ? pProj.strName : pProj.strShowName;
					m_strVersionAlias = pProj.strAlias;
					m_nBranchProject = i;
				}
				// 取得服务端最新版本
				AddFlow(new UpdateFlow_GetLast(i, null));
			}

			// Skipped when no project was chosen as branch, so the callback variables stay unset.
			if (m_nBranchProject >= 0)
			{
				// 设置退出回调脚本，用于 IsUpdateOK测试 目前作为IE->游戏通信的信道
				UPDATE_PROJECT pProj = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nBranchProject);
				if (pProj != null)
				{
					// Callback directory = scheme callback dir + alias + "//".
					string szCallBackDir = string.Format("{0}{1}//", Singleton<UpdateScheme>.Instance.GetCallbackDir(), pProj.strAlias);
					Singleton<UpdateScheme>.Instance.SetSchemeVar(UpdateDef.SCHEME_CALLBACK_DIR, szCallBackDir);
					Singleton<UpdateScheme>.Instance.SetSchemeVar(UpdateDef.SCHEME_CALLBACK_CMD, "exec %CALLBACK_DIR%//Game.exe updateok");
				}
			}

			// 写编号
			m_nPartnerID = Singleton<GameIni>.Instance.GetInt("PartnerID", 0);

			// 自动进入下一个项目
			NextFlow();

			// 注册命令
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Run());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Exec());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_SaveScheme());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_SetCurDir());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Exit());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Mutex());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_CheckSingleton());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Message());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_MessageEx());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Message_Check_lua());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Wait());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Replace());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Remove());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_SetConfig());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_SetVar());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_CheckFile());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_SetSetupType());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_RemoveDir());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_RemoveFile());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Rename());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_AddDir());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_AddFile());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_MergeMPK());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_CleanFragment());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_Setup());
			CommandFactory.GetCommandFactory().RegisterCommand(new Command_UpdateBuiltInAsset());

			string szServericeEntry = string.Empty;
			string szBackupEntry = string.Empty;
			szServericeEntry = IniHelper.PlayerPrefGetString("Loginservice_entry", UpdateDef.INIT_URL_ANDROID_SERVICEENTRY);
			szBackupEntry = IniHelper.PlayerPrefGetString("Loginbackup_entry", UpdateDef.INIT_URL_ANDROID_BACKUPENTRY);

			string strBufSrvEntryLst = string.Empty;
			strBufSrvEntryLst = IniHelper.PlayerPrefGetString("Loginserver_list", UpdateDef.INIT_URL_ANDROID_SERVICEENTRY);
		}
		#endregion


		#region
		/// <summary>
		/// Stops the heartbeat, then releases and clears every queued flow, the remote version
		/// list, the resource config and the trace module. Release calls this.
		/// </summary>
		public void Close()
		{
			Help_Update.GetTimerAxis().RemoveTimer(this, 0);

			for (int i = 0; i < m_TaskSchedule.Count; i++)
			{
				m_TaskSchedule[i].Release();
			}
			m_TaskSchedule.Clear();
			m_RemoteVersionList.Clear();

			Singleton<ResourceConfigManager>.Instance.Release();

			m_pTrace.Release();
			m_pTrace = null;
		}


		/// <summary>
		/// Example: with [B, C] queued, a running flow that adds D leaves [D, B, C].
		/// </summary>
		public void AddFlow(IUpdateFlow pTask)
		{
			// 添加到list的最前面
			// 目的可以防止客户端接着服务器返回的包添加下一个流程，这样就可以
			// 在push下一个流程的前面附加一些步骤
			m_TaskSchedule.Insert(0, pTask);
		}


		/// <summary>
		/// Does no work itself; the next OnUpdate tick takes one flow. Calling it twice before a
		/// tick still starts only one flow.
		/// </summary>
		public void NextFlow()
		{
			m_bChocked = false;
		}

		/// <summary>
		/// Each unlocked tick releases the finished flow and then either ends the update or starts
		/// the next one. An empty queue sets m_bUpdateOK and sends the callback message through
		/// OutputErrorMsg with code 1.
		/// </summary>
		public void OnUpdate()
		{
			if (!m_bChocked)
			{
				// 释放上一个流程
				if (m_pCurrentFlow != null)
				{
					m_pCurrentFlow.Release();
					m_pCurrentFlow = null;
				}

				if (m_TaskSchedule.Count <= 0)
				{
					m_bChocked = true;
					m_bUpdateOK = true;

					Help_Update.GetUpdateEngine().OutputErrorMsg(UpdateDef.UPDATE_MSG_CALLBACK_APPLICATION, 1);
					return;
				}


				// 从队列头取出下一个流程
				m_pCurrentFlow = m_TaskSchedule[0];
				m_TaskSchedule.RemoveAt(0);
				// Relocked before Run so that a NextFlow call made inside Run is not lost. A flow
				// that never calls NextFlow leaves the engine waiting.
				m_bChocked = true;
				// On failure the engine stays locked after releasing the flow, so the remaining
				// queue does not run.
				if (!m_pCurrentFlow.Run())
				{
					if (GetLastError() == 0)
					{
						OutputErrorMsg(UpdateDef.UPDATE_MSG_FAILED, 1);
					}
					// 发生错误释放此刻流程
					m_pCurrentFlow.Release();
					m_pCurrentFlow = null;
				}
			}
		}

		// 项目号为-1时，取得活动分支的本地版本
		public int GetLocalVersion(int nProject = -1)
		{
			if (nProject < 0)
			{
				if (m_nBranchProject >= 0)
				{
					nProject = GetBranchProject();
				}
				else
				{
					nProject = GetCurrentProject();
				}
			}
			UPDATE_PROJECT pProj = Singleton<UpdateScheme>.Instance.GetProjectInfo(nProject);
			if (pProj != null)
			{
				return pProj.nLocalVersion;
			}
			return 0;
		}

		//格式化字节数
		public string FormatByteValue(ulong nByte)
		{
			try
			{
				float fGb = 0.0f;
				string retbyte = "";
				if (nByte > 1073741824)
				{
					fGb = (float)nByte / 1073741824.0f;
					retbyte = string.Format("{0:f2}GB", fGb);
					return retbyte;
				}
				if (nByte > 1048576)
				{
					fGb = (float)nByte / 1048576f;
					retbyte = string.Format("{0:f2}MB", fGb);
					return retbyte;
				}
				if (nByte > 1024)
				{
					fGb = (float)nByte / 1048576f;
					retbyte = string.Format("{0:f2}MB", fGb);
					return retbyte;
				}
				fGb = (float)nByte / 1073741824f;
				retbyte = string.Format("{0:f2}MB", fGb);
				return retbyte;

			}
			catch (Exception)
			{
				return " ";
			}

		}
		//版本号显示字符串
		public string GetVer()
		{
			int nCurl = GetLocalVersion(m_nCurProject);
			if (nCurl == 0 || m_dwLastestVersion == 0)
			{
				return "";
			}
			return string.Format(Api._GT("版本号:{0} / {1}"), nCurl, m_dwLastestVersion);
		}

		public bool GetProjectChanger()
		{
			return m_bProjectChanger;
		}
		#endregion


		public void DoRestart()
		{
			TRACE.WarningLn("CUpdateEngine DoRestart");
		}

		void PCReStart()
		{
		}

		/// <summary>
		/// Every timer on this handler drives the flow queue; only id 0 is registered in this
		/// class.
		/// </summary>
		public void OnTimer(TimerInfo ti)
		{
			OnUpdate();
		}

		/// <summary>
		/// Keyed by version, and a later call overwrites the earlier one. GetForeceSetup returns
		/// false for versions never set.
		/// </summary>
		public void SetForeceSetup(int nVersion, bool bForeceSetup)
		{
			m_ForeceSetup[nVersion] = bForeceSetup;
		}


		public bool GetForeceSetup(int nVersion)
		{
			if (m_ForeceSetup.TryGetValue(nVersion, out bool bForeceSetup))
			{
				return bForeceSetup;
			}
			return false;
		}

		public string GetNeedDownloadSize()
		{
			ulong bytes = GetTotalBytesNeedDownload();
			return FormatByteValue(bytes);
		}

		/// <summary>
		/// Empty string when nothing has finished, whereas GetNeedDownloadSize formats a zero total
		/// as "0.00MB".
		/// </summary>
		public string GetFinishDownloadSize()
		{
			ulong nFinishSize = m_CompletedBytes + m_DownloadedBytes;
			string szRet = string.Empty;
			if (nFinishSize != 0)
			{
				szRet = FormatByteValue(m_CompletedBytes + m_DownloadedBytes);
			}
			return szRet;
		}

		public IEventEngine GetEventEngine()
		{
			return m_eventEngine;
		}

		public CTimerManager GetTimerAxis()
		{
			return m_TimerAxis;
		}

		public CoroutinePoolExecutor GetCoroutinePool()
		{
			return m_CoroutinePoolExcutor;
		}

		public IDownloadEngine GetDownloadEngine()
		{
			return m_DownloadEngine;
		}

		/// <summary>
		/// Dispatches m_TimerAxis with argument 0 each call.
		/// </summary>
		public void FixedUpdate()
		{
			m_TimerAxis.Dispatch(0);
		}

		/// <summary>
		/// Average of accum over frames since the last sample, after which both counters restart at
		/// zero.
		/// </summary>
		private void updateFPS()
		{
			// Calculate FPS
			lastFps = accum / (float)frames;
			accum = 0;
			frames = 0;
		}

		public float GetFps()
		{
			return lastFps;
		}

		public void SetNeedReStart(bool bNeedReStart) { m_bNeedReStart = bNeedReStart; }

		public bool GetNeedReStart() { return m_bNeedReStart; }

		public bool GetInitFinish() { return m_InitFinish; }

		public void SetInitFinish(bool bInitFinish) { m_InitFinish = bInitFinish; }

		/// <summary>
		/// A null argument is logged and ignored, keeping the previous info. GetDownloadUrl returns
		/// empty while none was ever set.
		/// </summary>
		public void SetDownloadinfo(REMOTE_DOWNLOAD DownLoadInfo)
		{
			if (null == DownLoadInfo)
			{
				Help_Update.ErrorLn("CUpdateEngine SetDownloadinfo:DownLoadInfo==null");
				return;
			}
			m_Downloadinfo = DownLoadInfo;
		}

		public void SetBlockinfo(string szBlock)
		{
			m_szBlock = szBlock;
		}

		public string GetBlockinfo()
		{
			return m_szBlock;
		}

		public void SetQQinfo(string szQQ)
		{
			m_szQQ = szQQ;
		}

		public string GetQQinfo()
		{
			return m_szQQ;
		}

		public void SetiOS12Play(bool bPlay)
		{
			m_biOS12Play = bPlay;
		}

		public bool GetiOS12Play()
		{
			return m_biOS12Play;
		}

		public void SetProgressBarShow(int nVisible) { }

		public void SetProgressBarClientVer(int nVisible) { }

		public void SetNeedForceUpdateVer(int nVer)
		{
			m_NeedForceUpdateVer = nVer;

		}
		public int GetNeedForceUpdateVer()
		{
			return m_NeedForceUpdateVer;
		}

		public void SetBillboardinfo(string szBillboard)
		{
			m_szBillboard = szBillboard;
		}

		public string GetBillboardinfo()
		{
			return m_szBillboard;
		}

		public void SetSubscribeinfo(string szSubscribe)
		{
			m_szSubscribe = szSubscribe;
		}

		public string GetSubscribeinfo()
		{
			return m_szSubscribe;
		}

		/// <summary>
		/// Replaces the stored address and traces the new one together with the current local time
		/// down to milliseconds.
		/// </summary>
		public void SetMicroDownloadInfo(string szDownloadUrl)
		{

			if (!string.IsNullOrEmpty(m_szMicroDownloadUrl))
			{
				string[] pair = m_szMicroDownloadUrl.Split(';');
				foreach (string item in pair)
				{
				}
			}

			m_szMicroDownloadUrl = szDownloadUrl;
			TRACE.TraceLn("[UpdateEngine]>>>> 设置微端下载使用的资源地址： " + szDownloadUrl + " Date: " + DateTime.Now.ToString("yyyy--MM--dd HH:mm:ss:fff"));
			
			string[] pair1 = szDownloadUrl.Split(';');
			foreach (string item in pair1)
			{
			}
		}

		public string GetMicroDownloadInfo()
		{
			return m_szMicroDownloadUrl;
		}

		public void SetMinipackinfo(bool bMinipack)
		{
			m_bMinipack = bMinipack;
		}

		public bool GetMinipackinfo()
		{
			return m_bMinipack;
		}

		public string GetDownloadUrl()
		{
			if (null == m_Downloadinfo)
			{
				Help_Update.ErrorLn("CUpdateEngine GetDownloadUrl:m_Downloadinfo==null ");
				return string.Empty;
			}
			return m_Downloadinfo.szUrl;
		}

		public string GetChannelDownloadUrl() { return ""; }

		/// <summary>
		/// Fires a message-box event through the event engine with an empty url, bQuit and bLoc
		/// both true, and type NEW_OLD_SWITCH.
		/// </summary>
		public void PopMessage(string errorMsg)
		{
			string url = string.Empty;
			SUpdateMessage msg = new SUpdateMessage();
			msg.Type = EMMessageType.NEW_OLD_SWITCH;
			msg.szMessage = errorMsg;
			msg.szUrl = url;
			msg.bQuit = true;
			msg.bLoc = true;
			Help_Update.GetEventEngine().FireExecute((ushort)EMEventUpdateEngine.ID, (byte)EMEventUpdateEngine.EXECUTOR_DIP_MESSAGEBOX, 0, msg);
		}

		public bool RequestEntry(string strServerlistUrl, string strServerlistBakUrl) { return Singleton<ServiceEntry>.Instance.RequestEntry(strServerlistUrl, strServerlistBakUrl); }

		/// <summary>
		/// True only while the running flow is an UpdateFlow_CheckConfirm.
		/// </summary>
		private bool IsCheckConfirm()
		{
			IUpdateFlow pCurFlow = GetCurrentFlow();
			if (pCurFlow == null || !(pCurFlow is UpdateFlow_CheckConfirm))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Clears CHECK_URLVERSION on the running confirm flow; does nothing for any other flow.
		/// </summary>
		public void SetCheckConfirmFlag()
		{
			if (!IsCheckConfirm()) { return; }

			IUpdateFlow pCurFlow = GetCurrentFlow();
			if (pCurFlow == null)
			{
				return;
			}
			pCurFlow.SetFlag(EMUpateFlowFlag.CHECK_URLVERSION, false);
		}

		// 检查最新版本
		public void CheckNewVersion(Action CallBack = null)
		{
			UpdateFlow_GetLast flow = new UpdateFlow_GetLast(m_nCurProject, CallBack);
			flow.SetFlag(EMUpateFlowFlag.CHECK_URLVERSION, false);
			AddFlow(flow);
			NextFlow();
		}

		// 是否有远程版本存在需要更新
		public bool GetNeedUpdate()
		{
			string strDistrict = Singleton<UpdateIni>.Instance.GetString("Login", "District", "");
			foreach (KeyValuePair<int, REMOTE_VERSION> iter in m_RemoteVersionList)
			{
				REMOTE_VERSION remoteVer = iter.Value;
				if (!NeedUpdate(remoteVer, strDistrict)) { continue; }
				if (remoteVer.nVersion > GetLastestVersion())
				{
					TRACE.ErrorLn("CUpdateEngine GetNeedUpdate: remoteVer.nVersion=" + remoteVer.nVersion + ",GetLastestVersion()=" + GetLastestVersion());
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A nonempty allow list requires the district to appear in it as a substring, and a
		/// nonempty deny list requires it not to. With either list set, an empty district fails.
		/// Example: allow "A,B" with district "B" passes, and district "A" would also match inside
		/// "AB".
		/// </summary>
		bool NeedUpdate(REMOTE_VERSION ver, string strDistrict)
		{
			if (ver.strDistrictAllow != string.Empty)
			{
				if (strDistrict == string.Empty || ver.strDistrictAllow.IndexOf(strDistrict) < 0)
				{
					return false;
				}
			}
			if (ver.strDistrictNotAllow != string.Empty)
			{
				if (strDistrict == string.Empty || ver.strDistrictNotAllow.IndexOf(strDistrict) >= 0)
				{
					return false;
				}
			}

			return GetNeedUpdateBySetupType(ver);
		}

		/// <summary>
		/// SetupType defaults to 3. AUTO becomes RECOMMEND when minipack info is set and FULL
		/// otherwise, and the remote update type must then equal it exactly.
		/// </summary>
		bool GetNeedUpdateBySetupType(REMOTE_VERSION ver)
		{
			int setuptype = Singleton<UpdateIni>.Instance.GetInt("Update", "SetupType", 3);
			if (setuptype == (int)EMSetupType.AUTO)
			{
				setuptype = Help_Update.GetUpdateEngine().GetMinipackinfo() ? (int)EMSetupType.RECOMMEND : (int)EMSetupType.FULL;
			}
			return ver.nUdapteType == setuptype;
		}

		/// <summary>
		/// Toggles "/Buff" in the current project's remote url and saves the scheme. Found after
		/// index 0, every occurrence is removed; otherwise it is inserted before the last '/', so
		/// "x/y/v" becomes "x/y/Buff/v". Urls with no '/' past index 0 stay unchanged.
		/// </summary>
		public void SwitchVersionUrl()
		{
			UPDATE_PROJECT m_pRemoteProject = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nCurProject);
			if (m_pRemoteProject == null)
			{
				return;
			}

			string srcStr = "/Buff"; // 目标字符
			string updateUrl = m_pRemoteProject.strRemoteUrl;

			if (string.IsNullOrEmpty(updateUrl)) { return; }
			if (updateUrl.IndexOf(srcStr) > 0)
			{
				// 增量包
				updateUrl = updateUrl.Replace(srcStr, "");
			}
			else
			{
				int pos = updateUrl.LastIndexOf("/");
				if (pos < 1) { return; }

				updateUrl = updateUrl.Insert(pos, srcStr); ;
			}

			m_pRemoteProject.strRemoteUrl = updateUrl; ;

			Singleton<UpdateScheme>.Instance.Save();
		}

        public bool GetIsDownload() { return m_bDownload; }
        public void SetIsDownload(bool bDownload) { m_bDownload = bDownload; }
        #region

		CEventEngine m_eventEngine = null;
		Dictionary<int, bool> m_ForeceSetup;		//强制安装
		CDownloadEngine m_DownloadEngine = null;	//下载器接口

		/// <summary>
		/// Index 0 is the next flow to run.
		/// </summary>
		List<IUpdateFlow> m_TaskSchedule;			//任务流程
		REMOTE_VERSION m_RemoteVersion;				//远程版本	
		Dictionary<int, REMOTE_VERSION> m_RemoteVersionList;		//远程版本列表
		CSwappingList<string> m_MsgPool;			//消息队列
		IUpdateFlow m_pCurrentFlow;					//当前流程
		int	m_nProgress;							//当前进度
		/// <summary>
		/// Only grows through TotalBytesNeedDownload; reset by RequestBlockDownload.
		/// </summary>
		ulong m_totalBytesNeedDownload;				//需要下载的全部字节数
		ulong m_DownloadedBytes;					//已经下载的字节数
		ulong m_CompletedBytes;						//安装完成字节数
		uint	m_dwLastestVersion;						//服务端最新版本
		string	m_strBannder;							//横幅
		string	m_strProjectName;						//项目名称
		string	m_strErrorMsg;							//错误信息
		string	m_strVersionBranch;						//更新版本分支
		string	m_strVersionAlias;						//更新版本别名
		int	m_nCurProject;							//当前项目
		/// <summary>
		/// Index of the project with the longest alias, or -1; GetLocalVersion(-1) prefers it over
		/// the current project.
		/// </summary>
		int	m_nBranchProject;						//分支项目
		bool	m_bNeedCleanFragment;					//是否需要清理碎片
		bool	m_bUpdateOK;							//更新是否OK
		/// <summary>
		/// True means OnUpdate does nothing. NextFlow clears it; taking a flow or finding the queue
		/// empty sets it again.
		/// </summary>
		bool	m_bChocked;								//是否锁定流程
		int	m_nLastError;							//错误号
		int m_nPartnerID;							//合作商编号

		CTraceModule m_pTrace;

		bool m_bProjectChanger = false;
		/// <summary>
		/// True during the normal update started by Create, where StopBlockDownload refuses to run.
		/// </summary>
		bool m_bIsUpdate = false;
		#endregion

		CTimerManager m_TimerAxis = null;
		CoroutinePoolExecutor m_CoroutinePoolExcutor = null;
		float updateFpsInterval = 0.5f;
		float accum = 0;
		int frames = 0;
		float lastFps = 0;
		bool IsHaveDownloadNewVer = false;
		string m_szUpdateSchemeName = string.Empty;
		int m_nTick = 0;
		float timeleftFps = 0;			//下载速度统计器
		float timeleftSystemSample = 0;	//系统速度统计器
		bool m_bNeedReStart = false;
		bool m_InitFinish = false;
		REMOTE_DOWNLOAD m_Downloadinfo;
		string m_szBlock = string.Empty;
		string m_szQQ = string.Empty;
		bool m_bMinipack = false;
		string m_szBillboard = string.Empty;
		string m_szSubscribe = string.Empty;
		string m_szMicroDownloadUrl;
		bool m_biOS12Play = false;

		int m_NeedForceUpdateVer = 0;
        bool m_bDownload = false;
    }
}
