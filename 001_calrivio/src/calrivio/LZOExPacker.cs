/*
 * Encrypts and frames queued outgoing packets into one send stream. Pack walks the send list in
 * order and maps each packet's bytes through encode_buf, XORing each with one byte of the current
 * key. It then writes a two-byte length prefix followed by the encoded bytes. After each packet,
 * the rolling key m_wSendEncryptKey is regenerated from the packet's plain length, so every
 * packet's key depends on all packets this instance packed before it.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace calrivio {
    public class LZOExPacker : LZOPacker {

        /// <summary>
        /// Rolling key state shared by GetEncryptKey and GenerateEncryptKey; after the first
        /// regeneration the modulo keeps it below 40960.
        /// </summary>
        uint m_wSendEncryptKey = 2824;
        uint GetEncryptKey() {
            return m_wSendEncryptKey + 1048587;
        }
        /// <summary>
        /// Mixes the plain packet length with the current key; e.g. seed 100 and key 2824 give
        /// 65435/8 = 8179 and 62711/16 = 3919, whose product 32053501 mod 40960 leaves 22781.
        /// </summary>
        void GenerateEncryptKey(ushort seed) {
            uint uKey1 = 0;
            if (seed < 2048) {
                uKey1 = (uint)(65535 - seed) / 8;
            } else {
                uKey1 = (uint)(seed + 88);
            }
            uint uKey2 = 0;
            if (m_wSendEncryptKey < 4096) {
                uKey2 = (65535 - m_wSendEncryptKey) / 16;
            } else {
                uKey2 = m_wSendEncryptKey + 64;
            }
            long uKey = uKey1 * uKey2;
            uKey %= 40960;
            m_wSendEncryptKey = (uint)uKey;
        }
        static byte[] encode_buf = new byte[]{ 74,   4,  13, 175, 180, 207,  18, 206,  26,  55,  97,  57,  96, 149, 190,  37,
228, 110, 252,  27, 231,  73, 230, 103, 246, 197, 203,  47,  39, 212, 104, 178,   1,  82, 208,  70,  17,  32, 251, 157,
169,   2, 245, 143,  61, 130, 211, 255,  11, 184, 242,  77, 142, 129,  44, 171,  95, 196,  65,  41,  64, 250, 192, 191,
 51,  16,  33,  22, 176, 113, 131, 150, 141,  43,  35,  59, 249, 193, 229, 114, 226,  28,  38, 240, 115,  54,  99,  86,
 49,  78, 107,  85,  98, 121, 198, 145,   0,  53, 177,  42, 166,  66, 223, 235,  60,  81, 234, 151,  87, 148, 140, 128,
 52,  92, 210, 118, 164, 233, 133, 232, 187, 120, 224, 181, 173,  15, 135, 112, 221, 174, 244, 217, 102,  84, 111, 204,
 76, 119,  62, 205, 241, 117,  10, 161,  40, 155, 154, 126,  75, 152, 153,  71, 254, 165, 247, 183, 163, 225, 159, 188,
147,  68,  58,   8, 137,  34, 238, 185,  69, 214,   6,   9, 201, 189,  20,  12, 182,  94, 156, 122, 101,  89, 170,  25,
 91, 124,  24,  67, 146,  19,  21, 123, 237, 213, 199,  23, 239, 134, 144, 194, 116, 100, 243, 220, 108,  56,   5,  29,
200,  14, 236, 106,  50, 218, 215, 195, 219, 139,  36, 179,  93,  46, 186, 162, 216,   3, 136, 125, 127, 105, 138, 253, 
202,  79,  48, 158, 160, 209,  90,  83, 222,  63, 132, 172, 248, 167,  45,  31,  30, 227,  88,  80, 109,  72,   7, 168 };
        void encode_map(byte[] src, out byte[] dst, uint key) {
            dst = new byte[src.Length];
            for (var i = 0; i < src.Length; ++i) {
                // Byte i takes key byte i mod 4, lowest byte first, so the 32-bit key repeats
                // every four bytes.
                var n = i & 3;
                var c = (byte)((key >> (n * 8)) & 0xFF);
                dst[i] = encode_buf[src[i]];
                dst[i] = (byte)(dst[i] ^ c);
            }
        }
        public override int Pack(ref List<CPacketSend> sendList, ref MemoryStream sendStream, ref List<CPacketSend> sendingPacket) {
            int wSendPos = 0;
            for (int i = 0; i < sendList.Count; i++) {
                if (sendList[i] == null) {
                    continue;
                }
                byte[] pBuff = sendList[i].GetByte();
                if (pBuff == null) {
                    continue;
                }
                // Packing stops at the first packet that would not fit with its prefix, leaving
                // the rest for later; the error is logged only if nothing was written yet.
                if (wSendPos + 2 + pBuff.Length > SEND_BUFF_MAX_SIZE) {
                    if (wSendPos == 0) {
                        TRACE.ErrorLn("NetManager::Send 网络包太大，不能拷贝入发送队列 发送队列大小=" + SEND_BUFF_MAX_SIZE + ",当前包大小=" + pBuff.Length);
                    }
                    break;
                }

                //加密数据
                var k0 = GetEncryptKey();

                byte[] e;
                encode_map(pBuff, out e, k0);
                ulong s0 = (ulong)pBuff.Length;
                ulong l0 = (ulong)e.Length;
                if (s0 != l0) {
                    TRACE.ErrorLn("LZOExPacker::Pack 加密前和加密后长度不一致");
                    break;
                }

                //先发送数据长度
                l0 |= 0x8000;
                var l_b = BitConverter.GetBytes((short)l0);
                sendStream.Write(l_b, 0, l_b.Length);
                wSendPos += 2;

                //发送数据
                sendStream.Write(e, 0, e.Length);
                wSendPos += e.Length;

                // Only packets actually written are recorded, and the key advances right after
                // each one.
                sendingPacket.Add(sendList[i]);
                GenerateEncryptKey((ushort)s0);
            }
            // Total bytes written, prefixes included.
            return wSendPos;
        }
    }
}
