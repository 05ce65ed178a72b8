/*
 * Base for per-channel reporters. It holds the channel, the HTTP helper that
 * HttpHelperRetry.Create makes under the channel's name, and m_DataParams, the dictionary that
 * subclasses fill and send. Init creates that dictionary, so it must run before trackLog. trackLog
 * returns false when the event has no extras for this channel; otherwise it clears the dictionary
 * and copies those extras in for the subclass to extend.
 */
using System;
using System.Collections.Generic;
using System.Net;
using WinSDK.Common.Def;
using WinSDK.Common.Def.Params;

namespace Client.Report.impl
{
    public class CThirdPartyReporter : WinSDK.Client.Interface.IThirdPartyReporter
    {
        private EMThirdPartyChannel m_ThirdPartyChannel;
        protected Dictionary<String, object> m_DataParams;

        private WinSDK.HttpHelperRetry m_HttpHelperRetry;

        public CThirdPartyReporter(EMThirdPartyChannel ThirdPartyChannel)
        {
            m_ThirdPartyChannel = ThirdPartyChannel;
            m_HttpHelperRetry = WinSDK.HttpHelperRetry.Create(ThirdPartyChannel.ToString());
        }

        public EMThirdPartyChannel GetThirdPartyChannel()
        {
            return m_ThirdPartyChannel;
        }

        public virtual bool Init()
        {
            m_DataParams = new Dictionary<string, object>();
            // Always false here; the subclasses shown call it only for the allocation and compute
            // their own result.
            return false;
        }
    
        public HttpStatusCode SendPost<T>(String url, String szPostData, String szSignature = "", Action<T> callBack = null)
        {
            return m_HttpHelperRetry.SendPost<T>(url, szPostData, szSignature, callBack);
        }

        public HttpStatusCode SendGet<T>(String url, String szSignature = "", Action<T> callBack = null)
        {
            return m_HttpHelperRetry.SendGet<T>(url, szSignature, callBack);
        }

        public virtual bool trackLog(EventParams parameters) {
            if (!NeedRun(parameters)) return false;
            // Clearing first means each event starts from an empty dictionary, so fields from an
            // earlier event never carry over.
            m_DataParams.Clear();
            GetThirdPartyParams(parameters);
            return true;
        }

        /// <summary>
        /// Returns an empty string, never null, when the extras, the channel's entry or the key is
        /// missing.
        /// </summary>
        public String getThirdPartyChannelextra(EventParams parameters, String szKey)
        {
            Dictionary<int, Dictionary<String,String>> pd = parameters.getThirdPartyChannelextra();
            if (pd == null) { return ""; }
            if (!pd.ContainsKey((int)m_ThirdPartyChannel)) { return ""; }
            Dictionary<String, String> ChannelData = pd[(int)m_ThirdPartyChannel];
            if (!ChannelData.ContainsKey(szKey)) { return ""; }
            return ChannelData[szKey];

        }

        public Dictionary<String,String> getThirdPartyChannelextra(EventParams parameters)
        {
            Dictionary<int, Dictionary<String, String>> pd = parameters.getThirdPartyChannelextra();
            if (pd == null) { return null; }
            if (!pd.ContainsKey((int)m_ThirdPartyChannel)) { return null; }
            Dictionary<String, String> ChannelData = pd[(int)m_ThirdPartyChannel];
            return ChannelData; 
        }

        /// <summary>
        /// Copies every extra with a non-empty key and overwrites entries with the same key. A null
        /// extras map is logged as an error, and a missing channel entry adds nothing.
        /// </summary>
        public void GetThirdPartyParams(EventParams parameters)
        {
            Dictionary<int, Dictionary<String, String>> pd = parameters.getThirdPartyChannelextra();
            if (pd == null) {
                TRACE.ErrorLn("CThirdPartyReporter GetThirdPartyParams:ThirdPartyChannelextra == null");
                return;
            }
            if (!pd.ContainsKey((int)m_ThirdPartyChannel)) { return; }

            Dictionary<String, String> ChannelData = pd[(int)m_ThirdPartyChannel];
            foreach (KeyValuePair<String, String> pair in ChannelData)
            {
                if(!String.IsNullOrEmpty(pair.Key))
                    m_DataParams[pair.Key] = pair.Value; 
            }
        }

        public bool NeedRun(EventParams parameters)
        {
            // A reporter runs only for events that carry an extras entry under its channel number,
            // even an empty one.
            return getThirdPartyChannelextra(parameters) != null;
        }

        public void Release()
        {
            m_HttpHelperRetry.Release();
        }
    }
}
