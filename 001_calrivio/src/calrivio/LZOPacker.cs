/*
 * Splits and builds frames like SimplePacker, with optional LZO compression per frame. The 2-byte
 * header holds the body length in its low 14 bits and a compression flag above them. UnPack
 * decompresses flagged bodies with MiniLZO into a 32 KB scratch buffer before handing each body to
 * PushRecvData. Pack compresses each packet and keeps the compressed form only when it is no
 * larger. The state kept between reads is the inherited m_nDataCurLen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;

namespace calrivio
{
    public class LZOPacker : SimplePacker
    {
        /// <summary>
        /// Size of the decompression scratch buffer; a decompressed body must fit in it.
        /// </summary>
        public const int MAX_DECOMPRESS_BUFFER = 32768;


        private byte[] m_DecompressData;

        public LZOPacker()
        {
            m_DecompressData = new byte[LZOPacker.MAX_DECOMPRESS_BUFFER];
        }

        /// <summary>
        /// recvData holds m_nDataCurLen kept bytes followed by recvLen new ones. The return value
        /// is how many unconsumed bytes sit at its start afterwards.
        /// </summary>
        public override int UnPack(ref byte[] recvData, int recvLen, CNetInfoList infoList)
        {
            int nTotalSize = m_nDataCurLen + recvLen;
            //如果只有两个字节，则数据不可能分包，只累加即可
            if (nTotalSize <= 2)
            {
                m_nDataCurLen += recvLen;
                return m_nDataCurLen;
            }
            //如果大于缓冲，则顺序存储是不明确的，则丢掉
            if (nTotalSize > SimplePacker.MAX_NET_BUFFER)
            {
                m_nDataCurLen = 0;
                return m_nDataCurLen;
            }

            //得到长度字节
            m_LengthData[0] = recvData[0];
            m_LengthData[1] = recvData[1];
            UInt16 length = BitConverter.ToUInt16(m_LengthData, 0);
            // Any set bit above bit 13 marks the body as compressed; Pack sets 0x4000.
            int zipFlag = length >> 14;
            // After masking, the body length is at most 16383.
            length &= 0x3fff;
            //如果不足一个数据包长度+包头，保存后退出
            if (nTotalSize < length + 2)
            {
                // The frame is incomplete, so everything is kept until more bytes arrive.
                m_nDataCurLen += recvLen;
                return m_nDataCurLen;
            }
            //如果等于，则刚好一个包
            else if (nTotalSize == length + 2)
            {
                //直接抛出数据
                if (null != infoList)
                {
                    if (zipFlag == 0)
                    {
                        byte[] dstdata = new byte[length];
                        Array.Copy(recvData, 2, dstdata, 0, length);
                        PushRecvData(dstdata, infoList);
                    }
                    else
                    {
                        uint dstLength = 0;
                        // dstLength receives the decompressed size, and only that many bytes are
                        // copied out of the reused scratch buffer.
                        MiniLZO.Decompress(recvData, 2, length, m_DecompressData, ref dstLength); 
                        byte[] dstdata = new byte[dstLength];
                        Array.Copy(m_DecompressData, 0, dstdata, 0, dstLength);
                        PushRecvData(dstdata, infoList);
                    }
                }
                m_nDataCurLen = 0;
                return m_nDataCurLen;
            }

            //开始拷贝数据
            Array.Copy(recvData, SimplePacker.m_CopyData, nTotalSize);
            // Works from a copy so the trailing partial bytes can be moved back to the front of
            // recvData.
            int nCurPos = 0;
            while (true)
            {
                if (null != infoList)
                {
                    if (zipFlag == 0)
                    {
                        byte[] dstdata = new byte[length];
                        Array.Copy(SimplePacker.m_CopyData, nCurPos + 2, dstdata, 0, length);
                        PushRecvData(dstdata, infoList);
                    }
                    else
                    {
                        uint dstLength = 0;
                        MiniLZO.Decompress(SimplePacker.m_CopyData, nCurPos + 2, length, m_DecompressData, ref dstLength); 
                        byte[] dstdata = new byte[dstLength];
                        Array.Copy(m_DecompressData, 0, dstdata, 0, dstLength);
                        PushRecvData(dstdata, infoList);
                    }
                }
                nCurPos += length + 2;
                // For example, 10 bytes holding a 5-byte frame plus 3 more bytes: after the first
                // frame nCurPos is 7 and 3 bytes remain.
                m_nDataCurLen = nTotalSize - nCurPos;
                if (m_nDataCurLen <= 2)
                {
                    Array.Copy(SimplePacker.m_CopyData, nCurPos, recvData, 0, m_nDataCurLen);
                    break;
                }

                // Reads the next header from recvData, which still matches the copy here because
                // it is rewritten only when the loop ends.
                m_LengthData[0] = recvData[nCurPos];
                m_LengthData[1] = recvData[nCurPos + 1];
                length = BitConverter.ToUInt16(m_LengthData, 0);
                zipFlag = length >> 14;
                length &= 0x3fff;
                // The next frame is partial, so its bytes move to the front and the loop stops.
                if (m_nDataCurLen < length + 2)
                {
                    Array.Copy(SimplePacker.m_CopyData, nCurPos, recvData, 0, m_nDataCurLen);
                    break;
                }

            }
            return m_nDataCurLen;
        }

        /// <summary>
        /// Packs packets in order until the next one, measured at its uncompressed size plus 2,
        /// would push the total past SEND_BUFF_MAX_SIZE. Written packets are added to
        /// sendingPacket, and the byte count is returned.
        /// </summary>
        public override int Pack(ref List<CPacketSend> sendList, ref MemoryStream sendStream, ref List<CPacketSend> sendingPacket)
        {
            int offset = 0;

            for (int i = 0; i < sendList.Count; ++i)
            {
                if (sendList[i] == null)
                {
                    continue;
                }
                byte[] data = sendList[i].GetByte();
                if (null == data)
                {
                    continue;
                }

                // A first packet that alone is too large is logged and nothing is written, so 0 is
                // returned.
                if (offset + 2 + data.Length > SEND_BUFF_MAX_SIZE)
                {
                    if (offset == 0)
                    {
                        // 网络包太大, 临时发送队列也放不下了, 这个错误网络系统就没法处理了, 只能留给逻辑层
                        TRACE.ErrorLn("NetManager::Send 网络包太大，不能拷贝入发送队列 发送队列大小=" + SEND_BUFF_MAX_SIZE + ",当前包大小=" + data.Length);
                    }
                    break;
                }

                byte[] zipData;
                MiniLZO.Compress(data, out zipData);
                UInt64 rawSize = (UInt64)data.Length;
                UInt64 zipSize = (UInt64)zipData.Length;
                // Sent uncompressed when compression produced nothing or grew the data; for
                // example, 100 bytes that compress to 120 go raw with header 100.
                if (zipSize == 0 || zipSize > rawSize)
                {
                    byte[] length = BitConverter.GetBytes((Int16)rawSize);
                    sendStream.Write(length, 0, length.Length);

                    offset += 2;
                    sendStream.Write(data, 0, data.Length);
                    offset += data.Length;
                    sendingPacket.Add(sendList[i]);
                }
                else
                {
                    // The flag bit tells UnPack the body is compressed; for example, a 60-byte
                    // compressed body gets header 0x403C.
                    zipSize |= 0x4000;
                    byte[] length = BitConverter.GetBytes((Int16)zipSize);
                    sendStream.Write(length, 0, length.Length);

                    offset += 2;
                    sendStream.Write(zipData, 0, zipData.Length);
                    offset += zipData.Length;
                    sendingPacket.Add(sendList[i]);
                }
            }

            return offset;
        }
    }
}
