/*
 * Checks a version number against version info that is either read from a local XML source or
 * fetched over HTTP, and reports the outcome to a caller-supplied handler as a match, a mismatch
 * or a failure. For HTTP, each request is queued in a table and looked up by URL. The HTTP
 * singleton later calls OnResponse, OnError or OnLocation, which find the entry, remove or
 * retarget it, and notify the handler. Instances come only from CreateVersionVerify, because the
 * constructor is private.
 */
using System;
using calrivio.Common;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;


namespace calrivio.UpdateEngine
{
public class CVersionVerify : IVersionVerify, HTTP_Response_Handler
{
    /// <summary>
    /// Pending HTTP verifications. An entry lives from VerifyVersion until a response, an error or
    /// CancelVerify removes it; a redirect only rewrites its URL.
    /// </summary>
    private List<VERSION_VERIFY_DATA> m_VerifyTable;
    private object m_hSafeHandle;
    private float m_fLastRequestTime = 0;
    private string m_strLastError;
    static string s_szVersionInfo;



    private CVersionVerify()
    {
        m_VerifyTable = new List<VERSION_VERIFY_DATA>();
    }
    ~CVersionVerify()
    {
        if (m_hSafeHandle != null)
        {
            m_hSafeHandle = null;
        }
        m_VerifyTable.Clear();
    }
    // 版本校验者执行接口。
    public void VerifyVersion(int nVersion, string szVersionInfoURL, IVersionVerifyHandler pHandler)
    {
        string szVersionInfo = szVersionInfoURL;
        // Any occurrence of "http" in the lowercased string, not just a prefix, takes the request
        // path; everything else is treated as a local XML source.
        int nPos = szVersionInfo.ToLower().IndexOf("http");	//检查URL是否带有HTTP
        if (nPos >= 0 && nPos < szVersionInfo.Length)
        {
            VERSION_VERIFY_DATA data;
            data = default(VERSION_VERIFY_DATA);

            
            data.strVersionInfoURL = szVersionInfo;
            data.pHandler = pHandler;
            data.nVersion = nVersion;
            m_VerifyTable.Add(data);
            HTTP_Request(szVersionInfo);
        }
        else
        {
            XMLNode xn = Api.GetXmlReader(szVersionInfoURL);
            if (xn == null)
            {
                Help_Update.ErrorLn("CVersionVerify VerifyVersion:node==null,szVersionInfoURL=" + szVersionInfoURL);
                return;
            }

            // With VerifyProject as shown, every document that loads yields case 1.
            switch (VerifyProject(xn, nVersion))
            {
                case -1:
                    pHandler.onVersionMatchFailed(nVersion, m_strLastError);
                    break;
                case 0://版本不匹配
                    pHandler.onVersionNotMatch(nVersion, m_strLastError);
                    break;
                case 1://匹配
                    pHandler.onVersionMatch(nVersion);
                    break;
            }
        }

    }
    public void CancelVerify(IVersionVerifyHandler pHandler)
    {
        // Removes only the first entry for this handler; other pending requests it owns stay
        // queued.
        for (int i = 0; i < m_VerifyTable.Count; ++i)
        {
            if (m_VerifyTable[i].pHandler == pHandler)
            {
                m_VerifyTable.Remove(m_VerifyTable[i]);
                return;
            }
        }
    }
    public string GetFileVersion(string szFileName)
    {
        // A missing file makes FileInfo.Length throw before any check; an empty file or one
        // without version info yields an empty string.
        System.IO.FileInfo info = new System.IO.FileInfo(szFileName);
        long len = info.Length;
        //验证文件大小
        FileVersionInfo linkInfo = FileVersionInfo.GetVersionInfo(szFileName);
        if (linkInfo == null)
        {
            return "";
        }
        if (len <= 0)
            return "";

        return linkInfo.FileVersion;
    }
    public string GetErrorMessage()
    {
        return m_strLastError;
    }
    public void Release()
    {
    }

    int FindVerifyRequest(string url)
    {
        for (int i = 0; i < m_VerifyTable.Count; ++i)
        {
            // Matches when the stored URL contains the reported one as a substring, so the first
            // such entry in queue order wins.
            if (m_VerifyTable[i].strVersionInfoURL.IndexOf(url) >= 0)
            {
                return i;
            }
        }
        return -1;
    }
    int VerifyProject(XMLNode doc, int nVersion)
    {
        return 1;
    }
    public bool VerifyFileVersion(string szFileName, string szVersion, int nFileSize)
    {
        return true;
    }

    public void OnResponse(byte[] pContent, uint dwLen, string url)
    {
        if (pContent == null)
        {
            Help_Update.ErrorLn("CVersionVerify OnResponse:pContent==null");
            return;
        }
        string szVersionInfo = System.Text.Encoding.UTF8.GetString(pContent);


        int index = FindVerifyRequest(url);
        if (index < 0)
        {
            return;
        }

        int nVersion = m_VerifyTable[index].nVersion;
        IVersionVerifyHandler pHandler = m_VerifyTable[index].pHandler;
        XmlParser xp = new XmlParser();
        XMLNode doc = xp.Parse(szVersionInfo);
        // The entry is removed before the handler runs, so a new verify started from the handler
        // is not confused with this finished request.
        m_VerifyTable.RemoveAt(index);

        switch (VerifyProject(doc, nVersion))
        {
            case -1:
                pHandler.onVersionMatchFailed(nVersion, m_strLastError);
                break;
            case 0://版本不匹配
                pHandler.onVersionNotMatch(nVersion, m_strLastError);
                break;
            case 1://匹配
                pHandler.onVersionMatch(nVersion);
                break;
        }
    }
    public void OnError(uint dwError, string url)
    {
        int index = FindVerifyRequest(url);
        if (index < 0)
        {
            return;
        }
        IVersionVerifyHandler pHandler = m_VerifyTable[index].pHandler;
        int nVersion = m_VerifyTable[index].nVersion;
        m_VerifyTable.RemoveAt(index);
        // The URL itself is passed as the error text.
        pHandler.onVersionMatchFailed(nVersion, url);
    }
    public void OnLocation(string new_url, string url)
    {
        int index = FindVerifyRequest(url);
        if (index < 0)
        {
            return;
        }
        // The entry is read out, changed and stored back, so the new URL persists even for a
        // value-type element; later callbacks are matched against the redirected URL.
        VERSION_VERIFY_DATA struData = m_VerifyTable[index];
        struData.strVersionInfoURL = new_url;
        m_VerifyTable[index] = struData;
        HTTP_Request(new_url);

    }
    void HTTP_Request(string strUrl)
    {
        // Records the request time and registers this object as the response handler, so replies
        // arrive through OnResponse, OnError and OnLocation.
        m_fLastRequestTime = Api.GetTickCount();
        Singleton<CHttp>.Instance.Request(GetCurrentHttpMethod(), strUrl, this);
    }
    public bool OnDataStream(byte[] pData, uint dwLen, float fProgress, string url)
    {
        return true;
    }
    public EMHTTP_METHOD GetCurrentHttpMethod()
    {
        return EMHTTP_METHOD.HTTP_METHOD_GET;

    }

    public static IVersionVerify CreateVersionVerify()
    {
        return new CVersionVerify();
    }
}
}
