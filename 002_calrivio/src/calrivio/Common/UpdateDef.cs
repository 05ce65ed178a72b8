/*
 * Holds only compile-time constants and no behaviour: the markers that command lines carry, the
 * element and attribute names used to walk the parsed scheme and version-list XML, and the
 * player-facing texts. As const values they are copied into each caller at compile time, so
 * changing one means rebuilding everything that uses it. XML names and XMLNode table keys are both
 * case-sensitive, so each name must match the file's spelling exactly.
 */
namespace calrivio.Common
{
    /// <summary>
    /// Names and texts of the update engine: the scheme variables substituted in command lines,
    /// the element and attribute names of the scheme and version-list XML, the messages shown to
    /// the player and the default addresses.
    /// </summary>
    public static class UpdateDef
    {
        // 升级方案文件名(不带.xml)
        public const string UPDATE_SCHEME_FILE = "UpdateScheme";

        // 默认地址: empty, so only the settings (GameIni AndroidUpdateScheme, the
        // Loginservice_entry/Loginbackup_entry/Loginserver_list preferences) name a server
        public const string ANDROID_UPDATE_SCHEME_FILE_SER = "";
        public const string INIT_URL_ANDROID_SERVICEENTRY = "";
        public const string INIT_URL_ANDROID_BACKUPENTRY = "";
        public const string INIT_URL_SERVERLIST = "";

        // 方案变量, replaced in command lines
        public const string SCHEME_UPDATE_DIR = "%UPDATE_DIR%";
        /// <summary>
        /// Each marker, like "%UPDATE_DIR%", is the full token with both '%' signs included, so it
        /// is the exact text to look for in a command line.
        /// </summary>
        public const string SCHEME_CALLBACK_DIR = "%CALLBACK_DIR%";
        public const string SCHEME_CALLBACK_CMD = "%CALLBACK_CMD%";
        public const string SCHEME_DOWNLOAD_DIR = "%DOWNLOAD_DIR%";
        public const string SCHEME_FILE_NAME = "%FILE_NAME%";
        public const string SCHEME_MODULE_NAME = "%MODULE_NAME%";
        public const string SCHEME_WINDOW_DIR = "%WINDOW_DIR%";
        public const string SCHEME_SYSTEM_DIR = "%SYSTEM_DIR%";

        // 升级方案节点
        public const string UPDATE_ROOT_NAME = "scheme";
        public const string UPDATE_PROJECT_NAME = "project";
        public const string UPDATE_ATTR_NAME = "name";
        public const string UPDATE_ATTR_ALIAS = "alias";
        public const string UPDATE_ATTR_SHOWNAME = "show_name";
        public const string UPDATE_ATTR_REMOTEVER = "remote_version";
        public const string UPDATE_ATTR_BACKUPURL = "backup_url";
        public const string UPDATE_ATTR_LOCALVER = "local_version";
        public const string UPDATE_ATTR_VERIFIEDVER = "verified_version";
        public const string UPDATE_ATTR_TEMPDIR = "temp_dir";
        public const string UPDATE_ATTR_BANNER = "banner";
        public const string UPDATE_ATTR_VERSIONINFO = "versioninfo";
        public const string UPDATE_ATTR_DISTRICT_ALLOW = "district_allow";
        public const string UPDATE_ATTR_DISTRICT_LIMIT = "district_limit";
        public const string UPDATE_ATTR_CALLBACK = "callback";
        public const string UPDATE_ATTR_COMMAND = "command";
        /// <summary>
        /// Shares its text with UPDATE_NODE_TORRENT, as UPDATE_ATTR_DISTRICT_LIMIT does with
        /// UPDATE_NODE_DISTRICT_LIMIT. In an XMLNode path only the '@' prefix tells the attribute
        /// from the element.
        /// </summary>
        public const string UPDATE_ATTR_TORRENT = "torrent";
        public const string UPDATE_ATTR_URL = "url";
        /// <summary>
        /// "ver" is the short attribute name, distinct from the "version" element at
        /// UPDATE_NODE_VERSION.
        /// </summary>
        public const string UPDATE_ATTR_VERSION = "ver";
        public const string UPDATE_ATTR_DIR = "dir";
        public const string UPDATE_ATTR_VALUE = "value";
        /// <summary>
        /// Every attribute value is stored as a string. For a number like this,
        /// GetXmlChildAttributeInt trims and parses it, and leaves the target as it was on text
        /// such as "12kb".
        /// </summary>
        public const string UPDATE_ATTR_SIZE = "size";
        public const string UPDATE_ATTR_PATCH = "patch";
        public const string UPDATE_ATTR_PARTNER_ID = "partner_id";
        public const string UPDATE_ATTR_ALLOW = "allow";
        public const string UPDATE_ATTR_NOT_ALLOW = "not_allow";
        public const string UPDATE_ATTR_ROLL_BACK = "roll_back";
        public const string UPDATE_ATTR_CHANGE_VER = "change_ver";
        /// <summary>
        /// The version list gives this as a SETUP_TYPE number: 0, 1 or 3.
        /// </summary>
        public const string UPDATE_ATTR_SETUP_TYPE = "setup_type";

        // 版本列表节点
        public const string UPDATE_NODE_VERSION = "version";
        /// <summary>
        /// Several elements of one name sit in one XMLNodeList, so a path picks one by its index
        /// after the name, as "execute&gt;0" and then "execute&gt;1".
        /// </summary>
        public const string UPDATE_NODE_METHOD = "method";
        public const string UPDATE_NODE_TORRENT = "torrent";
        public const string UPDATE_NODE_FILE_HASH = "file_hash";
        public const string UPDATE_NODE_BLOCK_HASH = "block_hash";
        public const string UPDATE_NODE_FILE_SIZE = "file_size";
        public const string UPDATE_NODE_EXECUTE = "execute";
        public const string UPDATE_NODE_HTTPRES = "httpres";
        public const string UPDATE_NODE_PARTNER_LIMIT = "partner_limit";
        public const string UPDATE_NODE_PARTNER_ALLOW = "partner_allow";
        public const string UPDATE_NODE_DISTRICT_LIMIT = "district_limit";
        public const string UPDATE_NODE_DOWNLOAD = "download";
        public const string UPDATE_NODE_MID = "mid";
        public const string UPDATE_NODE_BLOCK = "block";
        public const string UPDATE_NODE_QQ = "qq";
        public const string UPDATE_NODE_BILLBOARD = "billboard";
        public const string UPDATE_NODE_SUBSCRIBE = "subscribe";
        public const string UPDATE_NODE_MICRODOWNLOAD = "microdownload";
        public const string UPDATE_NODE_IOS12PLAY = "ios12play";
        /// <summary>
        /// Because XMLNode looks names up as whole keys, "progressbar" never matches a
        /// "progressbarclientver" element.
        /// </summary>
        public const string UPDATE_NODE_PROGRESSBAR = "progressbar";
        public const string UPDATE_NODE_PROGRESSBARCLIENTVER = "progressbarclientver";
        public const string UPDATE_NODE_NEEDFORCEUPDATE = "needforceupdate";
        public const string UPDATE_NODE_MINIPACK = "minipack";

        // 提示信息
        public const string UPDATE_MSG_INIT_INSTALL = "正在初始化客户端,请稍候...";
        /// <summary>
        /// Fixed texts shown to the player. None carries a format placeholder except the download
        /// and install errors below.
        /// </summary>
        public const string UPDATE_MSG_READ_SCHEME_FAILED = "读取升级方案失败!";
        public const string UPDATE_MSG_CHECK_VERSION_START = "正在获取最新版本信息...";
        public const string UPDATE_MSG_CHECK_VERSION_SUCCESS = "获取版本信息成功";
        public const string UPDATE_MSG_CHECK_VERSION_FAILED = "获取版本信息失败,请检查网络连接!";
        public const string UPDATE_MSG_CHECK_NEW_LIST = "正在检查新版本...";
        public const string UPDATE_MSG_NO_NEW_VERSION = "已是最新版本";
        public const string UPDATE_MSG_HTTP_REDIRECT = "服务器地址已转移,正在重新连接...";
        public const string UPDATE_MSG_DOWNLOAD_TORRENT = "正在下载种子文件...";
        public const string UPDATE_MSG_DOWNLOAD_FILES = "正在下载更新文件...";
        /// <summary>
        /// The {0} placeholder is a composite format item. A literal brace added here would need
        /// doubling to "{{" when the text goes through string.Format.
        /// </summary>
        public const string UPDATE_MSG_DOWNLOAD_ERROR = "下载更新文件失败{0}";
        public const string UPDATE_MSG_EXECUTE_UPDATE = "正在安装更新...";
        public const string UPDATE_MSG_EXECUTE_ERROR = "安装更新失败:{0}";
        public const string UPDATE_MSG_VERIFY_VERSION_START = "正在验证版本...";
        public const string UPDATE_MSG_VERIFY_VERSION_SUCCESS = "版本验证成功";
        public const string UPDATE_MSG_VERIFY_VERSION_FAILED = "版本验证失败";
        public const string UPDATE_MSG_VALIDITY_ERROR = "资源校验失败,请重新启动游戏!";
        public const string UPDATE_MSG_READBUILTINASSET_ERROR = "读取内置资源列表失败!";
        public const string UPDATE_MSG_CALLBACK_APPLICATION = "更新完成,正在启动游戏...";
        public const string UPDATE_MSG_FAILED = "更新失败!";
    }
}
