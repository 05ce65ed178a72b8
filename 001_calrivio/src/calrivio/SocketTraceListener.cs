/*
 * Sends log lines over a TCP connection one at a time, each as a frame of a 16-bit length, a level
 * byte and UTF-8 text. onTrace filters by level and queues the line, then StartSend begins an
 * asynchronous send unless one is already in flight. The completion callback clears the busy flag
 * and starts the next queued line, so the queue drains by chaining. A Mutex guards the busy flag
 * and a lock guards the queue, because completions arrive on another thread.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;

namespace calrivio
{
    public class SocketTraceListener : TraceListener
    {
		/// <summary>
		/// The arguments replace the field defaults before create is called.
		/// </summary>
		public SocketTraceListener(string IP, ushort port)
        {
            m_strIp = IP;
            m_nPort = port;
            m_sendQuene = new Queue<LogInfo>();
            m_sendFlagLock = new Mutex();
        }

        public bool create(EMTraceLevel nLevel)
        {
            m_nLevel = nLevel;
            m_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // A failed connection is ignored and create still returns true; onTrace then drops
            // every line while the socket is not connected.
            try
            {
                IPAddress pAddress = IPAddress.Parse(m_strIp);
                m_clientSocket.Connect(new IPEndPoint(pAddress, m_nPort));
            }
            catch
            {

            }

            return true;
        }

        public override void Close()
        {
            if (m_clientSocket != null)
            {
                m_clientSocket.Close();
                m_clientSocket = null;
            }
        }

        public override void onTrace(DateTime time, string msg, EMTraceLevel level)
        {
            // Lines below m_nLevel are dropped; with level Info, a Trace line never reaches the
            // queue.
            if ((int)level < (int)(m_nLevel))
                return;
            if (!(m_clientSocket.Connected))
                return;
            // The result looks like 14:05.09, then a space and the message.
            string putin = time.ToString("HH:mm.ss") + " " + msg;

            LogInfo newLogInfo;
            newLogInfo.level = level;
            newLogInfo.text = putin;
            MsgEnqueue(newLogInfo);

            StartSend();
        }

        //发送消息
        private void StartSend()
        {
            if (!(m_clientSocket.Connected)) return;

            if (IsSendingMsg())
                return;
            // The count is checked first, so the empty default that MsgDequene returns is not
            // sent.
            if (GetMsgEnqueueCount() == 0)
                return;

            LogInfo logInfo = MsgDequene();
            byte[] byteLogInfo = System.Text.Encoding.UTF8.GetBytes(logInfo.text);
            SendLogMsg(byteLogInfo, byteLogInfo.Length, logInfo.level);
        }

        private void SendLogMsg(byte[] data, int length, EMTraceLevel level)
        {
			if (!m_clientSocket.Connected)
			{
				return;
			}

            MemoryStream mem = new MemoryStream();
            // Frame example: text "abc" gives nLen 4 (three bytes plus the level byte), written as
            // two bytes in machine byte order (04 00 on little-endian), then the level byte, then
            // the three text bytes. The cast keeps only 16 bits of the length.
            ushort nLen = (ushort)length;
            nLen += 1;          //msgID
            byte[] len = BitConverter.GetBytes(nLen);

            mem.SetLength(0);
            mem.Seek(0, SeekOrigin.Begin);
            mem.Write(len,0,len.Length);

            byte msgId = (byte)level;
            mem.WriteByte(msgId);

            mem.Write(data, 0, length);

            // Set before BeginSend, so a concurrent StartSend sees the send as busy; a throw from
            // BeginSend clears it again.
            SetSendFlag(true);

			try
			{
				byte[] sendLogInfo = mem.ToArray();
				m_clientSocket.BeginSend(sendLogInfo, 0, sendLogInfo.Length, SocketFlags.None, new AsyncCallback(OnSendDataFinish), m_clientSocket);
			}                
			catch (System.Exception)
			{
				SetSendFlag(false);
			}
        }

        private void OnSendDataFinish(IAsyncResult iar)
        {
            try
            {
                Socket remote = (Socket)iar.AsyncState;
                int sent = remote.EndSend(iar);

                // If EndSend throws, the flag is cleared in the handler below.
                SetSendFlag(false);
                // Chains to the next queued line; this is what empties the queue when several
                // lines arrive during one send.
                StartSend();
            }
            catch (System.Exception)
            {
                SetSendFlag(false);
            }
        }


        private void MsgEnqueue(LogInfo logInfo)
        {
            lock (m_sendQuene)
            {
                m_sendQuene.Enqueue(logInfo);
            }
        }

        private LogInfo MsgDequene()
        {
            LogInfo logInfo;
            logInfo.level = EMTraceLevel.Info;
            logInfo.text = null;
            lock (m_sendQuene)
            {
                if (m_sendQuene.Count <= 0)
                    return logInfo;

				logInfo = m_sendQuene.Dequeue();
            }

            return logInfo;
        }

        private int GetMsgEnqueueCount()
        {
            int count = 0;
            lock (m_sendQuene)
            {
                count = m_sendQuene.Count;
            }
            return count;
        }

        private void SetSendFlag(bool flag)
        {
            m_sendFlagLock.WaitOne();
            m_bIsSending = flag;
            m_sendFlagLock.ReleaseMutex();
        }

        private bool IsSendingMsg()
        {
            bool flag = false;
            m_sendFlagLock.WaitOne();
            flag = m_bIsSending;
            m_sendFlagLock.ReleaseMutex();

            return flag;
        }

        public struct LogInfo
        {
            public EMTraceLevel level;
            public string text;
        }

        private string m_strIp = "203.0.113.17";
        private ushort m_nPort = 9012;
        private Socket m_clientSocket = null;
        private Queue<LogInfo> m_sendQuene = null;

        private bool m_bIsSending = false;
        private Mutex m_sendFlagLock = null;
    }
}
