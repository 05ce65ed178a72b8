/*
 * Prepares the client's resource state when the update engine starts. Run launches the
 * InitResources coroutine, which creates the base directory under the application base path and
 * initialises ResourceConfigManager. It then runs CopyFile over the fixed config names, which
 * registers numeric names as local, external asset-bundle entries and reloads the bundle info.
 * Next, InitAssetDatas registers the m_AssetFileName entries, and the MPK data is initialised. On
 * a first install the engine then either starts checking for updates or moves to the next flow.
 * Otherwise the DLL, config and block-config files are deleted and a restart event is fired.
 * m_szFileName is the shared work list: LoadConfigDatas fills it and CopyFile consumes and clears
 * it.
 */
using System;
using System.IO;
using calrivio.Common;
using System.Collections.Generic;
using System.Collections;

namespace calrivio.UpdateEngine
{
    /// <summary>
    /// 这个是客户端对象初始化时的处理流程
    /// </summary>
    public class UpdateFlow_Init : IUpdateFlow
    {
        private string m_AssetBundleRootPathExternal;//资源目录,一般是persistent目录
        private string m_AssetBundleRootPathInternal;//资源目录,处理psersistent找不到而找StreammingAssetPath的情况
        /// <summary>
        /// Work list of names without extensions. LoadConfigDatas or LoadFilesDatas fill it, and
        /// CopyFile iterates over it and then clears it.
        /// </summary>
        private List<string> m_szFileName;
        /// <summary>
        /// Set by CopyFile to the number of names it processed.
        /// </summary>
        private int m_TotalCount;
        private int m_CurCount;
        /// <summary>
        /// True takes the normal update path in InitResources. False forces a full reset and
        /// restart.
        /// </summary>
        private bool m_bIsFristInstall;

        public UpdateFlow_Init(bool bIsFristInstall) //constructor
        {
            m_bIsFristInstall = bIsFristInstall;
			m_szFileName = new List<string>();
			// 来给所有资源分配一个AssetBundleRootPath
			InitAssetBundleRootPath();
        }

        //======================IUpdateFlow实现=========================
        public bool CanExit () 
        {
            return true;
        }

        public bool Run () 
        {
            TRACE.TraceLn("UpdateFlow_Init running...");
			// Run returns at once. The initialisation work runs frame by frame as a coroutine, so
			// the flow's progress is reported from InitResources, not from here.
			CoroutineManager.Instance.Start(InitResources());           
            return true;
        }

        public void Release ()
        {}
        public void SetFlag (EMUpateFlowFlag flag, bool bState)
        {}
        public bool GetFlag (EMUpateFlowFlag flag)
        {
            return false;
        }

        //----------------------初始化启动函数(协程刷新UI)-----------------------------
        private IEnumerator InitResources()
        {
			Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_INIT_INSTALL);

			// 初始化资源存放目录
			string szPath = string.Empty;
			// An empty name yields the base path itself followed by "/", so this creates the root
			// resource directory.
			GetAssetBundlePath("", out szPath);
			if(!Directory.Exists(szPath))
				Directory.CreateDirectory(szPath);

			// Clears any names left over so the list only holds what LoadConfigDatas adds below.
			m_szFileName.Clear ();
            ResourceConfigManager.Instance.Init ();
            yield return new WaitForOneFrame();
			// Init is marked finished after ResourceConfigManager.Init and one frame, before any
			// config entries are registered.
			Help_Update.GetUpdateEngine ().SetInitFinish (true);


            //加载依赖的资源列表  copy到可读写路径
            LoadConfigDatas();
            // Waits for the whole CopyFile coroutine, including the ReloadAssetBundleInfo step,
            // before registering asset data.
            yield return new WaitForIEnumerator(CopyFile(false));

            //把资源存放在配置里
            InitAssetDatas();

			ResourceConfigManager.Instance.InitMpk();


            //开始启动应用.
            if (!m_bIsFristInstall)
            {
                //如果不是第一次安装的玩家进入这里，说明玩家手机中途有资源出错需要重新下载
                //清除之前下载下来的数据(因为不知道具体资源中那个出错了，只能全部重新下载，保险为上)
                IniHelper.PlayerPrefSetInt("UpdateCheckValidity",0);
                DeleteDll();
                DeleteConfigDatas();
                DeleteBlockConfig();
                DoReStart();
            }
            else
            {
                TRACE.ErrorLn(" 初始化完成 开始热更新==========================");

                //首先检查一下是否要做更新，跳过去获取配置的过程
                bool bNeedDownloadUpdate = Singleton<GameIni>.Instance.GetInt("NeedDownLoadUpdate", 1) > 0;
				if (!bNeedDownloadUpdate)
				{
					Help_Update.GetUpdateEngine().NextFlow();
				}
				else
				{
                    Help_Update.GetUpdateEngine().OnStart();
				}
            }
        }

        //----------------------------协程:拷贝本地初始配置到机器上--------------------------------
        /**
         * @brief 拷贝本地初始配置到机器上
         * @param szFileName - 不带后缀名
         */
        private IEnumerator CopyFile(bool bAssetbundleConfig)//不拷贝资源, 只拷贝配置
        {
            // Captured before the loop and used as the divisor for progress.
            int nTotal = m_szFileName.Count;
            int nCur = 0;

            string szSrcFileName = string.Empty;             //客户端原始streamAsset目录下物理文件
            string szDesFileName = string.Empty;             //写入的目标目录(可读写目录)
            int nSchemeVer = Singleton<UpdateScheme>.Instance.GetUpdateSchemeVer(true);

            for (int i = 0; i < m_szFileName.Count; i++)
            {
                // Source and destination both come from GetAssetBundlePath with the same name.
                // Only the source gets the Api.AppendFilePrefix prefix.
                GetAssetBundlePath(m_szFileName[i], out szSrcFileName);
				szSrcFileName = Api.AppendFilePrefix(szSrcFileName);
                GetAssetBundlePath(m_szFileName[i], out szDesFileName);
				
				// GetAssetBundlePath always formats "base/name", so a '/' is present and this
				// yields the file's parent directory.
				string szDir = szDesFileName.Substring(0,szDesFileName.LastIndexOf("/"));
				if(!Directory.Exists(szDir))
				{
					try
					{
						// A failure to create the directory is only logged, and the loop goes on
						// with the next steps.
						Directory.CreateDirectory(szDir);
					}
					catch(System.Exception es)
					{
						Help_Update.ErrorLn(es.Message);
					}
				}


                //处理asset部分.
                if (!bAssetbundleConfig)
                {//直接把asset写成已存在
                    int nID = 0;
                    // Only names that parse as integers get a bundle-list entry. Other names only
                    // get directory creation and a progress update.
                    if (int.TryParse(m_szFileName[i],out nID))
                    {
                        AssetBundleListInfo value = ResourceConfigManager.Instance.GetAssetBundleListData(nID);
                        if(value == null)
                        {
                            value = new AssetBundleListInfo();
                        }
                        // An existing entry is reused and overwritten. The scheme version is taken
                        // once before the loop, and both flags are set to 1.
                        value.szName = nID;
                        value.nVer = nSchemeVer;
                        value.nExternal = 1;
                        value.nLocal = 1;
                        ResourceConfigManager.Instance.AddAssetBundleListData(value);//AB资源初始化
                        // The list binary is rewritten after each registered entry, not once at
                        // the end.
                        ResourceConfigManager.Instance.WriteAssetBundleListBin();
                    }
                    // Uses nCur before it is incremented, so with 4 names the progress is 0, 25,
                    // 50, 75, and 100 is set only after a successful reload.
                    float f = (nCur * 1f / nTotal * 1f);
                    Help_Update.GetUpdateEngine().SetProgress((int)(f * 100));
                }
                yield return new WaitForOneFrame();
                nCur++;
            }

            m_TotalCount = m_szFileName.Count;
            m_CurCount = nCur;
            // Emptied here so later users of the work list start clean.
            m_szFileName.Clear();

            //读取配置文件
            if (!bAssetbundleConfig)
            {
                yield return new WaitForIEnumerator(ResourceConfigManager.Instance.ReloadAssetBundleInfo());

                // On reload failure a validity message is shown and the coroutine stops. It then
                // skips the final write, the progress of 100 and the GC.Collect call.
                if (!ResourceConfigManager.Instance.GetReloadSucc())
                {
                    Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_VALIDITY_ERROR);
                    Help_Update.ErrorLn("UpdateFlow_Init ReloadAssetBundleInfo Fail");
                    yield break;
                }
                ResourceConfigManager.Instance.WriteAssetBundleListBin();
                Help_Update.GetUpdateEngine().SetProgress(100);
            }
            System.GC.Collect();
        }

        //============================获取文件列表(初始文件必须都本地有，服务器无就出错吧，保证装本地放有最终文件列表)============
        private void LoadFilesDatas()
        {
            List<int> fileList = ResourceConfigManager.Instance.GetAssetBundleList();
            for (int i = 0; i < fileList.Count; i++)
            {
                // Bundle ids are stored as strings so they fit the same name list as the fixed
                // config names.
                m_szFileName.Add(fileList[i].ToString());
            }
        }
        private void LoadConfigDatas()
        {
            for (int i = 0; i < ResourceConfigManager.m_FixedFileName.Length; i++)
            {
                m_szFileName.Add(ResourceConfigManager.m_FixedFileName[i]);
            }
        }

        private void InitAssetDatas()
        {
            /// <summary>
            /// 初始安装包中拷入的安装包外部资源配置. 
            /// </summary>

            int schemeVer = Singleton<UpdateScheme>.Instance.GetUpdateSchemeVer(true);
            // Unlike CopyFile, this always creates a fresh entry for each numeric name and writes
            // the list once after the loop.
            for (int i = 0; i < ResourceConfigManager.m_AssetFileName.Length; i++)
            {
                int nID = 0;
                if (int.TryParse(ResourceConfigManager.m_AssetFileName[i], out nID))
                {
                    AssetBundleListInfo value = new AssetBundleListInfo();
                    value.szName = nID;
                    value.nVer = schemeVer;
                    value.nExternal = 1;
                    value.nLocal = 1;
                    ResourceConfigManager.Instance.AddAssetBundleListData(value);//AB资源初始化
                }  
            }
            ResourceConfigManager.Instance.WriteAssetBundleListBin();//输出文件
        }

        void DeleteDll()
        {
            for (int i = 0; i < ResourceConfigManager.m_RequiredDllNames.Length; ++i)
            {
				string szDesFileName = string.Empty;               //写入的目标目录(可读写目录)
                // Builds a relative path "data/data/<ApplicationIdentier>/files/<name>.dll" rather
                // than using the application base path.
                szDesFileName = string.Format("{0}/{1}/files/{2}.dll", "data/data", GameIni.ApplicationIdentier, ResourceConfigManager.m_RequiredDllNames[i]);
				
                if (File.Exists(szDesFileName))
                {
                    File.Delete(szDesFileName);
                }
            }
        }
        //清除之前配置信息
        void DeleteConfigDatas()
        {
            //清除之前资源数据
            for (int i = 0; i < ResourceConfigManager.m_AssetFileName.Length; i++)
            {
                string szDesFileName = string.Empty;                             //写入的目标目录(可读写目录)
                GetAssetBundlePath(ResourceConfigManager.m_AssetFileName[i], out szDesFileName);
                // The list entry is removed only when the file existed and its name is numeric.
                // The list binary is not rewritten here.
                if (File.Exists(szDesFileName))
                {
                    File.Delete(szDesFileName);
                    int nID = 0;
                    if (int.TryParse(ResourceConfigManager.m_AssetFileName[i], out nID))
                    {
                        ResourceConfigManager.Instance.RemoveAssetBundleListData(nID);
                    }
                }   
            }
        }

        void DoReStart()
        {
            SUpdateMessage msg ;
            msg = new SUpdateMessage();
            // Marks the message as a restart. It is delivered through the custom NetState event
            // below.
            msg.Type = (EMMessageType)((byte)EMMessageType.EMMessageType_ReStart);
            msg.szMessage = Api._GT("游戏更新完成请重新登录游戏");

            TRACE.TraceLn("UpdateFlow_Init: DoReStart   EMMessageType_ReStart");
            Help_Update.GetEventEngine().FireExecute(Const_N.CUSTOM_EVENT, (byte)EM_CUSTOM_EVENT_SUB.SE_NetState, 0, msg);
        }

        private IEnumerator InitDlls()
        {
            for (int i = 0; i < ResourceConfigManager.m_RequiredDllNames.Length; ++i)
            {
                string szSrcFileName = string.Empty;             //客户端原始streamAsset目录下物理文件
                string szDesFileName = string.Empty;             //写入的目标目录(可读写目录)
                // Destination is "<base>/scripts/<name>.data" and source is
                // "<base>/Managed/<name>.dll". Only the destination directory is created, and the
                // destination name is what gets registered.
                szDesFileName = string.Format("{0}/scripts/{1}.data", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, ResourceConfigManager.m_RequiredDllNames[i]);
                szSrcFileName = string.Format("{0}/Managed/{1}.dll", AppDomain.CurrentDomain.SetupInformation.ApplicationBase, ResourceConfigManager.m_RequiredDllNames[i]);

                TRACE.TraceLn("InitDlls szSrcFileName=" + szSrcFileName);
                TRACE.TraceLn("InitDlls szDesFileName=" + szDesFileName);

                string szDir = szDesFileName.Substring(0, szDesFileName.LastIndexOf("/"));
                if (!Directory.Exists(szDir))
                {
                    try
                    {
                        Directory.CreateDirectory(szDir);
                    }
                    catch (System.Exception es)
                    {
                        Help_Update.ErrorLn(es.Message);
                    }
                }
                yield return new WaitForOneFrame();

                string szName = string.Format("scripts/{0}.data", ResourceConfigManager.m_RequiredDllNames[i]);
                // DLL entries get ids 50, 51 and so on in array order. For example, the third
                // required DLL gets id 52.
                int nID = 50 + i;

                AssetBundleListInfo value = ResourceConfigManager.Instance.GetAssetBundleListData(nID);
                if(value == null)
                {
                    value = new AssetBundleListInfo();
                }
                value.szName = nID;
                value.szMain = szName;
                value.nVer = Singleton<UpdateScheme>.Instance.GetUpdateSchemeVer(true);
                value.nExternal = 1;
                value.nLocal = 1;
                ResourceConfigManager.Instance.AddAssetBundleListData(value);
            }
            // Written once after all DLL entries are added.
            ResourceConfigManager.Instance.WriteAssetBundleListBin();
        }

       

        /// <summary>
        /// 如果安装到sd卡，需要删除之前的文件。解决游戏测试不断强制重新下载的问题。原因（以前安装内部存储的文件没有删除）
        /// </summary>
        private void DeleteBlockConfig()
        {
            Dictionary<string, string> conf = ResourceConfigManager.Instance.GetBlockConfig();
            foreach (KeyValuePair<string, string> pair in conf)
            {
                string szPath = string.Empty;
                GetAssetBundlePath(pair.Key, out szPath);
                // Block-config entries are matched as "<base>/<key>.xml". Only the keys of the
                // dictionary are used.
                szPath += ".xml";
                if (File.Exists(szPath))
                {
                    File.Delete(szPath);
                }
            }
        }

        //----------------------------工具函数-----------------------------
        /// <summary>
        /// AssetBundleRootPath赋值
        /// </summary>
        private void InitAssetBundleRootPath()
        {
            /// <summary>
            /// 游戏主目录, Demo中就是umeng2目录
            /// </summary>
            m_AssetBundleRootPathExternal = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // Both roots are set to the same application base path.
            m_AssetBundleRootPathInternal = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        }

        private void GetAssetBundlePath(string name, out string sz_Path)
        {
            string basePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
            // For example, a base of "/app" and the name "100" give "/app/100". No extension is
            // added.
            sz_Path = string.Format("{0}/{1}", basePath, name);
        }
    }
}
