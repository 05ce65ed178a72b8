/*
 * Carries network results from socket callback threads to the thread that calls Dispatch. Each
 * CNetInfo records one event, received message or send completion. The push methods sort records
 * into three queues, each guarded by its own lock, and the Pop methods drain them into an
 * IConnectionEventHandler. Handler calls run while the matching lock is held, so another thread
 * pushing onto that queue waits until the handler returns.
 */
using System;
using System.Collections.Generic;
namespace calrivio
{
    class CNetInfo
    {
        public EMNetInfo_Type type;
        public byte[] data;
        public int nLen;
        public EMNetErrorCode error;
        public string strErr;
        /// <summary>
        /// Tick taken from Api.GetTickCount when the record is created, that is, when it was
        /// queued; PopRecv passes it to SetLastRecvTime.
        /// </summary>
        public int nRecvTick;

        public CNetInfo() 
        {
            nRecvTick = Api.GetTickCount();
        }
    }


    //消息队列及其操作
    public class CNetInfoList
    {

        /// <summary>
        /// Cap on received messages handed out per PopRecv call.
        /// </summary>
        const byte MAX_POP_COUNT = 128;
        Queue<CNetInfo> m_recvQueue;
        Queue<CNetInfo> m_eventQueue;
        Queue<CNetInfo> m_sendQueue;

        object m_recvLock;
        object m_eventLock;
        object m_sendLock;


        public CNetInfoList()
        {
            m_recvQueue = new Queue<CNetInfo>();
            m_eventQueue = new Queue<CNetInfo>();
            m_sendQueue = new Queue<CNetInfo>();

            m_recvLock = new object();
            m_eventLock = new object();
            m_sendLock = new object();
        }

        /// <summary>
        /// Queues a send completion that carries the byte count EndSend returned.
        /// </summary>
        public void PushSendFinishData(int nLen)
        {
            CNetInfo info = new CNetInfo();
            info.type = EMNetInfo_Type.EMNetInfo_SendData;
            info.nLen = nLen;
            info.error = EMNetErrorCode.NetErrorCode_None;
            lock (m_sendLock)
            {
                m_sendQueue.Enqueue(info);
            }
        }

        /// <summary>
        /// The array is stored as given, not copied, so the caller must not reuse it.
        /// </summary>
        public void PushRecvData(byte[] data)
        {
            CNetInfo info = new CNetInfo();
            info.type = EMNetInfo_Type.EMNetInfo_RecvData;
            info.data = data;
            info.error = EMNetErrorCode.NetErrorCode_None;
            lock (m_recvLock)
            {
                m_recvQueue.Enqueue(info);
            }
        }

        /// <summary>
        /// Error records always go to the event queue, with optional text.
        /// </summary>
        public void Push(EMNetErrorCode error, string strErr = null)
        {
            CNetInfo info = new CNetInfo();
            info.type = EMNetInfo_Type.EMNetInfo_Error;
            info.data = null;
            info.error = error;
            info.strErr = strErr;
            lock (m_eventLock)
            {
                m_eventQueue.Enqueue(info);
            }
        }

        /// <summary>
        /// Routes records by type: RecvData and SendData records go to their own queues with no
        /// payload, and every other type goes to the event queue.
        /// </summary>
        public void Push(EMNetInfo_Type type)
        {
            CNetInfo info = new CNetInfo();
            info.type = type;
            info.data = null;
            info.error = EMNetErrorCode.NetErrorCode_None;
            switch (type)
            {
                case EMNetInfo_Type.EMNetInfo_RecvData:
                    lock (m_recvLock)
                    {
                        m_recvQueue.Enqueue(info);
                    }
                    break;
                case EMNetInfo_Type.EMNetInfo_SendData:
                    lock (m_sendLock)
                    {
                        m_sendQueue.Enqueue(info);
                    }
                    break;
                default:
                    lock (m_eventLock)
                    {
                        m_eventQueue.Enqueue(info);
                    }
                    break;
            }
        }

        public void PopSend(IConnection conn, IConnectionEventHandler eventHandler)
        {
            lock (m_sendLock)
            {
                // The count is read once, so anything a handler pushes during the loop waits for
                // the next call.
                int nCount = m_sendQueue.Count;
                for (int i = 0; i < nCount; i++)
                {
                    CNetInfo info = m_sendQueue.Dequeue();
                    eventHandler.OnSendFinish(conn, info.nLen);
                }
            }
        }

        public void PopEvent(IConnection conn, IConnectionEventHandler eventHandler)
        {
            lock (m_eventLock)
            {
                int count = m_eventQueue.Count;
                for (int i = 0; i < count; i++)
                {
                    CNetInfo info = m_eventQueue.Dequeue();
                    // Only Error, Close and Connected are acted on; any other type in this queue
                    // is dequeued and dropped.
                    switch (info.type)
                    {
                        case EMNetInfo_Type.EMNetInfo_Error:
                            {
                                eventHandler.OnError(conn, info.error, info.strErr);
                            }
                            break;
                        case EMNetInfo_Type.EMNetInfo_Close:
                            {
                                eventHandler.OnClose(conn);
                            }
                            break;
                        case EMNetInfo_Type.EMNetInfo_Connected:
                            {
                                eventHandler.OnConnected(conn);
                            }
                            break;
                    }
                }
            }
        }

        public void PopRecv(IConnection conn, IConnectionEventHandler eventHandler)
        {
            lock (m_recvLock)
            {
                int count = m_recvQueue.Count;
                if (count <= 0)
                {
                    return;
                }
                if (count > MAX_POP_COUNT)
                {
                    count = MAX_POP_COUNT;
                }
                int start = Environment.TickCount;
                for (int i = 0; i < count; i++)
                {
                    CNetInfo info = m_recvQueue.Dequeue();
                    eventHandler.OnRecv(conn, info.data);
                    eventHandler.SetLastRecvTime(info.nRecvTick);
                    // Also stops once more than 20 ms of Environment.TickCount have passed since
                    // the loop started, leaving the rest queued. For example, 300 waiting messages
                    // need at least three calls.
                    if ((Environment.TickCount - start) > 20)
                    {
                        break;
                    }
                }
            }
        }
    }

}
