/*
 * Fetches a project's remote version manifest over HTTP and turns its XML into update-engine
 * state. Run looks up the project, updates the engine's name and banner, and sends a GET to the
 * project's remote URL with this object as the response handler. OnResponse, OnError and
 * OnLocation then drive further requests through the same handler, switching to the backup URL on
 * some failures and sharing one retry counter. A parsed manifest either fires the stored callback
 * or, after install checks, queues an UpdateFlow_CheckNew flow and advances the engine. The flag
 * set through SetFlag decides which of those two endings runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using calrivio.Common;

namespace calrivio.UpdateEngine
{
	/// <summary>
	/// One instance serves one project and acts as its own HTTP handler, so every follow-up request
	/// re-enters this same object and shares its retry counter and flag.
	/// </summary>
	public class UpdateFlow_GetLast : IUpdateFlow, HTTP_Response_Handler
    {
        /// <summary>
        /// Ceiling for the retry counter: OnError stops requesting once the counter reaches it, and
        /// OnResponse takes the callback path when the counter is at or above it.
        /// </summary>
        const int RetryCount = 999;
        /// <summary>
        /// Project id passed to the update engine, the scheme lookup and every retry; it is set
        /// only by the constructor.
        /// </summary>
        private int m_nProject=0;
        /// <summary>
        /// Incremented by OnError on each failed request and by OnResponse on each backup retry, so
        /// failures of both kinds count against the same limits (2 in OnResponse, 499 and 999 in
        /// OnError).
        /// </summary>
        private int m_nRetryCount=0;
        /// <summary>
        /// Holds only the last flag given to SetFlag; OnResponse compares it against Net and
        /// CHECK_URLVERSION.
        /// </summary>
        private EMUpateFlowFlag m_UpateFlowFlag = EMUpateFlowFlag.None;
        /// <summary>
        /// Invoked only on OnResponse's callback path; when it is null that path does nothing after
        /// parsing.
        /// </summary>
        private Action m_CallBack = null;
        /// <summary>
        /// The counter and flag are reset here, so a new instance is needed to start a fresh
        /// attempt with zero retries.
        /// </summary>
        public UpdateFlow_GetLast(int nProject, Action CallBAck = null)
        {
            m_nProject = nProject;
            m_nRetryCount = 0;
            m_UpateFlowFlag = EMUpateFlowFlag.None;
            m_CallBack = CallBAck;
        }

        /// <summary>
        /// Always allows exit; the flow holds no state that must be finished first.
        /// </summary>
        public bool CanExit()
        {
            return true;
        }

        /// <summary>
        /// Returns false only when the project id is not found in UpdateScheme; otherwise returns
        /// what CHttp.Request returns. The parsed result arrives later through OnResponse, not
        /// through this return value.
        /// </summary>
        public  bool Run()
        {
            // The engine is told the current project before anything else, so the messages output
            // below belong to this project.
            Help_Update.GetUpdateEngine().SetCurrentProject(m_nProject);
            TRACE.TraceLn("GetLast .m_nProject =" + m_nProject);
            var project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
            if (project == null)
            {
                Help_Update.ErrorLn("GetLast failed .m_nProject =" + m_nProject);
                return false;
            }
            Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_CHECK_VERSION_START);           
            Help_Update.GetUpdateEngine().SetProjectName(project.strName);
            // An empty banner URL leaves whatever banner the engine already has.
            if (project.strBannerUrl != string.Empty)
            {
                Help_Update.GetUpdateEngine().SetBanner(project.strBannerUrl);               
            }
            TRACE.TraceLn("project.strRemoteUrl="+ project.strRemoteUrl);
            // The first request always goes to the primary remote URL; the backup URL is used only
            // by retries in OnResponse and by OnError after 499 failures.
            return Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), project.strRemoteUrl, this);
        }

        public void Release()
        {
 
        }

        /// <summary>
        /// Whatever flag is passed is stored and bState is ignored; Net and CHECK_URLVERSION turn
        /// OnResponse to the callback path.
        /// </summary>
        public void SetFlag(EMUpateFlowFlag flag, bool bState)
        {
            // Because the last call overwrites the field, setting Net and then any other flag ends
            // up on the install-check path.
            m_UpateFlowFlag = flag;
        }

        /// <summary>
        /// Always reports false whatever flag is asked for; the stored flag is read only inside
        /// OnResponse.
        /// </summary>
        public bool GetFlag(EMUpateFlowFlag flag)
        {
            return false;
        }

        /// <summary>
        /// Parses the manifest, refills the engine's remote version list and global settings, then
        /// chooses between the callback path and the install-check path. Empty text or a missing
        /// version list triggers a backup-URL retry while the shared counter is below 2.
        /// </summary>
        public void OnResponse(byte[] pContent, uint dwLen, string url)
        {
            // Null content returns silently: no retry is made and no failure message is output.
            if (pContent == null)
            {
                return;
            }

            var xmlString = Encoding.UTF8.GetString(pContent);
            UPDATE_PROJECT project;
            if (string.IsNullOrEmpty(xmlString))
            {
                // Shared with OnError, so if two connection errors already raised the counter to
                // 2, an empty body goes straight to the failed message. Example: counter 0 gives a
                // retry to the backup URL and the counter becomes 1.
                if (m_nRetryCount < 2)
                {
                    ++m_nRetryCount;
                    // The project is looked up again here rather than kept from Run.
                    project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);

                    Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), project.strBackupUrl, this);
                }
                else
                    Help_Update.GetUpdateEngine().OutputErrorMsg(UpdateDef.UPDATE_MSG_CHECK_VERSION_FAILED);

                return;
            }

            XmlParser kparser = new XmlParser();
            XMLNode node = kparser.Parse(xmlString);
            // A parse failure only logs the raw text; unlike the empty-text case it makes no retry
            // and outputs no failure message.
            if (node == null)
            {
                Help_Update.ErrorLn(Api._NGT("UpdateFlow_GetLast:OnResponse() 找不到配置文件xml根节点[scheme],xmlfile:") + xmlString);
                return;
            }

            // Path strings join node names and child indexes with '>' and end with '@' plus an
            // attribute name; this one selects every version node under the first project node.
            string eleName = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_VERSION;
            var versionNode = node.GetNodeList(eleName);
            // The trailing '>' lets the loop append an index, so for i = 2 the version attribute
            // path is eleName + "2>@" + UPDATE_ATTR_VERSION.
            eleName += ">";
            // The same retry-or-fail rule as for empty text applies when the manifest has no
            // version nodes at all.
            if (versionNode == null)
            {                                              
                if (m_nRetryCount < 2)
                {
                    ++m_nRetryCount;
                    project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
                    Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), project.strBackupUrl, this);
                }
                else
                    Help_Update.GetUpdateEngine().OutputErrorMsg(UpdateDef.UPDATE_MSG_CHECK_VERSION_FAILED);
                return;
            }

            // The engine's list is cleared before parsing, so after this point a later early
            // return in this method leaves it holding only this response's versions.
            var remoteVerList = Help_Update.GetUpdateEngine().GetRemoteVersionList();
            remoteVerList.Clear();

            #region  解析xml
            // Each version node becomes one REMOTE_VERSION; strings and lists start empty so any
            // attribute absent from the XML keeps a defined value.
            for (int i = 0; i < versionNode.Count; i++)
            {
                REMOTE_VERSION oneVer = new REMOTE_VERSION();
                oneVer.strName = string.Empty;
                oneVer.strBanner = string.Empty;
                oneVer.strPatchUrl = string.Empty;
                oneVer.nUpdateMehod = string.Empty;
                oneVer.strTorrentFile = string.Empty;
                oneVer.strVersionInfo = string.Empty;
                oneVer.strFileHash = string.Empty;
                oneVer.strBlockHash = string.Empty;
                oneVer.strDistrictAllow = string.Empty;
                oneVer.strDistrictNotAllow = string.Empty;
                oneVer.strExecuteList = new List<string>();
                oneVer.strHttpResources = new List<string>();
                oneVer.nLimitPartners = new List<int>();
                oneVer.nAllowPartners = new List<int>();

                // The version number is read first because it keys the map below and is passed to
                // SetForeceSetup for execute commands.
                node.GetXmlChildAttributeInt(eleName + i + ">@" + UpdateDef.UPDATE_ATTR_VERSION, ref oneVer.nVersion);

                node.GetXmlChildAttributeString(eleName + i + ">@" + UpdateDef.UPDATE_ATTR_NAME, ref oneVer.strName, 0);
                // Base path of this version node; every child element path below is built from it
                // with index 0 for the first child.
                string eleNameChain = eleName + i;
                node.GetXmlChildAttributeString(eleNameChain+">"+UpdateDef.UPDATE_NODE_METHOD+">0>@"+UpdateDef.UPDATE_ATTR_VERSION,ref oneVer.nUpdateMehod, 0);
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_ATTR_BANNER + ">0>@" + UpdateDef.UPDATE_ATTR_URL, ref oneVer.strBanner, 0);
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_ATTR_PATCH + ">0>@" + UpdateDef.UPDATE_ATTR_URL, ref oneVer.strPatchUrl, 0);
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_ATTR_VERSIONINFO + ">0>@" + UpdateDef.UPDATE_ATTR_URL, ref oneVer.strVersionInfo, 0);
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_NODE_TORRENT + ">0>@" + UpdateDef.UPDATE_ATTR_URL, ref oneVer.strTorrentFile, 0);
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_NODE_FILE_HASH + ">0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref oneVer.strFileHash, 0);
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_NODE_BLOCK_HASH + ">0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref oneVer.strBlockHash, 0);
                node.GetXmlChildAttributeInt(eleNameChain + ">" + UpdateDef.UPDATE_NODE_FILE_SIZE + ">0>@" + UpdateDef.UPDATE_ATTR_SIZE, ref oneVer.nFileSize);
                //解析命令   
                string eleNameExec = eleNameChain + ">" + UpdateDef.UPDATE_NODE_EXECUTE;

                // A missing execute element leaves strExecuteList empty; entries whose command
                // attribute is empty are dropped.
                var execList = node.GetNodeList(eleNameExec);
                if (execList != null)
                {
                    eleNameExec += ">";
                    for (int ex = 0; ex < execList.Count; ex++)
                    {
                        string strCmd = string.Empty;

                        node.GetXmlChildAttributeString(eleNameExec + ex + ">@" + UpdateDef.UPDATE_ATTR_COMMAND, ref strCmd, 0);

                        if (!string.IsNullOrEmpty(strCmd))
                        {
                            oneVer.strExecuteList.Add(strCmd);
                            // Any command containing the text "message" marks this version for
                            // forced setup in the engine, even though the command is still stored
                            // with the others.
                            if (strCmd.IndexOf("message") >= 0)
                            {
                                Help_Update.GetUpdateEngine().SetForeceSetup(oneVer.nVersion, true);
                            }                           
                        }
                    }
                }

                //解析http资源
                string eleNameHttpRes =eleNameChain + ">" + UpdateDef.UPDATE_NODE_HTTPRES;
                // HTTP resources follow the same rule as commands: only non-empty URL attributes
                // are kept, in document order.
                var httpResnode = node.GetNodeList(eleNameHttpRes);
                if (httpResnode != null)
                {
                    eleNameHttpRes += ">";
                    for (int ex = 0; ex < httpResnode.Count; ex++)
                    {
                        string strCmd = string.Empty;
                        node.GetXmlChildAttributeString(eleNameHttpRes + ex + ">@" + UpdateDef.UPDATE_ATTR_URL, ref strCmd, 0);
                        if (!string.IsNullOrEmpty(strCmd))
                        {
                            oneVer.strHttpResources.Add(strCmd);
                        }
                    }
                }

                string strLimit = string.Empty;
                // The partner limit attribute holds a comma-separated list of ids, for example
                // "3,7" giving [3, 7].
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_NODE_PARTNER_LIMIT + ">0>@" + UpdateDef.UPDATE_ATTR_PARTNER_ID, ref strLimit, 0);
                if (!string.IsNullOrEmpty(strLimit))
                {
                    List<string> parseLimit = new List<string>();
                    Api.split(ref parseLimit,strLimit,",");
                    for (int ex = 0; ex < parseLimit.Count; ex++)
                    {
                        // An entry that is not a whole number, for example "12, x" or a trailing
                        // comma, is skipped.
                        int parseInt;
                        if (int.TryParse(parseLimit[ex], out parseInt))
                            oneVer.nLimitPartners.Add(parseInt);
                    }
                }

                // Allowed partners are parsed the same way as the limit list, and unparsable
                // entries are skipped here too.
                string strAllow = string.Empty;
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_NODE_PARTNER_ALLOW + ">0>@" + UpdateDef.UPDATE_ATTR_PARTNER_ID, ref strAllow, 0);
                if (!string.IsNullOrEmpty(strAllow))
                {
                    List<string> parseAllow = new List<string>();
                    Api.split(ref parseAllow, strAllow, ",");
                    for (int ex = 0; ex < parseAllow.Count; ex++)
                    {
                        int parseInt;
                        if (int.TryParse(parseAllow[ex], out parseInt))
                            oneVer.nAllowPartners.Add(parseInt);
                    }
                }

                //解析区限制
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_NODE_DISTRICT_LIMIT + ">0>@" + UpdateDef.UPDATE_ATTR_ALLOW, ref oneVer.strDistrictAllow, 0);
                // Both district attributes are read from the same district element, so allow and
                // not-allow come from one node.
                node.GetXmlChildAttributeString(eleNameChain + ">" + UpdateDef.UPDATE_NODE_DISTRICT_LIMIT + ">0>@" + UpdateDef.UPDATE_ATTR_NOT_ALLOW, ref oneVer.strDistrictNotAllow, 0);
                node.GetXmlChildAttributeInt(eleNameChain + ">" + UpdateDef.UPDATE_NODE_DISTRICT_LIMIT + ">0>@" + UpdateDef.UPDATE_ATTR_ROLL_BACK, ref oneVer.nRollBackVer);
                node.GetXmlChildAttributeInt(eleNameChain + ">" + UpdateDef.UPDATE_ATTR_CHANGE_VER + ">0>@" + UpdateDef.UPDATE_ATTR_VERSION, ref oneVer.nChangeToVer);
                node.GetXmlChildAttributeInt(eleNameChain + ">" + UpdateDef.UPDATE_ATTR_SETUP_TYPE + ">0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref oneVer.nUdapteType);

                //加入到ver map
                if (!remoteVerList.ContainsKey(oneVer.nVersion))
                    remoteVerList.Add(oneVer.nVersion, oneVer);
            }         
            #endregion 解析ver

            #region 解析download地址
            string eleDown = UpdateDef.UPDATE_PROJECT_NAME+">0>"+UpdateDef.UPDATE_NODE_DOWNLOAD;
            // The download section is optional; when it is missing, SetDownloadinfo is not called
            // and the engine keeps its earlier value.
            var donwloadNode = node.GetNodeList(eleDown);
            if (donwloadNode != null)
            {
                eleDown += ">";
                // One REMOTE_DOWNLOAD is filled across all download entries and handed to the
                // engine once, after the loop.
                var donwinfo = new REMOTE_DOWNLOAD();
                for (int i = 0; i < donwloadNode.Count; i++)
                {
                    node.GetXmlChildAttributeString(eleDown + i + ">@" + UpdateDef.UPDATE_NODE_MID, ref donwinfo.szID, 0);
                    node.GetXmlChildAttributeString(eleDown + i + ">@" + UpdateDef.UPDATE_ATTR_URL, ref donwinfo.szUrl, 0);
                }
                Help_Update.GetUpdateEngine().SetDownloadinfo(donwinfo);
            }
            #endregion 解析download

            #region 解析blockinfo
            string strBlocklist = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_BLOCK;
            // Only the first block child is read, and an empty value leaves the engine's block
            // info unchanged.
            var strBlocNode = node.GetNodeList(strBlocklist);
            if (strBlocNode != null)
            {
                strBlocklist += ">";
                string strBlock = string.Empty;
                node.GetXmlChildAttributeString(strBlocklist + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref strBlock, 0);
                if (!string.IsNullOrEmpty(strBlock))
                {
                    Help_Update.GetUpdateEngine().SetBlockinfo(strBlock);
                }
            }

            #endregion

            #region 解析qq参数
            string eleQQ = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_QQ;
            var QQeNode = node.GetNodeList(eleQQ);
            if (QQeNode != null)
            {
                eleQQ += ">";
                string strVal = string.Empty;
                node.GetXmlChildAttributeString(eleQQ + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref strVal, 0);
                // The event is fired only when a non-empty value was stored, so listeners see it
                // after SetQQinfo has run.
                if (!string.IsNullOrEmpty(strVal))
                {
                    Help_Update.GetUpdateEngine().SetQQinfo(strVal);

                    Help_Update.GetEventEngine().FireExecute((ushort)3, (byte)26, 0u, null);
                }
            }
            #endregion

            #region 解析公告参数
            string eleBillboard = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_BILLBOARD;
            var billboardNode = node.GetNodeList(eleBillboard);
            // Billboard, subscribe and micro-download sections all read the value attribute of
            // their first child and ignore empty values.
            if (billboardNode != null)
            {
                eleBillboard += ">";
                string strVal = string.Empty;
                node.GetXmlChildAttributeString(eleBillboard + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref strVal, 0);
                if (!string.IsNullOrEmpty(strVal))
                {
                    Help_Update.GetUpdateEngine().SetBillboardinfo(strVal);
                }
            }
            #endregion

            #region 解析订阅地址
            string eleSub = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_SUBSCRIBE;
            var SubNode = node.GetNodeList(eleSub);
            if (SubNode != null)
            {
                eleSub += ">";
                string strVal = string.Empty;
                node.GetXmlChildAttributeString(eleSub + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref strVal, 0);
                if (!string.IsNullOrEmpty(strVal))
                {
                    Help_Update.GetUpdateEngine().SetSubscribeinfo(strVal);
                }
            }

            #endregion

            #region 解析微端地址

            string eleMicroDownload = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_MICRODOWNLOAD;
            var microDownloadNode = node.GetNodeList(eleMicroDownload);
            if (microDownloadNode != null)
            {
                eleMicroDownload += ">";
                string strVal = string.Empty;
                node.GetXmlChildAttributeString(eleMicroDownload + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref strVal, 0);
                if (!string.IsNullOrEmpty(strVal))
                {
                    Help_Update.GetUpdateEngine().SetMicroDownloadInfo(strVal);
                }
            }

            #endregion

            #region 解析是否是Ios12播放
            {
                string ios12PlayKey = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_IOS12PLAY;
                var ios12PlayNode =node.GetNodeList(ios12PlayKey);
                // When the node exists, iOS12 play is turned on only for the value 1; any other
                // number turns it off. A missing node leaves the setting untouched.
                if (ios12PlayNode != null)
                {
                    ios12PlayKey += ">";
                    int nVal = 0;
                    node.GetXmlChildAttributeInt(ios12PlayKey + "0>@" + UpdateDef.UPDATE_ATTR_VALUE,ref nVal);
                    Help_Update.GetUpdateEngine().SetiOS12Play(nVal==1);
                }                
            }
            #endregion 解析是否是Ios12播放

            #region 解析缓冲条

            {
                string ProgressBarKey = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_PROGRESSBAR;
                var nProgressBarNode = node.GetNodeList( ProgressBarKey);
                // Unlike the sections above, a missing progress-bar node still sets a value, 1, so
                // every response resets this setting.
                if (nProgressBarNode != null)
                {
                    ProgressBarKey += ">";
                    int nVal = 1;
                    node.GetXmlChildAttributeInt(ProgressBarKey + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref nVal);
                    Help_Update.GetUpdateEngine().SetProgressBarShow(nVal);
                }
                else
                    Help_Update.GetUpdateEngine().SetProgressBarShow(1);
            }
            #endregion 解析是否需要显示缓冲条

            #region 解析缓冲条客户端版本

            {
                string ProgressBarClientVerkey = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_PROGRESSBARCLIENTVER;
                var nProgressBarClientVertNde = node.GetNodeList(ProgressBarClientVerkey);
                // A missing node sets client version 0, so a value from an earlier response does
                // not survive.
                if (nProgressBarClientVertNde != null)
                {
                    ProgressBarClientVerkey += ">";
                    int nVal =0;
                    node.GetXmlChildAttributeInt(ProgressBarClientVerkey + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref nVal);
                    Help_Update.GetUpdateEngine().SetProgressBarClientVer(nVal);
                }
                else
                    Help_Update.GetUpdateEngine().SetProgressBarClientVer(0);
            }
            #endregion 解析缓冲条

            #region 解析强制更新版本号
            {
                string onForceUpdate = UpdateDef.UPDATE_PROJECT_NAME + ">0>" + UpdateDef.UPDATE_NODE_NEEDFORCEUPDATE;
                var forceUpdate = node.GetNodeList(onForceUpdate);
                // The force-update version is likewise reset to 0 whenever the node is absent.
                if (forceUpdate != null)
                {
                    onForceUpdate += ">";
                    int nVal = 0;
                    node.GetXmlChildAttributeInt(onForceUpdate + "0>@" + UpdateDef.UPDATE_ATTR_VALUE, ref nVal);
                    Help_Update.GetUpdateEngine().SetNeedForceUpdateVer(nVal);
                    
                }
                else
                    Help_Update.GetUpdateEngine().SetNeedForceUpdateVer(0);
            }
            #endregion 解析强制更新版本号

            // The callback path skips the install check, the validity flag and the empty-list
            // retry; it runs when the Net or CHECK_URLVERSION flag was set (CheckNewVersion) or
            // the retry count reached RetryCount, and then no UpdateFlow_CheckNew is queued.
            if (m_UpateFlowFlag == EMUpateFlowFlag.Net || m_UpateFlowFlag == EMUpateFlowFlag.CHECK_URLVERSION || m_nRetryCount >= RetryCount)
            {
                // Nothing else runs on this path, so the caller's callback is what continues the
                // update.
                if (m_CallBack != null)
                    m_CallBack.Invoke();
            }
            else
            {
                // A failed version check shows a message box that asks the player to quit and
                // reinstall, and the flow stops there without advancing.
                if (!CheckDllValidity())
                {
                    var more = new SUpdateMessage();
                    more.szUrl = " ";
                    more.bQuit = true;
                    more.Type = EMMessageType.ErrorDestroyInstall;
                    more.szMessage = Api._GT("客户端已损坏，请卸载客户端后重新安装");
                    Help_Update.GetEventEngine().FireExecute(GameEvent.EVENT_ID_MSG_BOX,
                              (byte)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX,
                              0u,
                              more);
                    return;
                }

                // A stored preference of 1 blocks the update with a validity error message; any
                // other value, including an unset one, lets it continue.
                int nCheckValidity = IniHelper.PlayerPrefGetInt("UpdateCheckValidity");
                if (nCheckValidity == 1)
                {
                    Help_Update.GetUpdateEngine().OutputMsg(UpdateDef.UPDATE_MSG_VALIDITY_ERROR);
                    Help_Update.GetUpdateEngine().PopMessage(UpdateDef.UPDATE_MSG_VALIDITY_ERROR);
                    return;
                }

                // remote ver empty
                if (remoteVerList.Count <= 0 && m_nRetryCount < 2)
                {
                    ++m_nRetryCount;
                    project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);

                    Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), project.strBackupUrl, this);
                    return;
                }

                Help_Update.GetUpdateEngine().OutputLog(UpdateDef.UPDATE_MSG_CHECK_VERSION_SUCCESS);                
                // Progress is set to 80 just before handing off, because the next flow continues
                // the same update.
                Help_Update.GetUpdateEngine().SetProgress(80);

                // The check flow has to be added before NextFlow is called, so that NextFlow can
                // find it and run it.
                Help_Update.GetUpdateEngine().AddFlow(new UpdateFlow_CheckNew(m_nProject));
                Help_Update.GetUpdateEngine().NextFlow();
            }           
        }

        /// <summary>
        /// Each connection error raises the shared counter and retries at once. Errors 1 to 498
        /// retry the primary URL, errors 499 to 998 retry the backup URL, and at 999 only the
        /// failed message is output.
        /// </summary>
        public void OnError(uint dwError, string url)
        {
            Help_Update.WarningLn(Api._NGT("UpdateFlow_GetLast OnError:连接失败")+url+dwError);
            ++m_nRetryCount;
            // The project is looked up again on every error to get the current URLs.
            var project = Singleton<UpdateScheme>.Instance.GetProjectInfo(m_nProject);
            if (project == null)
            {
                Help_Update.ErrorLn("UpdateFlow_GetLast OnError project==null");
            }
            if (m_nRetryCount < 499)
            {
                Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), project.strRemoteUrl, this);
                TRACE.TraceLn("W3C请求" + url);
            }
            else if(m_nRetryCount < RetryCount)
            {
                Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), project.strBackupUrl, this);
                TRACE.TraceLn("W3C请求" + url);
            }

            else
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(UpdateDef.UPDATE_MSG_CHECK_VERSION_FAILED, 1);
            }
           
            // From the 11th error on, the failed message is output as well, each time, while
            // retries carry on according to the limits above.
            if(m_nRetryCount > 10)
            {
                Help_Update.GetUpdateEngine().OutputErrorMsg(UpdateDef.UPDATE_MSG_CHECK_VERSION_FAILED, 1);
            }
        }

        /// <summary>
        /// Follows a redirect by requesting the new URL with the same handler, so the redirected
        /// response still reaches OnResponse. Redirects do not change the retry counter.
        /// </summary>
        public void OnLocation(string new_url, string url)
        {
            TRACE.TraceLn("OnLocation " + new_url+url);
            Help_Update.GetUpdateEngine().OutputLog(UpdateDef.UPDATE_MSG_HTTP_REDIRECT);
            Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), new_url, this);
        }

        /// <summary>
        /// Streamed chunks are ignored; the whole body is processed in OnResponse.
        /// </summary>
        public bool OnDataStream(byte[] pData, uint dwLen, float fProgress, string url)
        {
            return true;
        }

        /// <summary>
        /// Every request this flow makes, including retries and redirects, uses this method, so it
        /// decides the HTTP verb for all of them.
        /// </summary>
        public EMHTTP_METHOD GetCurrentHttpMethod()
        {
            return EMHTTP_METHOD.HTTP_GET;
        }

        // 大厅客户端版本大于发包版本提示玩家卸载客户端
        private bool CheckDllValidity()
        {
            // Returns false only when the stored DllVer is greater than the integer in
            // GameConfig.Ver. Example: DllVer 105 and Ver "103" give false, while a DllVer of 0
            // (or missing, which defaults to 0) or a non-numeric Ver gives true.
            int nVer = Singleton<UpdateIni>.Instance.GetInt("Last", "DllVer", 0);
            if (nVer == 0)
            {
                return true;
            }
            int nSelfVer = 0;
            if (!int.TryParse(GameConfig.Ver,out nSelfVer))
            {
                return true;
            }
            if (nVer > nSelfVer)
            {
                return false;
            }
            return true;
        }
    }
}
