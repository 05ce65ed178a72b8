/*
 * Sends each event that has extras for this channel as a JSON document in a signed POST URL.
 * trackLog lets the base class copy the extras, adds the app id and version, and serializes the
 * dictionary. The JSON string then goes to a background thread, which signs it and posts it.
 */
using System;
using System.Net;
using WinSDK;
using WinSDK.Client;
using WinSDK.Client.SDKUI;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;
using WinSDK.Common.Def.Utils;

namespace Client.Report.impl
{
    public class YouyiwanReporter : CThirdPartyReporter
    {
        private String m_szSecretKey;
        private String m_szAppId;
        private String m_szAppKey;
        private String m_szPayKey;
        private String m_szChannel;
        private String m_szName;
        private String m_szReporterUrl;

        public YouyiwanReporter() : base(EMThirdPartyChannel.CTPC_YouyiwanReporter)
        {
            // The signing secret is read from the same accessor as the app key, so both fields
            // hold the same value.
            m_szSecretKey = Q1MetaUtils.YouyiwanAppKey();
            m_szAppId = Q1MetaUtils.YouyiwanAppId();
            m_szAppKey = Q1MetaUtils.YouyiwanAppKey();
            m_szReporterUrl = Q1MetaUtils.YouyiwanReportUrl();
            m_szPayKey = Q1MetaUtils.YouyiwanPayKey();
            m_szChannel = Q1MetaUtils.YouyiwanChannel();
            m_szName = Q1MetaUtils.YouyiwanName();
        }

        public override bool Init()
        {
            base.Init();
            // All six configuration values must be non-empty for Init to report true.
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

            if (String.IsNullOrEmpty(m_szPayKey))
            {
                ret = false;
            }
            if (String.IsNullOrEmpty(m_szChannel))
            {
                ret = false;
            }
            if (String.IsNullOrEmpty(m_szName))
            {
                ret = false;
            }

            return ret;
        }

        private String sign(String  sz_msg)
        {
            // The signature is DigestUtils.getMD5 of the JSON text with the secret appended, and
            // it is passed to the helper as szSignature.
            return DigestUtils.getMD5(sz_msg + m_szSecretKey);
        }

        private void reportAppDataInternal(String parameters)
        {
            String  szSignature = sign(parameters);
            try
            {
                // The JSON goes into the data query parameter and the POST body is null;
                // exceptions are logged and dropped.
                String url = m_szReporterUrl+"?data="+ parameters;
                TRACE.DebugLog("YouyiwanReporter reportAppDataInternal url: " + url);
                HttpStatusCode statusCode = SendPost<string>(url, null, szSignature);
                
                if (statusCode != HttpStatusCode.OK)
                {
                    TRACE.DebugLog("有一上报失败, statusCode:" + statusCode);
                }
            }
            catch (Exception ex)
            {
                TRACE.ErrorLn(ex.Message);
            }
        }

        private void reportAppData(String parameters)
        {
            // The lambda captures the already serialized string, so the thread never reads
            // m_DataParams, which the next trackLog call clears.
            System.Threading.Thread thread = new System.Threading.Thread(() => reportAppDataInternal(parameters));
            thread.IsBackground = true;
            thread.Start();
        }

        private void getDataParams()
        {
            // These run after the base class copied the extras, so they overwrite any extras named
            // appId or appVersion.
            m_DataParams["appId"] = m_szAppId;
            m_DataParams["appVersion"] = Q1MetaUtils.iversion();
        }

        public override bool trackLog(EventParams parameters)
        {
            if (!base.trackLog(parameters)) return false;
            getDataParams();
            String parameters2 = JsonUtils.ObjectToJson((m_DataParams));
            reportAppData(parameters2);
            return true;
        }
    }
}
