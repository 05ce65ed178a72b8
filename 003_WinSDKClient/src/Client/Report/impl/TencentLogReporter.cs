/*
 * Sends event logs over HTTP to a third-party log service as the reporter for its channel. The
 * constructor reads the secret key, report URL and app id from Q1MetaUtils, and Init fails if any
 * of them is empty. trackLog lets the base class validate the event and flattens the m_DataParams
 * map into one log_fields string. It wraps that string with a title block (app id, app name, retry
 * count, new sequence id, timestamp) into a Rootobject and hands it to a background thread. That
 * thread serializes the object to JSON, signs it and posts it, and it only logs failures.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Net;
using System.Threading;
using WinSDK;
using WinSDK.Common.Def.Utils;

namespace Client.Report.impl
{
    /// <summary>
    /// 腾讯日志服务上报器
    /// </summary>
    public class TencentLogReporter : CThirdPartyReporter
    {
        /// <summary>
        /// The payload passed to JsonUtils.ObjectToJson holds one title block plus a list of
        /// entries, and each entry is a log name with its already flattened field string.
        /// </summary>
        public class Rootobject
        {
            public Title title { get; set; }
            public List<Datum> data { get; set; }
        }

        public class Title
        {
            public string app_id { get; set; }
            public string app_name { get; set; }
            public string timestamp { get; set; }
            public string seq_id { get; set; }
            public string retry_times { get; set; }
        }

        public class Datum
        {
            public string log_name { get; set; }
            public string log_fields { get; set; }
        }

        private string m_szSecretKey;
        private string m_szTencentReportUrl;
        private string m_szTencentAppId;

        public TencentLogReporter() : base(WinSDK.Common.Def.EMThirdPartyChannel.enumTencent)
        {
            m_szSecretKey = WinSDK.Client.Q1MetaUtils.tencentSecretKey();
            m_szTencentReportUrl = WinSDK.Client.Q1MetaUtils.tencentReportUrl();
            m_szTencentAppId = WinSDK.Client.Q1MetaUtils.tencentAppId();
        }


        /// <summary>
        /// Returns false when any of the three values read in the constructor is null or empty,
        /// without saying which one.
        /// </summary>
        public override bool Init()
        {
            base.Init();
            bool bRet = true;
            if(string.IsNullOrEmpty(m_szSecretKey))
            {
                bRet = false;
            }
            if(string.IsNullOrEmpty(m_szTencentReportUrl))
            {
                bRet = false;
            }
            if (string.IsNullOrEmpty(m_szTencentAppId))
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// The signature is the MD5 digest of the JSON text with the secret key appended, so it
        /// must be computed over exactly the string that is posted.
        /// </summary>
        private string sign(string sz_msg)
        {
            return DigestUtils.getMD5(sz_msg + m_szSecretKey);
        }

        private void reportAppDataInternal(Rootobject parameters)
        {
            string sz_parameters = JsonUtils.ObjectToJson(parameters);
            string sz_Sign = sign(sz_parameters);
            // This runs on its own thread, so a failed post or a thrown exception can only be
            // logged, and a non-OK status is logged without any retry.
            try
            {
                HttpStatusCode retcode= SendPost<string>(m_szTencentReportUrl, sz_parameters, sz_Sign, null);
                TRACE.DebugLog("TencentLogReporter reportAppDataInternal url: " + m_szTencentReportUrl);
                TRACE.DebugLog("TencentLogReporter reportAppDataInternal sz_parameters:" + sz_parameters);
                if (retcode != HttpStatusCode.OK)
                {
                    TRACE.DebugLog("罗盘上报失败, " + retcode.ToString());
                }
            }
            catch (Exception e)
            {
                TRACE.ErrorLn("TencentLogReporter reportAppDataInternal:" + e.Message);
            }
        }

        private void reportAppData(Rootobject parameters)
        {
            // The thread is handed its own payload, so a later call cannot replace it.
            Thread t = new Thread(() => reportAppDataInternal(parameters));
            // A background thread does not keep the process alive, so a report still in flight may
            // be lost when the application exits.
            t.IsBackground = true;
            t.Start();
        }

        public Dictionary<string, object> getTitle()
        {
            var dir       = new Dictionary<string, object>(); ;
            dir.Add("app_id",m_szTencentAppId);
            dir.Add("app_name", WinSDK.Client.Q1MetaUtils.tencentAppName());
            dir.Add("seq_id", WinSDK.Client.Q1MetaUtils.uuid());
            dir.Add("retry_times", WinSDK.Client.Q1MetaUtils.tencentRetryTimes());
            dir.Add("timestamp", TimeUtils.getNowTimeStamp());
            return dir;
        }

        public Dictionary<string, object> setpublicdatas(Dictionary<string, object> parameters)
        {
            parameters["appid"] = m_szTencentAppId;
            parameters["userip"] = WinSDK.Client.Q1Utils.getIpAddress(true);
            parameters["time"] = TimeUtils.getNowTimeStamp();
            return parameters;
        }

        /// <summary>
        /// Fills the m_DataParams map that trackLog later flattens. svrip arrives as text in the
        /// channel extras and is stored after StringUtil.IPStr2Uint converts it, and onlinetime is
        /// stored as a string.
        /// </summary>
        public void getDataParams(WinSDK.Common.Def.Params.EventParams parameters)
        {
            m_DataParams["userip"] = WinSDK.Client.Q1Utils.getIpAddress(true);


            m_DataParams["svrip"] = StringUtil.IPStr2Uint(getThirdPartyChannelextra(parameters, "svrip"));
            // 时间信息
            m_DataParams["time"] = TimeUtils.getNowTimeStamp();
            m_DataParams["source"] = getThirdPartyChannelextra(parameters, "source");
            m_DataParams["onlinetime"] = parameters.getGameOnlineTime().ToString();
        }

        // 执行上报
        public override bool trackLog(WinSDK.Common.Def.Params.EventParams parameters)
        {
            // If the base class rejects the event, nothing is built or sent.
            if (!base.trackLog(parameters))
            {
                return false;
            }
            try
            {
                Rootobject rootparams = new Rootobject();
                List<Datum> datalist = new List<Datum>();
                // An empty flattened string means there is nothing to log, so the method returns
                // false without starting a thread.
                string log_field = StringUtil.convertMap2String_TencentLog(m_DataParams);
                if (string.IsNullOrEmpty(log_field))
                {
                    return false;
                }
                string log_name = WinSDK.Client.Q1MetaUtils.tencentLogName();
                Datum d = new Datum();
                d.log_fields = log_field;
                d.log_name = log_name;
                datalist.Add(d);
                rootparams.data = datalist;
                Title t = new Title();
                t.app_id = m_szTencentAppId;
                t.app_name = WinSDK.Client.Q1MetaUtils.tencentAppName();
                t.retry_times = WinSDK.Client.Q1MetaUtils.tencentRetryTimes();
                t.seq_id = WinSDK.Client.Q1MetaUtils.uuid();
                t.timestamp = TimeUtils.getNowTimeStamp();
                rootparams.title = t;
                reportAppData(rootparams);
            }
            catch (Exception e)
            {
                TRACE.ErrorLn(e.Message);
                TRACE.ErrorLn(e.StackTrace);
            }


            // Returns true once the payload is handed to the thread, and also when building it
            // threw, since that exception is only logged; the HTTP outcome never affects the
            // result.
            return true;
        }
    }
}
