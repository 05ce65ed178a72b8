/*
 * Sends game events for one third-party channel to that channel's report server. First the base
 * class clears the shared parameter dictionary and copies in the event's channel extras. Then
 * trackLog takes one of three paths: events with an event_key get common device fields and go out
 * as JSON in a POST URL, login and create actions get role fields and go out as a GET query, and
 * any other action is rejected. Each request runs on its own background thread, which receives
 * only the finished URL string. Init must run first because it creates the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Client.Report.impl;
using WinSDK;
using WinSDK.Client;
using WinSDK.Client.SDKUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Common.Def.Utils;

namespace Client.Report.impl
{
    public class AoChuang360Reporter : CThirdPartyReporter
    {
        private String m_szAppId;
        private String m_szAppKey;
        private String m_Uid;
        private String m_szReporterUrl;
        private string m_szParameters;
        //应用ID
        private string m_GID;
        //原服号
        private string m_OLDSID;
        //渠道
        private string m_DEPT;

        private const string m_CMD_GameCommand = "game/common?data=";
        private const string m_CMD_GameInfo = "gameinfo/log?";

        /// <summary>
        /// Configuration is read once here. Init reports false if the app id, app key or report URL
        /// is empty, but does not check the other values.
        /// </summary>
        public AoChuang360Reporter() : base(EMThirdPartyChannel.CTPC_AOCHUANG360)
        {
            m_szAppId = Q1MetaUtils.AOChuangAppId();
            m_szAppKey = Q1MetaUtils.AOChuangAppKey();
            m_szReporterUrl = Q1MetaUtils.AOChuangReportUrl();
            m_Uid = Q1Utils.getUserId();
            m_GID = Q1MetaUtils.AOChuangGID();
            m_OLDSID = Q1MetaUtils.AOChuangOLDSID();
            m_DEPT = Q1MetaUtils.AOChuangDEPT();
        }

        public override bool Init()
        {
            base.Init();
            bool ret = true;

            if (String.IsNullOrEmpty(m_szAppId)) {
                ret = false;
            }
            if (String.IsNullOrEmpty(m_szAppKey)) {
                ret = false;
            }

            if (String.IsNullOrEmpty(m_szReporterUrl)) {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Takes object because it is the thread-start target of reportAppData. The POST has no
        /// body; the whole payload is in the URL. Exceptions are logged here, because an unhandled
        /// exception on a thread would end the process.
        /// </summary>
        private void reportAppDataInternal(object url)
        {
            try
            {
                TRACE.DebugLog("AoChuang360Reporter reportAppDataInternal url: " + url);
                HttpStatusCode statusCode = SendPost<string>(url.ToString(), null, null);
                
                if (statusCode != HttpStatusCode.OK)
                {
                    TRACE.DebugLog("奥创360上报失败, statusCode:" + statusCode);
                }
            }
            catch (Exception ex)
            {
                TRACE.ErrorLn(ex.Message);
            }
        }

        private void reportAppData(String url)
        {
            // A background thread lets a pending report not hold the process open at exit, and the
            // caller returns without waiting for the result.
            System.Threading.Thread thread = new System.Threading.Thread(reportAppDataInternal);
            thread.IsBackground = true;
            thread.Start(url);
        }

        private void reportAppDataGet(String url)
        {
            System.Threading.Thread thread = new System.Threading.Thread(reportAppDataInternalGet);
            thread.IsBackground = true;
            thread.Start(url);
        }

        /// <summary>
        /// GET version used for login and create-role events, with the same logging of non-OK
        /// status and exceptions.
        /// </summary>
        private void reportAppDataInternalGet(object url)
        {
            try
            {
                TRACE.DebugLog("AoChuang360Reporter reportAppDataInternal url: " + url);
                HttpStatusCode statusCode = SendGet<string>(url.ToString(), null);

                if (statusCode != HttpStatusCode.OK)
                {
                    TRACE.DebugLog("奥创360上报失败, statusCode:" + statusCode);
                }
            }
            catch (Exception ex)
            {
                TRACE.ErrorLn(ex.Message);
            }
        }

        /// <summary>
        /// 公共参数
        /// </summary>
        private void getDataParams(EventParams parameters)
        {
            // Common fields for event_key reports. os_version joins CPU name, total memory and OS
            // version with commas, and time_str is local time in yyyy-MM-dd HH:mm:ss.
            m_DataParams["biz_plat"] = "term";
            m_DataParams["log_name"] = "custom_event";
            m_DataParams["log_src"] = "client";
            m_DataParams["appkey"] = m_szAppKey;
            m_DataParams["uid"] = m_Uid;
            m_DataParams["mid"] = ControlHelper.GetActiveMac();
            m_DataParams["case_key"] = "pcgame_duan";
            m_DataParams["os_version"] = ControlHelper.GetCPUName()+"," + ControlHelper.GetTotalMemorySize()+ "," + Environment.OSVersion.ToString();
            m_DataParams["time_str"] = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        /// <summary>
        /// 登录时上报
        /// </summary>
        private void getLoginDataParams(EventParams parameters)
        {
            m_DataParams["interface"] = "login";
            m_DataParams["gname"] = m_szAppKey;
            m_DataParams["gid"] = m_GID;
            // Server ids get an S prefix, e.g. server 12 becomes S12.
            String sid = "S" + parameters.getServerId();
            m_DataParams["sid"] = sid;
            // The first server id seen becomes the original server id and is stored through the
            // metadata helper, so later logins and role creations keep sending it even from
            // another server.
            if (string.IsNullOrEmpty(m_OLDSID))
            {
                m_OLDSID = sid;
                Q1MetaUtils.SetAOChuangOLDSID(m_OLDSID);
            }
            m_DataParams["oldsid"] = m_OLDSID;
            // Only the part of the user id before the first dot is sent, e.g. 1001.xyz becomes
            // 1001; an id without a dot is sent whole.
            m_DataParams["user"] = parameters.getUserId().Split('.')[0];
            m_DataParams["roleid"] = parameters.getRoleId();
            m_DataParams["level"] = parameters.getRoleLevel();
            m_DataParams["dept"] = m_DEPT;
            m_DataParams["time"] = Api.CurrentTimeStamp(false);
            m_DataParams["ip"] = GetLocalIp();
            m_DataParams["map_id"] = "0";
        }

        /// <summary>
        /// 创建角色
        /// </summary>
        private void getCreateRoleDataParams(EventParams parameters)
        {
            m_DataParams["interface"] = "create_role";
            m_DataParams["gname"] = m_szAppKey;
            m_DataParams["gid"] = m_GID;
            String sid = "S" + parameters.getServerId();
            m_DataParams["sid"] = sid;
            // Same rule as for login: an empty stored original server id is set to the current one
            // and saved.
            if (string.IsNullOrEmpty(m_OLDSID))
            {
                m_OLDSID = sid;
                Q1MetaUtils.SetAOChuangOLDSID(m_OLDSID);
            }
            m_DataParams["oldsid"] = m_OLDSID;
            m_DataParams["user"] = parameters.getUserId().Split('.')[0];
            m_DataParams["roleid"] = parameters.getRoleId();
            m_DataParams["rolename"] = parameters.getRoleName();
            m_DataParams["level"] = parameters.getRoleLevel();
            m_DataParams["dept"] = m_DEPT;
            m_DataParams["time"] = Api.CurrentTimeStamp(false);
            m_DataParams["channel"] = 0;
            m_DataParams["poster"] = 0;
            m_DataParams["site"] = 0;
            m_DataParams["prof"] = 0;
            m_DataParams["ip"] = GetLocalIp();
        }

        
        /// <summary>
        /// Cache for GetLocalIp. It stays null until a lookup finds an IPv4 address, so a lookup
        /// that finds none is retried on the next call.
        /// </summary>
        private string ip;
        public string GetLocalIp()
        {
            if (!String.IsNullOrEmpty(ip))
            {
                return ip;
            }
            System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            // The loop does not stop at the first match, so the last IPv4 (InterNetwork) address
            // in the host's list is the one kept.
            foreach (System.Net.IPAddress _IPAddress in ipEntry.AddressList)
            {
                if (_IPAddress.AddressFamily.ToString() == "InterNetwork")
                {
                    ip = _IPAddress.ToString();
                }
            }
            return ip;
        }

        public override bool trackLog(EventParams parameters)
        {
            if (!base.trackLog(parameters)) return false;
            String url = null;
            // Removes any temp entry, such as one copied in from the channel extras, so that it is
            // not sent.
            if (m_DataParams.ContainsKey("temp"))
            {
                m_DataParams.Remove("temp");
            }
            Dictionary<string, string> dic = parameters.getThirdPartyChannelextra(EMThirdPartyChannel.CTPC_AOCHUANG360);
            String toKenKey;
            // An event_key in the extras selects the JSON path, where the extras already copied
            // into m_DataParams are serialized along with the common fields.
            if (dic != null && dic.TryGetValue("event_key", out toKenKey))
            {
                getDataParams(parameters);
                String parameters2 = JsonUtils.ObjectToJson(m_DataParams);
                url = m_szReporterUrl + m_CMD_GameCommand + parameters2;
            } else {
                if (parameters.getAction().Equals("login"))
                {
                    getLoginDataParams(parameters);
                    // The login and create paths send the dictionary as a query string with a GET
                    // and return true at once, skipping the POST below.
                    String data = StringUtil.convertMap2String(m_DataParams);
                    url = m_szReporterUrl + m_CMD_GameInfo + data;

                    reportAppDataGet(url);
                    return true;
                }
                else if (parameters.getAction().Equals("create"))
                {
                    getCreateRoleDataParams(parameters);
                    String data = StringUtil.convertMap2String(m_DataParams);
                    url = m_szReporterUrl + m_CMD_GameInfo + data;

                    reportAppDataGet(url);
                    return true;
                }
            }

            // This point is reached without a URL when the action is neither login nor create, so
            // nothing is sent and false is returned.
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            
            reportAppData(url);
            return true;
        }
    }
}
