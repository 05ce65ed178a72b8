/*
 * Fetches a service entry XML list over HTTP and turns it into a service-name-to-URL map, INI
 * settings and update project settings. RequestEntry registers this instance with the shared CHttp
 * instance as the response handler. OnResponse then hands the decoded text to LoadServiceEntry.
 * The first failure, whether an HTTP error or a document that does not load, triggers one request
 * to the backup URL. m_bEntryLoaded is set once a response or a final error has arrived.
 * LoadServiceEntry also writes to the UpdateIni and UpdateScheme singletons and saves the scheme
 * when a project changed or was added.
 */
using System;
using System.Collections.Generic;
using System.Text;

using calrivio.Common;

namespace calrivio.UpdateEngine
{
    public class ServiceEntry : Singleton<ServiceEntry>, HTTP_Response_Handler
    {
        /// <summary>
        /// One service that carries a setconfig attribute: its name and its URL value.
        /// </summary>
        public struct setconfigNode
        {
            public string name;
            public string val;
        }

        /// <summary>
        /// Services without a setconfig attribute, looked up by GetServiceURL.
        /// </summary>
        Dictionary<string, string> m_serviceList;
        /// <summary>
        /// Keyed by the setconfig section, so each section keeps only the last service that named
        /// it.
        /// </summary>
        Dictionary<string, setconfigNode> m_setConfigList;
        bool m_bEntryLoaded;
        object m_handle;
        /// <summary>
        /// Counts failures since RequestEntry; only the first one switches to the backup URL.
        /// </summary>
        int m_nRetryCount;
        string m_strEntryURL;
        string m_strBackupURL;

        #region Construct_Destruct
        public ServiceEntry()
        {
            m_handle = null;
            m_bEntryLoaded = false;
            m_nRetryCount = 0;

            m_serviceList = new Dictionary<string, string>();
            m_setConfigList = new Dictionary<string, setconfigNode>();
        }

        public bool RequestEntry(String entry_list_url, String backup_url)
        {
            m_strEntryURL = entry_list_url;
            m_strBackupURL = backup_url;
            m_nRetryCount = 0;
            
            // Returns whatever CHttp.Request returns; the result arrives later through the handler
            // methods.
            return Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), entry_list_url, (HTTP_Response_Handler)this);
        }

        public String GetServiceURL(String szServiceName, string szDefault)
        {
            String url = string.Empty;
            if (m_serviceList.TryGetValue(szServiceName, out url))
            {
                return url;
            }

            return szDefault;
        }
        #endregion Construct_Destruct

        private String GetSetConfigValue(String section, String name)
        {
	        String _section = section;
	        String _name = name;
	        foreach (KeyValuePair<string, setconfigNode> pair in m_setConfigList)
	        {
		        // A linear scan that needs both the section key and the stored name to match;
		        // returns "" when none does.
		        if (pair.Key == _section && pair.Value.name == _name)
		        {
			        return pair.Value.val;
		        }
	        }

	        return "";
        }
        private bool LoadServiceEntry(String doc)
        {
            XmlParser parser = new XmlParser();
            XMLNode root = parser.Parse(doc);
            if (root == null)
            {
                Help_Update.ErrorLn("load service entry list file error");
                return false;
            }

            XMLNodeList serviceEntryNodes = root.GetNodeList("Root>0>ServiceEntry");
            if (serviceEntryNodes == null)
            {
                Help_Update.ErrorLn("load service entry list file error.[lack root node 'ServiceEntry']");
                return false;
            }

            // Both maps are cleared only after the document has a ServiceEntry list, so an earlier
            // failure keeps the previous contents.
            m_serviceList.Clear();
	        m_setConfigList.Clear();

            string path = "Root>0>ServiceEntry>0";
	        XMLNode node = root.GetNode(path);
	        if (node == null)
	        {
                Help_Update.WarningLn("load service entry list file error.[lack node] " + path);
		        return false;
	        }

	        path += ">Service";
	        XMLNodeList services = root.GetNodeList(path);
	        if (services == null)
	        {
		        Help_Update.WarningLn("load service entry list file error.[lack node] " + path);
		        return false;
	        }

	        for (int idxService = 0; idxService < services.Count; idxService++)
	        {
		        String name = string.Empty;
		        String url = string.Empty;
                // Reads the name and value attributes of the idx-th Service element; a service
                // missing either is skipped with a warning.
                root.GetXmlChildAttributeString(path + ">" + idxService + ">@name", ref name);
                root.GetXmlChildAttributeString(path + ">" + idxService + ">@value", ref url);
		        if ( string.IsNullOrEmpty(name) || string.IsNullOrEmpty(url) )
		        {
                    Help_Update.WarningLn("load service entry list file error.[lack \'name\' or \'url\' attribue\']");
			        continue;
		        }

                String setconfig = string.Empty;
                root.GetXmlChildAttributeString( path + ">" + idxService + ">@setconfig", ref setconfig);
		        if (! string.IsNullOrEmpty(setconfig) )
		        {
			        setconfigNode scnode;
			        scnode.name = name;
			        scnode.val = url;
			        // A setconfig service is written to that INI section instead of m_serviceList,
			        // so GetServiceURL will not find it.
			        m_setConfigList[setconfig] = scnode;

                    Singleton<UpdateIni>.Instance.SetString(setconfig, name, url);
		        }else
			        m_serviceList[name] = url;
	        }

	        // setconfig service_list
	        String serv_list_url = GetServiceURL("server_list", UpdateDef.INIT_URL_SERVERLIST);
            Singleton<UpdateIni>.Instance.SetString("Login", "server_list", serv_list_url);

	        // Once set to 2 by an added project, this stays 2; a change only raises 0 to 1.
	        int nUpdateScheme = 0;  //0-no Nochange  1-change  2-newAdd
	        path = "Root>0>ServiceEntry>0>UpdateScheme";
	        services = root.GetNodeList(path);
	        if (services == null)
		        return true;

	        for (int idxService = 0; idxService < services.Count; idxService ++)
	        {
                string prj = string.Empty;
                string name = string.Empty;
                string val = string.Empty;
                root.GetXmlChildAttributeString(path + ">" + idxService + ">@project", ref prj);
                root.GetXmlChildAttributeString(path + ">" + idxService + ">@name", ref name);
                root.GetXmlChildAttributeString(path + ">" + idxService + ">@value", ref val);

		        if ( string.IsNullOrEmpty(prj) || string.IsNullOrEmpty(name) || string.IsNullOrEmpty(val) )
		        {
                    Help_Update.WarningLn("load service entry list file error.[lack \'project\' or \'name\' or \'value\' attribue\']");
			        continue;
		        }

                // An unknown project is created with version 0 and temp dir "download//" and then
                // modified like an existing one.
                UPDATE_PROJECT pr = Singleton<UpdateScheme>.Instance.GetProjectInfo(prj);
		        if (null == pr)
		        {
                    UPDATE_PROJECT prj2 = new UPDATE_PROJECT();
                    prj2.strName = prj;
                    prj2.nLocalVersion = 0;
                    prj2.nVerifiedVersion = 0;
                    prj2.strTempDir = "download//";

                    nUpdateScheme = 2;   //0-no Nochange  1-change  2-newAdd
                    Singleton<UpdateScheme>.Instance.AddProjectInfo(prj, prj2);
                    pr = Singleton<UpdateScheme>.Instance.GetProjectInfo(prj);
		        }


		        if (ModifyUpdateScheme(pr, name, val))
		        {
			        if (nUpdateScheme == 0)
				        nUpdateScheme = 1;
		        }
	        }

	        // Saved when any project was added or changed, even if the change came from a single
	        // field.
	        if (nUpdateScheme > 0)
            {
                Singleton<UpdateScheme>.Instance.Save();
            }
	        
            return true;
        }

        /// <summary>
        /// Sets the named field of the project; returns true only when the value differs from the
        /// current one. For local_version, int.Parse throws on a non-numeric value.
        /// </summary>
        bool ModifyUpdateScheme(UPDATE_PROJECT prj, string name, string val)
        {
            if ( prj == null )
	        {
		        return false;
	        }

	        if (name == "local_version")
	        {
                int nVer = int.Parse(val);
		        if (prj.nLocalVersion == nVer)
			        return false;
		        prj.nLocalVersion = nVer;
		        return true;
	        }

            // str is a ref to the matching field, or to the null local when the name is unknown,
            // which makes the method return false.
            String none = null;
            ref String str = ref none;
	        if (name == "remote_version")
		        str = ref prj.strRemoteUrl;

	        if (name == "backup_url")
		        str = ref prj.strBackupUrl;

	        if (name == "temp_dir")
		        str = ref prj.strTempDir;

	        if (name == "district_limit")
		        str = ref prj.strDistrictLimit;

	        if (name == "district_allow")
		        str = ref prj.strDistrictAllow;

	        if (name == "alias")
		        str = ref prj.strAlias;

	        if (name == "show_name")
		        str = ref prj.strShowName;

            // A field that is currently null is left unchanged and reported false, e.g. temp_dir
            // "tmp//" over "download//" is set and returns true.
            if (str != null && str != val)
	        {
		        str = val;	
		        return true;
	        }

	        return false;
        }

        private bool IsLoaded()
        {
            return m_bEntryLoaded;
        }

        #region HTTP_Response_Handler
        public void OnError(uint dwError, string url)
        {
            Help_Update.WarningLn(string.Format("ServiceEntry OnError:{0}{1}{2}", Api._NGT("连接失败"), url, dwError));

           	m_nRetryCount++;
           	// The first error retries once at the backup URL; any later error ends loading so
           	// callers use their defaults.
           	switch (m_nRetryCount)
        	{
         	case 1:
        		// 无法获取文件列表，向备用服务器请求
        		Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), m_strBackupURL, (HTTP_Response_Handler)this);
             	return ;
        	}

        	//已经标记为初始化完成,使用UpdateConfig中的默认值
           	m_bEntryLoaded = true;
        }
        public void OnResponse(Byte[] pContent, UInt32 dwLen, string url)
        {
	        if (pContent != null) 
        	{
		        string doc = Encoding.UTF8.GetString(pContent);
		        // As in OnError, only the first failure switches to the backup server.
		        if (!LoadServiceEntry(doc) && ++m_nRetryCount == 1)
		        {
			        // 无法获取文件列表，向备用服务器请求
			        Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), m_strBackupURL, (HTTP_Response_Handler)this);
		        }
	        }
	        // Set even while a backup request started just above is still pending, and when the
	        // content was null.
	        m_bEntryLoaded = true;
        }
       
        public void OnLocation(String new_url, String url)
        {
	        Help_Update.ErrorLn("OnLocation" + url + new_url);
	        // Follows the new location with the same handler; the retry count is not changed.
	        Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), new_url, (HTTP_Response_Handler)this);
        }
        public bool OnDataStream(Byte[] pData, UInt32 dwLen, float fProgress, string url)
        {
       		return true;
        }

        public EMHTTP_METHOD GetCurrentHttpMethod()
        {
            return EMHTTP_METHOD.EMHTTP_GET;
        }
        #endregion HTTP_Response_Handler
    }
}
