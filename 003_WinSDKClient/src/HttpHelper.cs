using System;
using System.IO;
using System.Net;
using System.Text;
using WinSDK.Common.Def.Utils;

namespace WinSDK
{
    /// <summary>
    /// Synchronous HTTP for the log reporters: sends one request, logs the answer, hands the reply
    /// body to the callback (as text, or parsed from JSON) and returns the status code.
    /// </summary>
    public class HttpHelper
    {
        protected string m_szName;
        protected int m_nTries = 1;

        public static HttpHelper Create()
        {
            return new HttpHelper() { m_szName = "HttpHelper" };
        }

        public HttpStatusCode SendGet<T>(string url, string szSignature = "", Action<T> callBack = null)
        {
            return Send("GET", url, null, szSignature, callBack);
        }

        /// <summary>
        /// Tries up to m_nTries times while no reply comes or the server answers 5xx; a non-empty
        /// signature goes in the "Signature" header. Returns 0 when no reply came.
        /// </summary>
        protected HttpStatusCode Send<T>(string method, string url, string szBody, string szSignature, Action<T> callBack)
        {
            HttpStatusCode code = 0;
            for (int i = 0; i < m_nTries; i++)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                    request.Method = method;
                    request.Timeout = 10000;
                    request.ContentType = "application/json";
                    if (!string.IsNullOrEmpty(szSignature))
                    {
                        request.Headers.Add("Signature", szSignature);
                    }
                    if (method != "GET")
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(szBody ?? "");
                        request.ContentLength = bytes.Length;
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(bytes, 0, bytes.Length);
                        }
                    }
                    string text;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        code = response.StatusCode;
                        text = reader.ReadToEnd();
                    }
                    TRACE.DebugLog(m_szName + " " + method + " " + url + ": " + (int)code + " " + text);
                    if (callBack != null)
                    {
                        callBack(typeof(T) == typeof(string) ? (T)(object)text : JsonUtils.JsonToObject<T>(text));
                    }
                    return code;
                }
                catch (WebException ex)
                {
                    HttpWebResponse response = ex.Response as HttpWebResponse;
                    TRACE.ErrorLn(m_szName + " " + method + " " + url + " failed: " + ex.Message);
                    if (response != null)
                    {
                        code = response.StatusCode;
                        response.Close();
                        if ((int)code < 500)
                        {
                            return code;
                        }
                    }
                }
            }
            return code;
        }
    }

    /// <summary>
    /// HttpHelper that tries each request three times.
    /// </summary>
    public class HttpHelperRetry : HttpHelper
    {
        private const int TRIES = 3;

        public static HttpHelperRetry Create(string szName)
        {
            return new HttpHelperRetry() { m_szName = szName, m_nTries = TRIES };
        }

        public HttpStatusCode SendPost<T>(string url, string szPostData, string szSignature = "", Action<T> callBack = null)
        {
            return Send("POST", url, szPostData, szSignature, callBack);
        }

        /// <summary>
        /// After Release each request is sent once, with no retry.
        /// </summary>
        public void Release()
        {
            m_nTries = 1;
        }
    }
}
