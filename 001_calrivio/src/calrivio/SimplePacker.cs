/*
 * Splits a TCP byte stream into frames and builds outgoing frames. Each frame is a 2-byte length
 * header, read with BitConverter in machine byte order, followed by that many body bytes. UnPack
 * runs once per receive on the connection's buffer, which begins with the bytes kept last time. It
 * emits complete bodies, moves any trailing partial frame to the buffer front and returns its
 * size, tracked in m_nDataCurLen. Pack writes queued packets into a stream up to
 * SEND_BUFF_MAX_SIZE, and PushRecvData joins 16383-byte bodies with the bodies that follow before
 * queueing them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;

namespace calrivio
{
    public class SimplePacker
    {
        //接收及发送缓冲区大小
        public const int MAX_NET_BUFFER = 65536;
        /// <summary>
        /// Limit on the bytes one Pack call writes.
        /// </summary>
        public const int SEND_BUFF_MAX_SIZE = 8000;

        /// <summary>
        /// A four-byte body with this value ends a pending combined message without being added to
        /// it.
        /// </summary>
        private const uint COMBIN_SEND_PADDING = 0xBADDBADD;
        /// <summary>
        /// 记录分包发数据，用于合并分包
        /// </summary>
        private byte[] m_pCombinData = null;
        /// <summary>
        /// Bytes held in m_pCombinData; 0 when no message is being combined.
        /// </summary>
        private uint m_nCommbinLen = 0;

        /// <summary>
        /// 长度字节，每次分包最少读取前两个字节，用于得到实际length
        /// </summary>
        protected byte[] m_LengthData;
        /// <summary>
        /// 接收数据缓冲的当前长度
        /// </summary>
        protected int m_nDataCurLen;

        /// <summary>
        /// 拷贝数据
        /// </summary>
        protected static byte[] m_CopyData;

        public SimplePacker()
        {
            m_CopyData = new byte[MAX_NET_BUFFER];
            m_nDataCurLen = 0;
            m_LengthData = new byte[2];
        }
        
        /// <summary>
        /// 接收数据从recvData
        /// </summary>
        /// <param name="recvData">接收数据从</param>
        /// <param name="recvLen">当前接收到的长度</param>
        /// <param name="infoList">消息列表</param>
        /// <returns>当前收到的数据经过分包后的长度</returns>
        public virtual int UnPack(ref byte[] recvData, int recvLen, CNetInfoList infoList)
        {
            int nTotalSize = m_nDataCurLen + recvLen;
            //如果只有两个字节，则数据不可能分包，只累加即可
            if (nTotalSize <= 2)
            {
                // With 2 bytes or fewer the header is not complete yet, so the bytes are only
                // kept.
                m_nDataCurLen += recvLen;     
                return m_nDataCurLen;
            }
            //如果大于缓冲，则顺序存储是不明确的，则丢掉
            if (nTotalSize > SimplePacker.MAX_NET_BUFFER)
            {
                // Everything buffered is discarded, and framing restarts from the next read.
                m_nDataCurLen = 0;
                return m_nDataCurLen;
            }
            
            //得到长度字节
            m_LengthData[0] = recvData[0];
            m_LengthData[1] = recvData[1];
            UInt16 length = BitConverter.ToUInt16(m_LengthData, 0);    

            //如果不足一个数据包长度+包头，保存后退出
            if (nTotalSize < length + 2)
            {
                m_nDataCurLen += recvLen;
                return m_nDataCurLen;
            }         
            //如果等于，则刚好一个包
            else if (nTotalSize == length + 2)
            {
                //直接抛出数据
                if (null != infoList)
                {
                    byte[] dstdata = new byte[length];
                    Array.Copy(recvData, 2, dstdata, 0, length);
                    PushRecvData(dstdata, infoList);
                }
                m_nDataCurLen = 0;
                return m_nDataCurLen;
            }

            //开始拷贝数据
            Array.Copy(recvData, SimplePacker.m_CopyData, nTotalSize);
            // For example, 12 bytes holding two frames of 4-byte bodies: the first pass pushes one
            // body and leaves nCurPos at 6 with 6 bytes remaining, the second pass pushes the
            // other, and 0 is returned.
            int nCurPos = 0;
            while (true)
            {
                if (null != infoList)
                {
                    byte[] dstdata = new byte[length];
                    Array.Copy(SimplePacker.m_CopyData, nCurPos + 2, dstdata, 0, length);
                    PushRecvData(dstdata, infoList);
                }

                nCurPos += length + 2;
                m_nDataCurLen = nTotalSize - nCurPos;
                // Two bytes or fewer cannot hold a header plus body yet, so they are kept as is;
                // this is zero bytes when the data ended on a frame boundary.
                if (m_nDataCurLen <= 2)
                {
                    Array.Copy(SimplePacker.m_CopyData, nCurPos, recvData, 0, m_nDataCurLen);
                    break;
                }

                m_LengthData[0] = recvData[nCurPos];
                m_LengthData[1] = recvData[nCurPos + 1];
                length = BitConverter.ToUInt16(m_LengthData, 0);
                // The next frame is partial, so its bytes move to the front of recvData and the
                // loop stops.
                if (m_nDataCurLen < length + 2)
                {
                    Array.Copy(SimplePacker.m_CopyData, nCurPos, recvData, 0, m_nDataCurLen);
                    break;
                }
        
            }
            return m_nDataCurLen;
        }

        /// <summary>
        /// Same as LZOPacker.Pack but without compression; each frame is a short length header
        /// followed by the packet bytes.
        /// </summary>
        public virtual int Pack(ref List<CPacketSend> sendList, ref MemoryStream sendStream, ref List<CPacketSend> sendingPacket)
        {
            int offset = 0;

            for (int i = 0; i < sendList.Count; ++i)
            {
                if (sendList[i] == null)
                {
                    continue;
                }
                byte[] data = sendList[i].GetByte();
                if(null == data)
                {
                    continue;
                }

                // Stops at the first packet that does not fit, leaving earlier packets written.
                // For example, offset 7000 and a 1500-byte packet give 7000+2+1500 = 8502, which
                // is over 8000.
                if (offset + 2 + data.Length > SEND_BUFF_MAX_SIZE)
                {
                    if (offset == 0)
                    {
                        // 网络包太大, 临时发送队列也放不下了, 这个错误网络系统就没法处理了, 只能留给逻辑层
                        TRACE.ErrorLn("NetManager::Send 网络包太大，不能拷贝入发送队列 发送队列大小=" + SEND_BUFF_MAX_SIZE + ",当前包大小=" + data.Length);
                    }
                    break;
                }

                //发包前加入2字节长度
                short value = (short)data.Length;
                byte[] length = BitConverter.GetBytes(value);
                sendStream.Write(length, 0, length.Length);

                offset += 2;
                sendStream.Write(data, 0, data.Length);
                offset += data.Length;
                sendingPacket.Add(sendList[i]);
            }

            return offset;
        }

        /// <summary>
        /// A body of exactly 16383 bytes is treated as one piece of a longer message. Such pieces
        /// are held and joined with the following bodies until one of another length arrives; that
        /// body is appended and the whole message is queued. For example, 16383 + 16383 + 100 bytes
        /// yield one 32866-byte message.
        /// </summary>
        protected void PushRecvData(byte[] data, CNetInfoList infoList)
        {
            if (data == null || infoList == null)
                return;

            uint length = (uint)data.Length;
            if (m_pCombinData != null)
            {
                // The padding marker ends the pending message without being appended.
                if (length == 4 && COMBIN_SEND_PADDING == BitConverter.ToUInt32(data, 0))
                {
                    infoList.PushRecvData(m_pCombinData);
                    m_pCombinData = null;
                    m_nCommbinLen = 0;

                }
                else
                {
                    byte[] combind = new byte[m_nCommbinLen + length];
                    Array.Copy(m_pCombinData, 0, combind, 0, m_nCommbinLen);
                    Array.Copy(data, 0, combind, m_nCommbinLen, length);

                    m_pCombinData = combind;
                    m_nCommbinLen += length;
                    if (length != 16383)
                    {
                        infoList.PushRecvData(m_pCombinData);
                        m_pCombinData = null;
                        m_nCommbinLen = 0;
                    }
                }
            }
            else
            {
                if (length == 16383)
                {
                    m_pCombinData = data;
                    m_nCommbinLen = length;
                }
                else
                {
                    infoList.PushRecvData(data);
                }
            }
        }
    }
}
