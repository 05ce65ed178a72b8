namespace calrivio
{
    /// <summary>
    /// Event ids the update engine fires on its event engine for the host.
    /// </summary>
    public static class GameEvent
    {
        public const ushort EVENT_ID_MSG_BOX = 1;       // 消息框, srcType 26
    }

    public static class Const_N
    {
        public const ushort CUSTOM_EVENT = 4;           // 自定义事件, srcType EM_CUSTOM_EVENT_SUB
    }

    public enum EM_CUSTOM_EVENT_SUB
    {
        SE_NetState = 0,
    }

    public enum EM_UpdateClient
    {
        UPDATE_CLIENT_MSG_BOX = 2,          // 更新确认框的事件
        UPDATE_CLIENT_SHOW_MSG_BOX = 26,    // 显示消息框
    }

    public enum EMEventUpdateEngine
    {
        ID = GameEvent.EVENT_ID_MSG_BOX,
        EXECUTOR_DIP_MESSAGEBOX = (int)EM_UpdateClient.UPDATE_CLIENT_SHOW_MSG_BOX,
    }

    /// <summary>
    /// The client's install type (Update/SetupType in update.ini); the same values as
    /// Common.SETUP_TYPE.
    /// </summary>
    public enum EMSetupType
    {
        FULL = 0,
        RECOMMEND = 1,
        AUTO = 3,
    }
}
