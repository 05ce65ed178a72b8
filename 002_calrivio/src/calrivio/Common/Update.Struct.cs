/*
 * Plain holders for what the update engine reads from the scheme and the version list: one
 * REMOTE_VERSION per listed version, the client download address, and one UPDATE_PROJECT per
 * scheme project. Every string starts as string.Empty and every list as an empty list, so a field
 * the XML leaves out reads as empty rather than null.
 */
using System.Collections.Generic;

namespace calrivio.Common
{
    /// <summary>
    /// One version of the server's version list.
    /// </summary>
    public class REMOTE_VERSION
    {
        /// <summary>
        /// The int and bool fields default to 0 and false when the list gives no value.
        /// </summary>
        public int nVersion;                // 版本号
        public int nFileSize;               // 更新包大小
        public int nRollBackVer;            // 回滚版本
        public int nChangeToVer;            // 安装后记录的版本
        public int nUdapteType;             // 安装类型 SETUP_TYPE
        public bool bPartnerJump;           // 渠道跳转
        public string strName = string.Empty;
        public string strBanner = string.Empty;
        public string strPatchUrl = string.Empty;
        public string nUpdateMehod = string.Empty;
        public string strTorrentFile = string.Empty;
        public string strVersionInfo = string.Empty;
        public string strFileHash = string.Empty;
        public string strBlockHash = string.Empty;
        public string strDistrictAllow = string.Empty;
        public string strDistrictNotAllow = string.Empty;
        /// <summary>
        /// Each entry is one string; a version without such entries keeps the empty list.
        /// </summary>
        public List<string> strExecuteList = new List<string>();     // 安装命令
        public List<string> strHttpResources = new List<string>();   // 更新包地址
        public List<int> nLimitPartners = new List<int>();
        public List<int> nAllowPartners = new List<int>();
    }

    /// <summary>
    /// The client download address the version list names.
    /// </summary>
    public class REMOTE_DOWNLOAD
    {
        /// <summary>
        /// Both fields start empty, so a list with no download entry leaves an empty address.
        /// </summary>
        public string szID = string.Empty;
        public string szUrl = string.Empty;
    }

    /// <summary>
    /// One project of the update scheme.
    /// </summary>
    public class UPDATE_PROJECT
    {
        public string strName = string.Empty;
        public string strAlias = string.Empty;
        public string strShowName = string.Empty;
        public string strRemoteUrl = string.Empty;      // 版本列表地址
        public string strBackupUrl = string.Empty;      // 备用版本列表地址
        public string strTorrentFile = string.Empty;
        public string strTempDir = string.Empty;        // 下载目录
        public string strBannerUrl = string.Empty;
        public string strVersionInfo = string.Empty;
        public string strDistrictAllow = string.Empty;
        public string strDistrictLimit = string.Empty;
        /// <summary>
        /// The three version numbers start at 0 until the scheme or the engine sets them.
        /// </summary>
        public int nLocalVersion;
        public int nVerifiedVersion;
        public int nNeedCheckVersion;
        public List<string> strExecuteList = new List<string>();     // 回调命令
    }
}
