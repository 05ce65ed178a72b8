/*
 * Holds the update scheme: an XML file that lists update projects with their remote, backup and
 * local version data, plus a table of named scheme variables. SetUpdateSchemeName must run first,
 * because it fills the variables and builds the file path that Read uses. Read loads the file from
 * disk, or, when that fails, downloads it in a coroutine and reloads it; it then parses each
 * project into the list and reports success through its callback. Save writes the list back in the
 * same element layout, and the lookup, district-filter and variable-replacement helpers work on
 * the loaded list and the variables table.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Text;
using calrivio.Common;


namespace calrivio.UpdateEngine
{
public class UpdateScheme : Singleton<UpdateScheme>
{
    /// <summary>
    /// Projects parsed by GetProjectList or added by AddProjectInfo, in document order;
    /// GetVersionBranchByDistrictName returns indexes into this list.
    /// </summary>
    List<UPDATE_PROJECT> m_ProjectList;
    /// <summary>
    /// Named values set by SetUpdateSchemeName and SetSchemeVar; ReplaceVariables substitutes each
    /// key found in a string with its value.
    /// </summary>
    Dictionary<string, string> m_SchemeVariables;
    int m_nRetryCount;

    string m_szName;//升级方案名称(不带.xml)
    string m_szPath;	//升级方案全路径(m_pRootDir+m_szName)
    /// <summary>
    /// Result of the last load or download attempt, overwritten by ReLoad, DownloadSchemeFile and
    /// DownloadSchemeFileCallBack.
    /// </summary>
    bool m_bRet;

    /// <summary>
    /// Chooses where DownloadSchemeFile fetches the file from; with the default NONE the download
    /// fails at once.
    /// </summary>
    EMUpdateSchemeType m_UpdateSchemeType = EMUpdateSchemeType.UST_EAM_NONE;
    public UpdateScheme()
    {
        m_ProjectList = new List<UPDATE_PROJECT>();
        m_SchemeVariables = new Dictionary<string, string>();
        m_szName = string.Empty;
        m_szPath = string.Empty;
        m_bRet = false;
    }
    ~UpdateScheme()
    {
        m_ProjectList.Clear();
        m_SchemeVariables.Clear();
    }
    /// <summary>
    /// Every configuration local below starts empty, so each scheme variable is stored as an empty
    /// string except the callback command.
    /// </summary>
    public void SetUpdateSchemeName(string szName, EMUpdateSchemeType Type)
    {
        m_szName = szName;
        m_UpdateSchemeType = Type;

   
        //以下是方案中的配置内容

        string szModuleName = string.Empty;
        string szFileName = string.Empty;       //升级方案文件名，如UpdateScheme.xml
        string szUpdateDir = string.Empty;      //升级方案在客户端的默认工作目录，如./update
        string szCallbackDir = string.Empty;    //升级完后客户端的工作目录，一般默认为“../“
        string szCallbackCmd = string.Empty;    //升级完后客户端执行的命令，一般为“Game.exe updateok
        string szDownloadDir = string.Empty;    //设置下载目录
        string szWindowDir = string.Empty;       //shell的Fooders(special folders)
        string szSystemDir = string.Empty;

        // With szCallbackDir empty, this yields "exec Game.exe updateok".
        szCallbackCmd = string.Format("exec {0}Game.exe updateok", szCallbackDir);

        m_SchemeVariables[UpdateDef.SCHEME_UPDATE_DIR] = szUpdateDir;
        m_SchemeVariables[UpdateDef.SCHEME_CALLBACK_DIR] = szCallbackDir;
        m_SchemeVariables[UpdateDef.SCHEME_CALLBACK_CMD] = szCallbackCmd;
        m_SchemeVariables[UpdateDef.SCHEME_DOWNLOAD_DIR] = szDownloadDir;
        m_SchemeVariables[UpdateDef.SCHEME_FILE_NAME] = szFileName;
        m_SchemeVariables[UpdateDef.SCHEME_MODULE_NAME] = szModuleName;
        m_SchemeVariables[UpdateDef.SCHEME_WINDOW_DIR] = szWindowDir;
        m_SchemeVariables[UpdateDef.SCHEME_SYSTEM_DIR] = szSystemDir;

        //得到升级方案的全路径，例如\Game\bin\update\UpdateScheme.xml
        string szSchemeFilePath = szUpdateDir + m_szName + ".xml";

        // szTmpPath.str, after ToggleFullPath, is the base the scheme path is appended to; with an
        // empty update directory and the name UpdateScheme, m_szPath is that base plus
        // "/UpdateScheme.xml".
        CPath szTmpPath = new CPath("", true, 0, 0);
        CPath.ToggleFullPath(ref szTmpPath);

        m_szPath = string.Format("{0}/{1}", szTmpPath.str, szSchemeFilePath);
    }
    public int GetProjectNum()
    {
        return m_ProjectList.Count;
    }
    public string GetRootDir()
    {
        return GetSchemeVar(UpdateDef.SCHEME_UPDATE_DIR);
    }
    public string GetCallbackDir()
    {
        return GetSchemeVar(UpdateDef.SCHEME_CALLBACK_DIR);
    }
    string GetCallbackCmd()
    {
        return GetSchemeVar(UpdateDef.SCHEME_CALLBACK_CMD);
    }
    string GetDownloadDir()
    {
        return GetSchemeVar(UpdateDef.SCHEME_DOWNLOAD_DIR);
    }
   
    string GetFileName()
    {
        return GetSchemeVar(UpdateDef.SCHEME_FILE_NAME);
    }
    
    string GetModuleName()
    {
        return GetSchemeVar(UpdateDef.SCHEME_MODULE_NAME);
    }
    public void SetDownloadDir(string szDir)
    {
        SetSchemeVar(UpdateDef.SCHEME_DOWNLOAD_DIR, szDir);
    }
    public void SetSchemeVar(string szKey, string szVal)
    {
        m_SchemeVariables[szKey] = szVal;
    }
    /// <summary>
    /// A missing key reads as an empty string instead of throwing, so the getters above work even
    /// before SetUpdateSchemeName.
    /// </summary>
    string GetSchemeVar(string szKey)
    {
        if (!m_SchemeVariables.ContainsKey(szKey))
        {
            return string.Empty;
        }
        return m_SchemeVariables[szKey];
    }

    Action<bool> mCallBack = null;
    /// <summary>
    /// Starts fresh on each call: the project list is emptied, and the callback is kept so that the
    /// asynchronous download path can report later.
    /// </summary>
    public void Read(Action<bool> callback)
    {
        m_ProjectList.Clear();
        m_nRetryCount = 0;
        mCallBack = callback;

        // The path is only set by SetUpdateSchemeName, so without that call failure is reported
        // synchronously.
        if (string.IsNullOrEmpty(m_szPath))
        {
            callback(false);
            return;
        }

        m_bRet = ReLoad();
        if (m_bRet)
        {
            GetProjectList();
            callback(m_bRet);
        }
        else
        {
            // The local file did not load, so the result arrives later through
            // DownloadSchemeFileCallBack, which calls the stored callback.
            CoroutineManager.Instance.Start(DownloadSchemeFile(DownloadSchemeFileCallBack));    
        }
    }
    /// <summary>
    /// Ignores flag and reloads from disk, so the outcome depends on whether the file is now
    /// readable; the project list is parsed only on success, and the callback from Read fires in
    /// both cases.
    /// </summary>
    public void DownloadSchemeFileCallBack(bool flag)
    {
        m_bRet = ReLoad();
        if (m_bRet)
        {
            GetProjectList();
        }
        mCallBack(m_bRet);
    }
    /// <summary>
    /// Only tests whether the file at m_szPath loads as XML; projects are parsed separately in
    /// GetProjectList, which opens the file again.
    /// </summary>
    bool ReLoad()
    {
        TRACE.TraceLn("ReLoad:" + m_szPath);
        XMLNode xn = Api.GetXmlReaderByPath(m_szPath);
        if (xn == null)
        {
            m_bRet = false;
        }
        else
        {
            m_bRet = true;
        }

        return m_bRet;
    }
    /// <summary>
    /// Reads each project element into an UPDATE_PROJECT and appends it. A missing name, remote
    /// version url, local version or temp dir stops the whole parse and keeps the projects already
    /// added; a missing backup url is only logged, and the other attributes are optional.
    /// </summary>
    void GetProjectList()
    {
        XMLNode xn = Api.GetXmlReaderByPath(m_szPath);

        if (xn == null)
        {
            TRACE.TraceLn("UpdateScheme GetProjectList:xn==null ,m_szPath=" + m_szPath);
            return;
        }
        // Path syntax joins element names and zero-based indexes with ">", and "@" marks an
        // attribute; once the trailing ">" is added, node + i + ">@" + a name selects that
        // attribute on project i, so index 2 gives "...>2>@" followed by the attribute.
        string node = UpdateDef.UPDATE_ROOT_NAME + ">0>" + UpdateDef.UPDATE_PROJECT_NAME;
        XMLNodeList Nodes = xn.GetNodeList(node);
        node += ">";
        if (Nodes == null)
        {
            TRACE.TraceLn("UpdateScheme GetProjectList:Nodes==null ,node=" + node);
            return;
        }

        if (!(Nodes.Count > 0))
        {
            TRACE.TraceLn("UpdateScheme GetProjectList:Nodes.Count<=0");
            return;
        }
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                UPDATE_PROJECT CurProj = new UPDATE_PROJECT();

                //项目名称
                if (!xn.GetXmlChildAttributeString(node + i + ">@" + UpdateDef.UPDATE_ATTR_NAME, ref CurProj.strName))
                {
                    Help_Update.ErrorLn("Load update scheme failed!" + m_szName + "miss 'name' attribute.");
                    return;
                }
                xn.GetXmlChildAttributeString(node + i + ">@" + UpdateDef.UPDATE_ATTR_ALIAS, ref CurProj.strAlias);
                xn.GetXmlChildAttributeString(node + i + ">@" + UpdateDef.UPDATE_ATTR_SHOWNAME, ref CurProj.strShowName);

                string attr = node + i;
                // Child values are addressed as project i, then child name, then ">0>@attribute",
                // which is the attribute on the first child element of that name.
                if (!xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_REMOTEVER + ">0>@url", ref CurProj.strRemoteUrl))
                {
                    TRACE.ErrorLn("Load update scheme failed!" + m_szName + "miss 'remote_version' attribute.");
                    return;
                }
                if (!xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_BACKUPURL + ">0>@url", ref CurProj.strBackupUrl))
                {
                    Help_Update.ErrorLn("Load update scheme failed!" + m_szName + "miss 'backup_url' attribute.");
                }
                if (!xn.GetXmlChildAttributeInt(attr + ">" + UpdateDef.UPDATE_ATTR_LOCALVER + ">0>@ver", ref CurProj.nLocalVersion))
                {
                    Help_Update.ErrorLn("Load update scheme failed!" + m_szName + "miss 'local_version' attribute.");
                    return;
                }
                xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_LOCALVER + ">0>@" + UpdateDef.UPDATE_ATTR_TORRENT, ref CurProj.strTorrentFile);
                xn.GetXmlChildAttributeInt(attr + ">" + UpdateDef.UPDATE_ATTR_VERIFIEDVER + ">0>@ver", ref CurProj.nVerifiedVersion);
                if (!xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_TEMPDIR + ">0>@dir", ref CurProj.strTempDir))
                {
                    TRACE.ErrorLn("Load update scheme failed!" + UpdateDef.UPDATE_SCHEME_FILE + "miss 'temp_dir' attribute.");
                    return;
                }

                xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_BANNER + ">0>@url", ref CurProj.strBannerUrl);
                xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_VERSIONINFO + ">0>@url", ref CurProj.strVersionInfo);

                xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_DISTRICT_ALLOW + ">0>@name", ref CurProj.strDistrictAllow);
                xn.GetXmlChildAttributeString(attr + ">" + UpdateDef.UPDATE_ATTR_DISTRICT_LIMIT + ">0>@name", ref CurProj.strDistrictLimit);

                //是否分包
                int ni = 0;
                // Each project overwrites the engine's minipack flag, so the last parsed project
                // decides it; only a value of 1 turns it on.
                xn.GetXmlChildAttributeInt(attr + ">" + UpdateDef.UPDATE_NODE_MINIPACK + ">0>@value", ref ni);
                Help_Update.GetUpdateEngine().SetMinipackinfo(ni == 1);

                //callback
                string callNode = attr + ">" + UpdateDef.UPDATE_ATTR_CALLBACK;
                XMLNodeList Callbacks = xn.GetNodeList(callNode);
                if (Callbacks != null)
                {
                    // Each callback element adds one command to strExecuteList, in document order.
                    callNode += ">";
                    string szCmd = string.Empty;
                    for (int j = 0; j < Callbacks.Count; j++)
                    {
                        xn.GetXmlChildAttributeString(callNode + j + ">@" + UpdateDef.UPDATE_ATTR_COMMAND, ref szCmd);
                        CurProj.strExecuteList.Add(szCmd);
                    }
                }
                

                // The version still to be checked starts at the installed local version.
                CurProj.nNeedCheckVersion = CurProj.nLocalVersion;

                m_ProjectList.Add(CurProj);
            }
        }
    }
    /// <summary>
    /// Coroutine run by CoroutineManager: it picks a URL by scheme type, downloads the file into
    /// the update directory and polls once per frame. A reported success only means the task
    /// finished or disappeared; the caller then rereads the file from disk.
    /// </summary>
    IEnumerator DownloadSchemeFile(Action<bool> callback)
    {
        if (m_UpdateSchemeType == EMUpdateSchemeType.UST_EAM_NONE)
        {
            callback(false);
            yield break;
        }
        string url = string.Empty;
        string szBlock = Help_Update.GetUpdateEngine().GetBlockinfo();
        // Internal schemes use the AndroidUpdateScheme entry from GameIni, falling back to a
        // built-in constant when that entry is empty.
        if (m_UpdateSchemeType == EMUpdateSchemeType.UST_EAM_INTERNAL)
        {
            url = Singleton<GameIni>.Instance.GetString("AndroidUpdateScheme", string.Empty);
            if (string.IsNullOrEmpty(url))
            {
                url = UpdateDef.ANDROID_UPDATE_SCHEME_FILE_SER;
            } 
        }
        else if (m_UpdateSchemeType == EMUpdateSchemeType.UST_EAM_EXTERNAL)
        {
            // External schemes need the engine's block prefix; the URL is that prefix plus the
            // scheme name and ".xml".
            if (string.IsNullOrEmpty(szBlock))
            {
                TRACE.ErrorLn("UpdateScheme DownloadSchemeFile:string.IsNullOrEmpty(szBlock)");
                callback(false);
                yield break;
            }
            url = szBlock + m_szName + ".xml";
        }

        // Any other scheme type arrives here with an empty url. The file is saved as name.xml in
        // the SCHEME_UPDATE_DIR directory, which SetUpdateSchemeName must have stored, or the
        // dictionary indexer throws.
        uint nIndex = Help_Update.GetDownloadEngine().CreateHttpDownloadTask(
            url,
            m_szName + ".xml",
            m_SchemeVariables[UpdateDef.SCHEME_UPDATE_DIR], false);

        // uint.MaxValue signals that no task was created.
        if (nIndex != uint.MaxValue)
        {
            if (Help_Update.GetDownloadEngine().StartDownloadTask(nIndex))
            {
                int nTimeCounter = 0;
                // The post-increment lets the body run 200 times, each after waiting one frame, so
                // the download gets at most 200 frames.
                while (nTimeCounter++ < 200)
                {
                    yield return new WaitForOneFrame();

                    CDownloadInfo info = Help_Update.GetDownloadEngine().GetDownloadInfo(nIndex);
                    // A null info counts as completion; either way the task is deleted before
                    // success is reported.
                    if (info == null || info.nState == DownloadTaskState.enFinished)
                    {
                        Help_Update.GetDownloadEngine().DeleteDownloadTask(nIndex);
                        m_bRet = true;
                        callback(m_bRet);    
                        yield break;
                    }                    
                }
            }
        }
        // Reached when creating or starting the task failed, or when 200 frames passed without
        // finishing; progress is set to 60 and the task deleted before failure is reported.
        Help_Update.GetUpdateEngine().SetProgress(60);
        Help_Update.GetDownloadEngine().DeleteDownloadTask(nIndex);
        m_bRet = false;
        callback(m_bRet);
    }
    /// <summary>
    /// Rebuilds the whole file from m_ProjectList with SecurityElement, removes any existing file,
    /// writes the serialized tree and returns true once the write completes.
    /// </summary>
    public bool Save()
    {
        //Save to xml
        string szDestDir = m_SchemeVariables[UpdateDef.SCHEME_UPDATE_DIR];

        string szDestPath = string.Format("{0}{1}", m_szName, ".xml");

        CPath szTmpPath = new CPath("", true, 0, 0);
        CPath.ToggleFullPath(ref szTmpPath);

        szDestDir = string.Format("{0}{1}", szTmpPath.str, szDestDir);
        // With an empty update directory and the name UpdateScheme, this is the full-path base
        // plus "/UpdateScheme.xml", the same file m_szPath names.
        string szFilePath = string.Format("{0}/{1}", szDestDir, szDestPath);

        SecurityElement rootNode = new SecurityElement(UpdateDef.UPDATE_ROOT_NAME);
        for (int i = 0; i < m_ProjectList.Count; i++)
        {
            UPDATE_PROJECT proj = m_ProjectList[i];
            SecurityElement projNode = new SecurityElement(UpdateDef.UPDATE_PROJECT_NAME);
            projNode.AddAttribute(UpdateDef.UPDATE_ATTR_NAME, proj.strName);
            // Alias and show name are written only when longer than one character; empty or
            // one-character values are dropped from the file.
            if (proj.strAlias.Length > 1)
            {
                projNode.AddAttribute(UpdateDef.UPDATE_ATTR_ALIAS, proj.strAlias);
            }
            if (proj.strShowName.Length > 1)
            {
                projNode.AddAttribute(UpdateDef.UPDATE_ATTR_SHOWNAME, proj.strShowName);
            }

            SecurityElement remoteVerNode = new SecurityElement(UpdateDef.UPDATE_ATTR_REMOTEVER);
            remoteVerNode.AddAttribute(UpdateDef.UPDATE_ATTR_URL, proj.strRemoteUrl);
            projNode.AddChild(remoteVerNode);

            SecurityElement backupURLNode = new SecurityElement(UpdateDef.UPDATE_ATTR_BACKUPURL);
            backupURLNode.AddAttribute(UpdateDef.UPDATE_ATTR_URL, proj.strBackupUrl);
            projNode.AddChild(backupURLNode);

            SecurityElement localVerNode = new SecurityElement(UpdateDef.UPDATE_ATTR_LOCALVER);
            localVerNode.AddAttribute(UpdateDef.UPDATE_ATTR_VERSION, proj.nLocalVersion.ToString());
            localVerNode.AddAttribute(UpdateDef.UPDATE_ATTR_TORRENT, proj.strTorrentFile);
            projNode.AddChild(localVerNode);

            SecurityElement verifiedVerNode = new SecurityElement(UpdateDef.UPDATE_ATTR_VERIFIEDVER);
            verifiedVerNode.AddAttribute(UpdateDef.UPDATE_ATTR_VERSION, proj.nVerifiedVersion.ToString());
            projNode.AddChild(verifiedVerNode);

            SecurityElement tempDirNode = new SecurityElement(UpdateDef.UPDATE_ATTR_TEMPDIR);
            tempDirNode.AddAttribute(UpdateDef.UPDATE_ATTR_DIR, proj.strTempDir);
            projNode.AddChild(tempDirNode);

            SecurityElement bannerNode = new SecurityElement(UpdateDef.UPDATE_ATTR_BANNER);
            bannerNode.AddAttribute(UpdateDef.UPDATE_ATTR_URL, proj.strBannerUrl);
            projNode.AddChild(bannerNode);

            SecurityElement versionInfoNode = new SecurityElement(UpdateDef.UPDATE_ATTR_VERSIONINFO);
            versionInfoNode.AddAttribute(UpdateDef.UPDATE_ATTR_URL, proj.strVersionInfo);
            projNode.AddChild(versionInfoNode);

            SecurityElement districtLimitNode = new SecurityElement(UpdateDef.UPDATE_ATTR_DISTRICT_LIMIT);
            districtLimitNode.AddAttribute(UpdateDef.UPDATE_ATTR_NAME, proj.strDistrictLimit);
            projNode.AddChild(districtLimitNode);

            SecurityElement districtAllowNode = new SecurityElement(UpdateDef.UPDATE_ATTR_DISTRICT_ALLOW);
            districtAllowNode.AddAttribute(UpdateDef.UPDATE_ATTR_NAME, proj.strDistrictAllow);
            projNode.AddChild(districtAllowNode);

            // One callback element per stored command, matching how GetProjectList reads them
            // back.
            for (int j = 0; j < proj.strExecuteList.Count; j++)
            {
                SecurityElement callbackNode = new SecurityElement(UpdateDef.UPDATE_ATTR_CALLBACK);
                callbackNode.AddAttribute(UpdateDef.UPDATE_ATTR_COMMAND, proj.strExecuteList[j]);
                projNode.AddChild(callbackNode);
            }

            rootNode.AddChild(projNode);
        }

        // Any existing file is removed before CFile writes the serialized tree.
        if (CFile.Exists(szFilePath))
        {
            CFile.Delete(szFilePath);
        }

        CFile fs = new CFile();
        fs.Start(szDestPath, szDestDir + "/");
        string str = rootNode.ToString();
        fs.WriteFile(str);
        fs.CloseStreamWriter();

        return true;
    }
    /// <summary>
    /// An out-of-range index gives null; a valid index returns the stored object itself, so changes
    /// made through it show up in the list and in Save.
    /// </summary>
    public UPDATE_PROJECT GetProjectInfo(int nIndex)
    {
        if (nIndex < 0 || nIndex >= m_ProjectList.Count)
        {
            return null;
        }
        return m_ProjectList[nIndex];
    }
    /// <summary>
    /// Exact, case-sensitive name match; the first project with that name wins, and null is
    /// returned when none matches.
    /// </summary>
    public UPDATE_PROJECT GetProjectInfo(string name)
    {
        for (int i = 0; i < m_ProjectList.Count; i++)
        {
            if (m_ProjectList[i].strName == name)
            {
                return m_ProjectList[i];
            }
        }
        return null;
    }

    // 用m_SchemeVariables进行替换
    public void ReplaceVariables(ref string str)
    {
        // Substitutions follow the dictionary's enumeration order, so a value that contains
        // another key may be replaced again in a later pass.
        foreach (var pNode in m_SchemeVariables)
        {
            replace(ref str, pNode.Key, pNode.Value);
        }
    }

    void replace(ref string str, string _Old, string _New)
    {
        // The IndexOf check only skips Replace when the key is absent; when it is present, every
        // occurrence is replaced.
        int index = str.IndexOf(_Old);
        if (index < 0)
        {
            return;
        }
        str = str.Replace(_Old, _New);
    }	
    /// <summary>
    /// Fails when a project with this name already exists. An empty strName on prj is filled from
    /// name; a non-empty one is kept even if it differs, and later lookups go by the stored
    /// strName.
    /// </summary>
    public bool AddProjectInfo(string name, UPDATE_PROJECT prj)
    {
        UPDATE_PROJECT pInfo = GetProjectInfo(name);
        if (pInfo != null)
        {
            return false;
        }

        if (prj.strName == string.Empty)
        {
            prj.strName = name;
        }
        m_ProjectList.Add(prj);

        return true;
    }

    /// <summary>
    /// Decides by substring search whether a district gets this project. A non-empty allow list
    /// requires the district to appear inside it; a non-empty limit list rejects an empty district
    /// or one found inside it; empty lists impose nothing. Example: allow "A1,A2" with district
    /// "A2" passes, a limit of "B1" then also passes, and the result is true; district "A" would
    /// match "A1,A2" as well.
    /// </summary>
    public bool NeedUpdate(UPDATE_PROJECT ver, string strDistrict)
    {
        if (ver.strDistrictAllow != string.Empty)
        {
            if (strDistrict == string.Empty || ver.strDistrictAllow.IndexOf(strDistrict) < 0)
            {
                return false;
            }
        }

        if (ver.strDistrictLimit != string.Empty)
        {
            if (strDistrict == string.Empty || ver.strDistrictLimit.IndexOf(strDistrict) >= 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the index of the last project that NeedUpdate accepts for the district, or 0 when
    /// none does, which cannot be told apart from index 0.
    /// </summary>
    int GetVersionBranchByDistrictName(string strDistrict)
    {
        int nMinVersion = 0;
        for (int i = 0; i < m_ProjectList.Count; ++i)
        {
            UPDATE_PROJECT pProject = GetProjectInfo(i);
            if (pProject == null)
            {
                continue;
            }

            if (!NeedUpdate(pProject, strDistrict))
            {
                continue;
            }
            nMinVersion = i;
        }

        return nMinVersion;
    }
    // 返回0表示没有此升级方案或此升级方案不属于此区
    public int GetUpdateSchemeVer(bool bIsInternal = true) 
    {
        // Stays 0 on every failure: a missing file, no project elements, or a project without a
        // local version.
        int nVersion = 0;

        XMLNode xn = null;
        // The district comes from the Login section of UpdateIni; an empty district fails any
        // project that has an allow or limit list.
        string str = Singleton<UpdateIni>.Instance.GetString("Login", "District", "");
        string path = string.Empty;
        // Internal reads the copy beside the application base; external reads name.xml directly
        // under the full-path base, without the update directory.
        if (bIsInternal)
        {             //内部导出数据
            path = string.Format(Api.AppendFilePrefix(AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "/" + m_szName + ".xml"));
            xn = Api.GetXmlReaderByPathEx(path);

        }
        else
        {    // 最新拉回来的数据引擎配置表
            CPath szTmpPath = new CPath("", true, 0, 0);
            CPath.ToggleFullPath(ref szTmpPath);
            path = string.Format("{0}/{1}.xml", szTmpPath.str, m_szName);
            xn = Api.GetXmlReaderByPath(path);

        }
        if (xn == null)
        {
            TRACE.WarningLn("GetInterUpdateSchemeVer xn==null,Path=" + path);
            return nVersion;
        }
        string node = UpdateDef.UPDATE_ROOT_NAME + ">0>" + UpdateDef.UPDATE_PROJECT_NAME;
        XMLNodeList Nodes = xn.GetNodeList(node);
        node += ">";
        if (Nodes == null || !(Nodes.Count > 0))
        {
            return nVersion;
        }

        // The first project accepted for the district supplies the version; a project missing
        // local_version stops the search and returns 0, even if a later project would match.
        for (int i = 0; i < Nodes.Count; ++i)
        {
            string szAttr = node + (i);
            UPDATE_PROJECT CurProj = new UPDATE_PROJECT();
            if (!xn.GetXmlChildAttributeInt(szAttr + ">" + UpdateDef.UPDATE_ATTR_LOCALVER + ">0>@ver", ref CurProj.nLocalVersion))
            {
                Help_Update.ErrorLn("GetInterUpdateSchemeVer failed!" + m_szName + "miss 'local_version' attribute.");
                return nVersion;
            }
            xn.GetXmlChildAttributeString(szAttr + ">" + UpdateDef.UPDATE_ATTR_DISTRICT_ALLOW + ">0>@name", ref CurProj.strDistrictAllow);
            xn.GetXmlChildAttributeString(szAttr + ">" + UpdateDef.UPDATE_ATTR_DISTRICT_LIMIT + ">0>@name", ref CurProj.strDistrictLimit);
            if (!NeedUpdate(CurProj, str))
            {
                continue;
            }
            nVersion = CurProj.nLocalVersion;
            break;
        }
        return nVersion;
    }
}
}
