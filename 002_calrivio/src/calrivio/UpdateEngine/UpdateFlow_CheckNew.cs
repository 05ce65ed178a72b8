/*
 * Decides whether a project needs updating and queues the matching next flow. CheckVersion scans
 * the engine's remote version list and records the highest version seen. It keeps only entries
 * that pass the district, local-version and setup-type filters. The first newer entry it keeps
 * becomes the current remote version. It adds up the sizes of newer kept entries whose file is not
 * already in the temp directory with a matching hash. Run then routes the project: forced setup
 * goes to Execute; a release build with the project-changer flag and bytes to fetch goes to
 * CheckConfirm; a partner outside the channel goes to Execute with a partner jump; no torrent file
 * goes to Download; and no newer version goes to Callback.
 */
using System;
using System.Security.Cryptography;
using System.Text;
namespace calrivio.UpdateEngine
{
    public class UpdateFlow_CheckNew : calrivio.Common.IUpdateFlow
    {
        private int m_nProject;

        public UpdateFlow_CheckNew(int project)
        {
            m_nProject = project;
        }

        public bool CanExit()
        {
            return true;
        }

        //开始该项目下的flow:远程版本文件是否存在，远程和本地的版本的比较
        public bool Run()
        {
            TRACE.DebugLog("UpdateFlow_CheckNew running...");
            calrivio.Common.Help_Update.GetUpdateEngine().OutputLog(calrivio.Common.UpdateDef.UPDATE_MSG_CHECK_NEW_LIST);

            calrivio.Common.UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
            if ( project== null)
            {
                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_CheckNew Run: project==null ,m_nProject=" + m_nProject);
                return false;
            }
            // 获得服务器版本列表
            if (!CheckVersion(m_nProject))
            {
                return false;
            }
            calrivio.Common.REMOTE_VERSION pRemoteVer = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersion();
            if (pRemoteVer == null)
                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_CheckNew Run pRemoteVer==null");
            // Clears any partner jump left by an earlier pass before routing.
            pRemoteVer.bPartnerJump = false;

            // CheckVersion zeroes nVersion first and sets it only when it adopts a newer entry, so
            // 0 here means no entry qualified.
            if (pRemoteVer.nVersion > 0)
            {
                TRACE.TraceLn("正在更新到..." + pRemoteVer.nVersion);
                // When the engine reports forced setup for this version, downloading and
                // confirmation are skipped and Execute is queued directly.
                bool bIsForce = calrivio.Common.Help_Update.GetUpdateEngine().GetForeceSetup(pRemoteVer.nVersion);
                if (bIsForce)
                {
                    pRemoteVer.bPartnerJump = false;
                    calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Execute(m_nProject));
                    calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
                    return true;
                }

                // Only a ReleaseVer value of exactly 1 counts as a release build; a missing key
                // reads as 0.
                int isRelease = Singleton<GameIni>.Instance.GetInt("ReleaseVer", 0);
                bool bReleaseVer = (isRelease == 1);
                bool forceUpdate = false;
                ulong bytes = calrivio.Common.Help_Update.GetUpdateEngine().GetTotalBytesNeedDownload();
                // The confirm step is chosen only for a release build with the project-changer
                // flag and a non-zero byte total stored by CheckVersion.
                if ((calrivio.Common.Help_Update.GetUpdateEngine().GetProjectChanger() && bReleaseVer && bytes > 0) || forceUpdate)
                { 
                    UpdateFlow_CheckConfirm pFlowConfirm = new UpdateFlow_CheckConfirm(m_nProject);
                    calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(pFlowConfirm);
                    calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
                }
                else
                {
                    //不在渠道升级内,渠道跳转
                    if (CheckPartnerInfo(pRemoteVer) == false)
                    {
                        pRemoteVer.bPartnerJump = true;
                        calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Execute(m_nProject));
                        calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
                        return true;
                    }

                    // With a torrent file set, nothing is queued and NextFlow is not called from
                    // this branch.
                    if (pRemoteVer.strTorrentFile == "")
                    {
                        // 添加download flow
                        calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Download(m_nProject));
                        calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
                    }
                }
            }
            else
            {
                calrivio.Common.Help_Update.GetUpdateEngine().OutputLog(calrivio.Common.UpdateDef.UPDATE_MSG_NO_NEW_VERSION);

                //没有新版本直接进入callback
                calrivio.Common.Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_Callback(m_nProject));
                calrivio.Common.Help_Update.GetUpdateEngine().NextFlow();
            }

            return true;
        }

        // 获得服务器版本列表
        private bool CheckVersion(int nProject)
        {
            calrivio.Common.UPDATE_PROJECT project = Singleton<UpdateScheme>.Instance.GetProjectInfo(nProject);
            if (project == null)
                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_CheckNew CheckVersion project==null");
            calrivio.Common.REMOTE_VERSION pRemoteVer = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersion();
            if (pRemoteVer == null)
                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_CheckNew CheckVersion pRemoteVer==null");

            // Both values are zeroed so that a list with no positive versions leaves
            // GetLastestVersion at 0 and triggers the warning at the end.
            pRemoteVer.nVersion = 0;
            calrivio.Common.Help_Update.GetUpdateEngine().SetLastestVersion(0);

            // 从配置文检查版本
            string district = Singleton<UpdateIni>.Instance.GetString("Login", "District", "");
            ulong bytes = 0;
            // The normalized temp directory is written back into the shared project record, which
            // the download flow reads later.
            CPath x = new CPath(project.strTempDir, true, 0, 0);
            x.normalize();
            project.strTempDir = x.str;

            // 获得求取版本列表
            System.Collections.Generic.Dictionary<int, calrivio.Common.REMOTE_VERSION> mapRemoteVersionList = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersionList();
            foreach (System.Collections.Generic.KeyValuePair<int, calrivio.Common.REMOTE_VERSION> each in mapRemoteVersionList)
            {
                calrivio.Common.REMOTE_VERSION ver = each.Value;
                // The highest version is tracked over every entry, including those filtered out
                // below.
                if (ver.nVersion > (long)(ulong)(calrivio.Common.Help_Update.GetUpdateEngine().GetLastestVersion()))
                    calrivio.Common.Help_Update.GetUpdateEngine().SetLastestVersion((uint)ver.nVersion);
                if (!NeedUpdate(ver, district, project.nLocalVersion))
                    continue;

                if (ver.nVersion > project.nLocalVersion)//有新版本
                {
                    // The first qualifying newer entry, in the dictionary's enumeration order,
                    // becomes the current remote version; later entries only add to the byte
                    // total.
                    if (pRemoteVer.nVersion == 0)
                    {
                        SetUpdateInfo(ver);
                        // 得到最新的远程版本
                        pRemoteVer = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersion();
                    }
                    //检查给的文件是否存在
                    if (ver.strHttpResources.Count > 0)
                    {
                        // Takes the text after the last '/', so "dir/sub/a.zip" gives "a.zip"; a
                        // name with no '/' is kept whole.
                        string fileName = ver.strHttpResources[0].Substring(ver.strHttpResources[0].LastIndexOf('/') + 1);
                        string fileNameHash = calrivio.Common.Help_Update.CheckFileExit(x.str, fileName);
                        // A file already present with the expected hash is not counted toward the
                        // download size.
                        if (!string.IsNullOrEmpty(fileNameHash) && ver.strFileHash == fileNameHash)
                            continue;
                    }
                    bytes += (ulong)(ver.nFileSize);
                }
            }

            // The stored total is read back by Run for routing and by ShowMessage for the prompt.
            calrivio.Common.Help_Update.GetUpdateEngine().TotalBytesNeedDownload(bytes);
            {
                bool forceUpdate = false;
                int isRelease = Singleton<GameIni>.Instance.GetInt("ReleaseVer", 0);
                bool bReleaseVer = (isRelease == 1);
                // Because && binds tighter than ||, the three conditions on project changer, no
                // forced setup and release build must all hold together.
                if (calrivio.Common.Help_Update.GetUpdateEngine().GetProjectChanger() && !calrivio.Common.Help_Update.GetUpdateEngine().GetForeceSetup(pRemoteVer.nVersion) && bReleaseVer || forceUpdate)
                {
                    if (bytes > 0)
                    {                   
                        ShowMessage();
                    }
                }
            }

            // This stays 0 only if no entry in the list had a positive version.
            if (calrivio.Common.Help_Update.GetUpdateEngine().GetLastestVersion() == 0)
            {
                calrivio.Common.Help_Update.GetUpdateEngine().OutputErrorMsg(Api._GT("警告:未取得服务器版本信息!"), 1);  //取到的服务器端的编号不对
                return false;
            }
            return true;
        }

        /// <summary>
        /// District checks use substring search. For example, an allow string "north,south" with
        /// district "south" passes. An empty district fails whenever either list is non-empty.
        /// </summary>
        private bool NeedUpdate(calrivio.Common.REMOTE_VERSION ver, string strDistrict, int localver)
        {
            //地区判断
            if (ver.strDistrictAllow != "")
            {
                if (strDistrict == "" || ver.strDistrictAllow.IndexOf(strDistrict) < 0)
                    return false;
            }
            if (ver.strDistrictNotAllow != "")
            {
                if (strDistrict == "" || ver.strDistrictNotAllow.IndexOf(strDistrict) >= 0)
                    return false;
            }

            // 本地版本高于该版本
            if (localver > 0 && localver >= calrivio.Common.Help_Update.GetUpdateEngine().GetNeedForceUpdateVer())
                return false;
            // Entries reach this point only when the district checks pass and the local version is
            // 0 or below the engine's force-update version; the last filter is the update type.
            return GetNeedUpdateBySetupType(ver);
        }

        private bool GetNeedUpdateBySetupType(calrivio.Common.REMOTE_VERSION ver)
        {
            // SetupType defaults to Type_SetupAll. That value is turned into MinPatch or Patch
            // depending on GetMinipackinfo, and an entry matches only when its nUdapteType equals
            // the resolved value.
            int nSetupType = Singleton<UpdateIni>.Instance.GetInt("Update", "SetupType", (int)calrivio.Common.SETUP_TYPE.Type_SetupAll);
            if (nSetupType == (int)calrivio.Common.SETUP_TYPE.Type_SetupAll)//如果是all，就根据估计的验证方式
            {
                if (calrivio.Common.Help_Update.GetUpdateEngine().GetMinipackinfo()==false)
                    nSetupType = (int)calrivio.Common.SETUP_TYPE.Type_MinPatch;//如果是false，就设定为最小更新
                else
                    nSetupType = (int)calrivio.Common.SETUP_TYPE.Type_Patch;//如果是true，就设定为部分更新
            }
            return ver.nUdapteType == nSetupType;
        }

        //不在渠道内返回 false
        private bool CheckPartnerInfo(calrivio.Common.REMOTE_VERSION remoteVer)
        {
            // A missing version is treated as outside the channel, which routes to a partner jump.
            if (remoteVer == null)
                return false;
            int nCurrentPartnerID = calrivio.Common.Help_Update.GetUpdateEngine().GetPartnerID();

            //验证发布的渠道升级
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

            // 黑名单
            for (int i = 0; i < remoteVer.nLimitPartners.Count; ++i)
            {
                if (remoteVer.nLimitPartners[i] == nCurrentPartnerID)
                {
                    return false;
                }
            }

            return true;
        }

        //获得更新相关的消息
        private void SetUpdateInfo(calrivio.Common.REMOTE_VERSION ver)
        {
            // The version is stored first and then read back, so the banner and name come from the
            // engine's copy; empty strings leave the current banner and name as they are.
            calrivio.Common.Help_Update.GetUpdateEngine().SetRemoteVersion(ver);
            calrivio.Common.REMOTE_VERSION pRemoteVer = calrivio.Common.Help_Update.GetUpdateEngine().GetRemoteVersion();
            if (pRemoteVer == null)
                calrivio.Common.Help_Update.ErrorLn("UpdateFlow_CheckNew SetUpdateInfo pRemoteVer==null");

            // 如果没有banner则用此项设置Banner
            if (pRemoteVer.strBanner != "")
            {
                calrivio.Common.Help_Update.GetUpdateEngine().SetBanner(pRemoteVer.strBanner);
            }
            if (pRemoteVer.strName != "")
            {
                calrivio.Common.Help_Update.GetUpdateEngine().SetProjectName(pRemoteVer.strName);
            }
        }

        public void Release()
        {
        }

        public void SetFlag(calrivio.Common.EMUpateFlowFlag flag, bool bState)
        {
        }

        public bool GetFlag(calrivio.Common.EMUpateFlowFlag flag)
        {
            return false;
        }

        /// <summary>
        /// Does nothing when the stored total is 0. Otherwise it formats the size, fires a yes/no
        /// message box with an empty URL to the panel, and sets progress to 100.
        /// </summary>
        public void ShowMessage()
        {
            //发送消息给面板
            ulong bytes = calrivio.Common.Help_Update.GetUpdateEngine().GetTotalBytesNeedDownload();

            if (bytes > 0)
            {
                string sizeCounter = calrivio.Common.Help_Update.GetUpdateEngine().FormatByteValue(bytes);
                string strMessage = string.Format(Api._GT("有新版本需要更新（下载大小{0}）\n\n需要更新后才能进入游戏\n\n点击确认开始下载"), sizeCounter);

                {
                    calrivio.Common.SUpdateMessage msg = new calrivio.Common.SUpdateMessage();
                    msg.Type = calrivio.Common.EMMessageType.conMsgTypeYesNo;
                    msg.szMessage = strMessage;
                    msg.szUrl = "";

                    calrivio.Common.Help_Update.GetEventEngine().FireExecute((ushort)EM_UpdateClient.UPDATE_CLIENT_MSG_BOX, (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX, 0, msg);
                    calrivio.Common.Help_Update.GetUpdateEngine().SetProgress(100);
                }
            }
        }
    }
}
