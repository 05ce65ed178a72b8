/*
 * Wraps one asynchronous TCP client socket. Connect resolves the host and starts BeginConnect. The
 * socket callbacks OnConnectResult, OnSendData and OnRecvData report results by pushing records
 * into a CNetInfoList instead of calling the handler directly. Incoming bytes build up in a 64 KB
 * buffer; when packing is on, the packer splits them into frames, and otherwise each read is
 * delivered whole. The owner calls Dispatch regularly, which hands the queued events, send
 * completions and messages to the IConnectionEventHandler on the calling thread. Create must run
 * before Connect, and Release returns the slot to the manager.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Diagnostics;

namespace calrivio
{
    class CConnection : IConnection
    {
        /// <summary>
        /// Received chunks larger than this are dropped when packing is off; framed mode does not
        /// use this limit.
        /// </summary>
        public const int MAX_NET_PACKAGE_SIZE =  16384;//16K

        //连接管理器分配的ID
        sbyte m_nManagerID;
        /// <summary>
        /// Slot index in the owning CConnectionManager. It is -1 until assigned and after Release,
        /// and the manager rewrites it when it compacts its array.
        /// </summary>
        public sbyte ManagerID
        {
            get
            {
                return m_nManagerID;
            }
            set
            {
                m_nManagerID = value;
            }
        }

        //消息队列
        CNetInfoList m_InfoList;

        //连接套接字
        Socket m_Socket;

        //连接情况标记
        bool m_bIsConnecting;
        /// <summary>
        /// Set true only after the first receive has started. Close sets it false, as does any
        /// callback that sees a failure or the peer closing.
        /// </summary>
        bool m_bConnected;

        //通知上层的接口
        IConnectionEventHandler m_pEventHandler;

        //宿主
        CConnectionManager m_pManager;

        //收包缓冲和指针
        byte[] m_RecvData;
        /// <summary>
        /// Count of bytes at the start of m_RecvData kept from earlier reads as an incomplete
        /// frame; each BeginReceive writes after them.
        /// </summary>
        int m_nDataCurLen;
        /// <summary>
        /// When true, every read goes through m_pPack framing; Create sets it.
        /// </summary>
        bool m_bPack;

        //分包
        SimplePacker m_pPack;

        /// <summary>
        /// Created once in the constructor and reused for every Begin call.
        /// </summary>
        System.AsyncCallback connectCallBack;
        System.AsyncCallback recvCallBack;
        System.AsyncCallback sendCallBack;

        public CConnection()
        {
            m_bIsConnecting = false;
            m_bConnected = false;
            m_pEventHandler = null;
            m_pManager = null;

            // Size equals SimplePacker.MAX_NET_BUFFER, the largest total the packer accepts.
            m_RecvData = new byte[65536];
            m_nDataCurLen = 0;

            m_nManagerID = -1;

            m_InfoList = new CNetInfoList();

            m_pPack = new LZOExPacker();


            connectCallBack = new AsyncCallback(OnConnectResult);
            sendCallBack = new AsyncCallback(OnSendData);
            recvCallBack = new AsyncCallback(OnRecvData);
          
        }

        /// <summary>
        /// Only stores its arguments and always returns true. It must run before Connect, because
        /// the callbacks check m_pEventHandler and Release uses m_pManager.
        /// </summary>
        public bool Create(IConnectionEventHandler pEventHandler, CConnectionManager pManager, bool bPack = true)
        {
            m_pEventHandler = pEventHandler;
            m_pManager = pManager;
            m_bPack = bPack;

            return true;
        }

        public bool Connect(string strIP, int nPort)
        {
            // A second Connect while one is pending or established does nothing and reports
            // success.
            if (m_bIsConnecting || m_bConnected)
            {
                return true;
            }

            // Drops any socket left from an earlier session before building a new one.
            if (m_Socket != null)
            {
                Close();
            }

            IPEndPoint iep = null;
            //IPv4or6
            IPAddress ipAddress = null;
            // A literal IPv4 or IPv6 address is used directly. Anything else goes through DNS and
            // the first returned address is taken; resolution failures are only logged, so iep
            // stays null.
            if (IPAddress.TryParse(strIP, out ipAddress))
            {
                iep = new IPEndPoint(ipAddress, nPort);
            }            
            else
            {
                try
                {
                    IPAddress[] hostAddrs = Dns.GetHostAddresses(strIP);
                    if (hostAddrs.Length > 0)
                    {
                        iep = new IPEndPoint(hostAddrs[0], nPort);
                    }
                    else
                    {
                        TRACE.ErrorLn("CConnection::Connect  解析域名失败，解析地址个数为0,strIP =" + strIP);
                    }
                }
                catch (Exception ex)
                {
                    TRACE.ErrorLn("CConnection::Connect  解析域名出异常 strIP =" + strIP + ", ex=" + ex.Message);
                }              
            }

            if (iep == null)
            {
                return false;
            }

            Socket socket = null;
            // The socket family must match the endpoint; any family other than IPv4 or IPv6 is
            // rejected.
            switch (iep.AddressFamily)
            {
                case AddressFamily.InterNetworkV6:
                    TRACE.TraceLn("CConnection::Connect IPV6 Socket =" + iep.ToString());
                    socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.Tcp);
                    break;
                case AddressFamily.InterNetwork:
                    TRACE.TraceLn("CConnection::Connect IPV4 Socket =" + iep.ToString());
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    break;
                default:
                    TRACE.ErrorLn("CConnection::Connect 解析域名失败,不是IPv4,IPv6,strIP =" + strIP + ",IPEndPoint=" + iep.ToString());
                    return false;
            }

            try
            {
                // Set before BeginConnect, so a callback that completes at once clears the flag
                // after it was set rather than before.
                m_bIsConnecting = true;
                // The new socket travels as the async state and becomes m_Socket only in
                // OnConnectResult.
                socket.BeginConnect(iep, connectCallBack, socket);

            }
            catch (Exception ex)
            {
                TRACE.ErrorLn("CConnection::Connect catch a exception ex=" + ex.Message);
                m_bIsConnecting = false;
                socket.Close();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Starts an async send of the first length bytes of data. True means only that the send
        /// started; the byte count arrives later through OnSendFinish during Dispatch.
        /// </summary>
        public bool SendData(byte[] data, ushort length)
        {
            if (!m_bConnected)
            {
                return false;
            }
            try
            {
                m_Socket.BeginSend(data, 0, length, SocketFlags.None, sendCallBack, m_Socket);
            }
            catch (Exception ex)
            {
                TRACE.ErrorLn("CConnection::SendData catch a exception ex=" + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delegates to the packer, which writes framed packets into sendStream and returns the
        /// number of bytes written; returns 0 when there is no packer.
        /// </summary>
        public int PackData(ref List<CPacketSend> sendList, ref MemoryStream sendStream, ref List<CPacketSend> sendingPacket)
        {
            if (m_pPack != null)
            {
                return m_pPack.Pack(ref sendList, ref sendStream, ref sendingPacket);
            }
            return 0;
        }

        /// <summary>
        /// Each call delivers queued connect, close and error events first, then send completions,
        /// then up to 128 received messages. It returns the state after delivery, so a final close
        /// or error event is still handed out on the call that returns false.
        /// </summary>
        public bool Dispatch()
        {
            m_InfoList.PopEvent(this, m_pEventHandler);
            m_InfoList.PopSend(this, m_pEventHandler);
            m_InfoList.PopRecv(this, m_pEventHandler);
            if (!m_bConnected)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the socket, then asks the manager to drop this slot, which may move another
        /// connection into it, then clears state. The queue becomes null, so Dispatch must not be
        /// called afterwards.
        /// </summary>
        public void Release()
        {
            Close();
            m_pManager.DelConnection((byte)m_nManagerID);
           
            m_bIsConnecting = false;
            m_pEventHandler = null;

            m_RecvData = null;
            m_nDataCurLen = 0;

            m_nManagerID = -1;
            m_pManager = null;

            m_InfoList = null;
        }

        /// <summary>
        /// Any exception from Shutdown or Close is swallowed, including when m_Socket is null, so
        /// Close can be called in any state.
        /// </summary>
        public void Close()
        {
            try
            {
                m_Socket.Shutdown(SocketShutdown.Both);
                m_Socket.Close();
            }
            catch
            {
            }
            m_Socket = null;
            m_bConnected = false;
        }

        //得到连接情况
        public bool IsConnected()
        {
            return m_bConnected;
        }

        //设置回调接口
        public void SetEventHandler(IConnectionEventHandler pHandler)
        {
            m_pEventHandler = pHandler;
        }

        #region 异步操作结果回调
        /// <summary>
        /// Runs when the connect attempt finishes, successful or not, possibly on a thread other
        /// than the caller's.
        /// </summary>
        void OnConnectResult(IAsyncResult iar)
        {
            m_bIsConnecting = false;

            m_Socket = (Socket)iar.AsyncState;
            if (m_Socket == null)
            {
                TRACE.ErrorLn("OnConnectResult m_Socket == null");
                return;
            }
            try
            {
                // EndConnect throws SocketException when the connect failed, which moves control
                // to the catch below.
                m_Socket.EndConnect(iar);

                m_Socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, true);

                if (null != m_pEventHandler)
                {
                    // Events are queued only when a handler is set.
                    m_InfoList.Push(EMNetInfo_Type.EMNetInfo_Connected);
                }

                // Starts the first receive, filling from m_nDataCurLen to the buffer end.
                // m_bConnected becomes true only if this call does not throw.
                m_Socket.BeginReceive(m_RecvData, m_nDataCurLen, m_RecvData.Length - m_nDataCurLen, SocketFlags.None, recvCallBack, m_Socket);
                m_bConnected = true;
            }
            catch (SocketException se)
            {
                TRACE.ErrorLn("CConnection::OnConnectResult catch a exception " + se.Message);
                if (null != m_pEventHandler)
                {
                    m_InfoList.Push(EMNetErrorCode.NetErrorCode_ConnectError, se.Message);
                }
                else
                {
                    TRACE.ErrorLn("CConnection::OnConnectResult 未处理的异常");
                }
                m_bConnected = false;
            }
        }

        /// <summary>
        /// Queues the byte count EndSend reports, for OnSendFinish. Any failure marks the
        /// connection down, but an error event is queued only for a SocketException with a handler
        /// set.
        /// </summary>
        void OnSendData(IAsyncResult iar)
        {
            try
            {
                Socket t = (Socket)iar.AsyncState;
                int ret = t.EndSend(iar);
                m_InfoList.PushSendFinishData(ret);
            }
            catch (SocketException se)
            {
                TRACE.ErrorLn("CConnection::OnSendData catch a exception " + se.Message);
                if (null != m_pEventHandler)
                {
                    m_InfoList.Push(EMNetErrorCode.NetErrorCode_Send, se.Message);
                }
                m_bConnected = false;
            }
            catch (Exception ex)
            {
                TRACE.ErrorLn("CConnection::OnSendData catch a exception " + ex.Message);
                m_bConnected = false;
            }
        }

        void OnRecvData(IAsyncResult iar)
        {
            try
            {
                Socket t = (Socket)iar.AsyncState;
                int len = t.EndReceive(iar);
                // A zero-length read means the peer closed the stream. No further receive is
                // started, so the receive chain ends here.
                if (0 == len)
                {
                    m_bConnected = false;
                    if (null != m_pEventHandler)
                    {
                        m_InfoList.Push(EMNetInfo_Type.EMNetInfo_Close);
                    }
                    return;
                }
                if (m_bPack)
                {
                    if (null != m_pEventHandler)
                    {
                        // The packer returns how many leftover bytes it moved to the front of
                        // m_RecvData. Without a handler, frames are still parsed, but a null list
                        // discards them.
                        m_nDataCurLen = m_pPack.UnPack(ref m_RecvData, len, m_InfoList);
                    }
                    else
                    {
                        m_nDataCurLen = m_pPack.UnPack(ref m_RecvData, len, null);
                    }
                }
                else
                {
                    //超过了最大包长度，抛弃该包
                    if (len <= CConnection.MAX_NET_PACKAGE_SIZE)
                    {
                        // Copies out only the bytes read, because the next receive reuses
                        // m_RecvData. In this mode m_nDataCurLen stays unchanged, so each read
                        // starts at the same offset.
                        byte[] dst = new byte[len];
                        Array.Copy(m_RecvData, dst, len);
                        m_InfoList.PushRecvData(dst);
                    }
                }
                // Chains the next read after any kept partial frame; for example, with 3 leftover
                // bytes the read fills m_RecvData[3..65535].
                m_Socket.BeginReceive(m_RecvData, m_nDataCurLen, m_RecvData.Length - m_nDataCurLen, SocketFlags.None, recvCallBack, m_Socket);
            }
            catch (SocketException se)
            {
                TRACE.WarningLn("CConnection::OnRecvData catch a exception " + se.Message);
                if (null != m_pEventHandler)
                {
                    m_InfoList.Push(EMNetErrorCode.NetErrorCode_Recv, se.Message);
                }
                m_bConnected = false;
            }
            catch (Exception ex)
            {
                TRACE.WarningLn("CConnection::OnRecvData catch a exception " + ex.Message);
                m_bConnected = false;
            }
        }


        #endregion
  
        /// <summary>
        /// Makes the next receive write from the start of the buffer.
        /// </summary>
        void ResetRecvBuff()
        {
            m_nDataCurLen = 0;
        }
    }
}
