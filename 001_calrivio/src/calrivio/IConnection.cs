using System.Collections.Generic;
using System.IO;

namespace calrivio
{
    /// <summary>
    /// Error codes that a connection reports through IConnectionEventHandler.OnError.
    /// </summary>
    public enum EMNetErrorCode
    {
        NetErrorCode_None,
        NetErrorCode_ConnectError,
        NetErrorCode_Send,
        NetErrorCode_Recv,
    }

    /// <summary>
    /// Kinds of the entries that CNetInfoList queues for the caller's thread.
    /// </summary>
    public enum EMNetInfo_Type
    {
        EMNetInfo_Connected,
        EMNetInfo_Close,
        EMNetInfo_Error,
        EMNetInfo_RecvData,
        EMNetInfo_SendData,
    }

    /// <summary>
    /// Receives a connection's events, sent and received packets on the thread that calls
    /// IConnectionManager.DispatchNetwork.
    /// </summary>
    public interface IConnectionEventHandler
    {
        void OnConnected(IConnection conn);
        void OnClose(IConnection conn);
        void OnError(IConnection conn, EMNetErrorCode error, string strErr);
        void OnRecv(IConnection conn, byte[] data);
        void OnSendFinish(IConnection conn, int nLen);
        void SetLastRecvTime(int nTick);
    }

    /// <summary>
    /// A TCP connection to a game server, as the caller sees it.
    /// </summary>
    public interface IConnection
    {
        bool Connect(string strIP, int nPort);
        bool SendData(byte[] data, ushort length);
        /// <summary>
        /// Frames the packets of sendList into sendStream and returns the byte count written.
        /// </summary>
        int PackData(ref List<CPacketSend> sendList, ref MemoryStream sendStream, ref List<CPacketSend> sendingPacket);
        bool Dispatch();
        void Release();
        void Close();
        bool IsConnected();
        void SetEventHandler(IConnectionEventHandler pHandler);
    }

    /// <summary>
    /// Makes connections and hands their queued events to their handlers each frame.
    /// </summary>
    public interface IConnectionManager
    {
        IConnection NewConnection(IConnectionEventHandler eventHandler, bool bPack = true);
        void DelConnection(byte nID);
        void DispatchNetwork();
    }
}
