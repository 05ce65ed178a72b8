namespace calrivio.Common
{
    /// <summary>
    /// The update engine as the host holds it, and as the download engine reads it when one runs
    /// (registered with Api.SetUpdateEngine); without one, the download engine's timers go on the
    /// caller's Singleton&lt;CTimerManager&gt; (see Help_Update.GetTimerAxis).
    /// </summary>
    public interface IUpdateEngine
    {
        CTimerManager GetTimerAxis();
        REMOTE_VERSION GetRemoteVersion();
        int GetLastError();
    }

    /// <summary>
    /// One step of the update engine's queue: Run starts it, and the step calls NextFlow on the
    /// engine when the next one may run.
    /// </summary>
    public interface IUpdateFlow
    {
        bool CanExit();
        bool Run();
        void Release();
        void SetFlag(EMUpateFlowFlag flag, bool bState);
        bool GetFlag(EMUpateFlowFlag flag);
    }

    public enum EMUpateFlowFlag
    {
        None = 0,
        Net,                // 只取版本信息
        CHECK_URLVERSION,   // 检查版本地址
        conUpdateFile,      // 确认更新文件
    }

    /// <summary>
    /// Which scheme the engine runs: the game's own update or a block download; each pair of
    /// names is one value.
    /// </summary>
    public enum EMUpdateSchemeType
    {
        UST_EAM_NONE = 0,
        UST_EAM_INTERNAL = 1,
        UST_EAM_EXTERNAL = 2,
        IS_UPDATE = UST_EAM_INTERNAL,
        BLOCK_DOWNLOAD = UST_EAM_EXTERNAL,
    }

    /// <summary>
    /// The client's install type as the version list's setup_type names it; Type_SetupAll lets
    /// the minipack setting choose.
    /// </summary>
    public enum SETUP_TYPE
    {
        Type_MinPatch = 0,  // 完整客户端: 最小更新
        Type_Patch = 1,     // 分包客户端: 部分更新
        Type_SetupAll = 3,  // 按客户端类型
    }

    /// <summary>
    /// What installing does with an entry of a package.
    /// </summary>
    public enum EM_DLST_SETUP_TYPE
    {
        EM_DLST_SETUP_TYPE_EXTRACT = 0,
        EM_DLST_SETUP_TYPE_DELETE,
        EM_DLST_SETUP_TYPE_MARK,
    }

    public enum EMMessageType : byte
    {
        EMMessageType_Link = 0,
        EMMessageType_ReStart,
        conMsgTypeYesNo,
        conMsgTypeOk,
        NEW_OLD_SWITCH,
        ErrorDestroyInstall,
    }

    /// <summary>
    /// A message box the engine asks the host to show; the context of its message-box events.
    /// </summary>
    public class SUpdateMessage
    {
        public EMMessageType Type;
        public string szMessage = string.Empty;
        public string szUrl = string.Empty;
        public bool bQuit;
        public bool bLoc;
    }

    public interface IVersionVerifyHandler
    {
        void onVersionMatch(int nVersion);
        void onVersionNotMatch(int nVersion, string szErrInfo);
        void onVersionMatchFailed(int nVersion, string szErrInfo);
    }

    public interface IVersionVerify
    {
        void VerifyVersion(int nVersion, string szVersionInfoURL, IVersionVerifyHandler pHandler);
        void CancelVerify(IVersionVerifyHandler pHandler);
        string GetErrorMessage();
        void Release();
    }

    public struct VERSION_VERIFY_DATA
    {
        public string strVersionInfoURL;
        public IVersionVerifyHandler pHandler;
        public int nVersion;
    }

    public enum DGlobalErrorCode
    {
        ERR_NONE = 0,
        ERR_DOWNLOAD_FAILED,
    }

    /// <summary>
    /// Receives the outcome of a micro-client file request.
    /// </summary>
    public interface IMicroClientRequestHandler
    {
        void OnFileRequestSuccess(string filePath, object userData);
        void OnFileRequestFailed(string filePath, DGlobalErrorCode errorCode, object userData);
    }
}
