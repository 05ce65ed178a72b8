/*
 * Builds a table of 1280 pseudo-random 32-bit values on first use and hashes with it. hashString
 * maps each byte of a string through gLower and mixes it with one of five 256-entry rows chosen by
 * type. hashBinary is a separate multiply-by-33 hash, and makeMap XORs a buffer with a keystream
 * drawn from the same table copied as 64-bit words. StrHashMap keys a sorted dictionary by the
 * type 0, 1 and 2 hashes of a string.
 */
namespace calrivio {
using System.Collections.Generic;
using System;
using System.Text;

namespace FileSystem {
    public class StringHash {
        static bool gHashBufferInited = false;
        static private uint[] gLower =
        {
				0,	1,	2,	3,	4,  5,	6,	7,	8,	9,	10,	11,	12,	13,	14,	15,
				16,	17,	18,	19,	20,	21,	22,	23,	24,	25,	26,	27,	28,	29,	30,	31,
				32,	33,	34,	35,	36,	37,	38,	39,	40,	41,	42,	43,	44,	45,	46,	47,
				48,	49,	50,	51,	52,	53,	54,	55,	56,	57,	58,	59,	60,	61,	62,	63,
				64,

				97, 98, 99, 100,101,102,103,104,105,106,107,108,109,110,111,112,
				113,114,115,116,117,118,119,120,121,122,91, 92, 93, 94, 95, 96,

				97, 98, 99, 100,101,102,103,104,105,106,107,108,109,110,111,112,
				113,114,115,116,117,118,119,120,121,122,123,124,125,126,127,128,
				129,130,131,132,133,134,135,136,137,138,139,140,141,142,143,144,
				145,146,147,148,149,150,151,152,153,154,155,156,157,158,159,160,
				161,162,163,164,165,166,167,168,169,170,171,172,173,174,175,176,
				177,178,179,180,181,182,183,184,185,186,187,188,189,190,191,192,
				193,194,195,196,197,198,199,200,201,202,203,204,205,206,207,208,
				209,210,211,212,213,214,215,216,217,218,219,220,221,222,223,224,
				225,226,227,228,229,230,231,232,233,234,235,236,237,238,239,240,
				241,242,243,244,245,246,247,248,249,250,251,252,253,254,255
        };

        static uint[] gHashBuffer = new uint[256 * 5];

        /// <summary>
        /// Fills the table once; every later call returns at the flag. Each step computes seed =
        /// (seed * 125 + 3) % 0x2AAAAB, so seed stays below 0x2AAAAB and the product never wraps a
        /// uint. Two steps make one entry, the first giving the high 16 bits and the second the low
        /// 16 bits.
        /// </summary>
        public static void initStringHashBuffer() {
            if (gHashBufferInited) return;
            uint seed = 0x100001;
            gHashBuffer.Initialize();
            for (uint i = 0; i < 256; ++i) {
                // Entry i + 256 * k is filled for k from 0 to 4, so row k, which hash type k uses,
                // holds one value per byte.
                for (uint j = i, k = 0; k < 5; ++k, j += 256) {
                    seed = (seed * 125 + 3) % 0x2AAAAB;
                    uint temp = (seed & 0xFFFF) << 16;
                    seed = (seed * 125 + 3) % 0x2AAAAB;
                    uint temp2 = (seed & 0xFFFF);
                    gHashBuffer[j] = temp | temp2;
                }
            }
            // Copies all 5120 bytes into s_TempBuff, which holds the same table as 640 ulongs for
            // makeMap.
            System.Buffer.BlockCopy(gHashBuffer, 0, s_TempBuff, 0, gHashBuffer.Length * 4);
            gHashBufferInited = true;
        }

        /// <summary>
        /// Each byte updates two running values, but only id is returned, so an empty string
        /// returns 0x7FDF7FED. type picks the row through type &lt;&lt; 8, and ch is below 256, so
        /// types 0 to 4 stay inside the table.
        /// </summary>
        public static uint hashString(string str, uint type) {
            uint id = 0x7FDF7FED;
            uint id2 = 0xEEE51C56;
            uint ch;
            byte[] strArr = Encoding.Default.GetBytes(str); //c#中汉字编码占2个字节
            initStringHashBuffer();

            // type不能大于4，否则这里数组会溢出
            for (int i = 0; i < strArr.Length; ++i) {
                ch = gLower[strArr[i]];
                id = gHashBuffer[(type << 8) + ch] ^ (id + id2);
                id2 = ch + id + id2 + (id2 << 5) + 3;
            }
            return id;
        }

        /// <summary>
        /// hash += (hash &lt;&lt; 5) + b equals hash * 33 + b with uint wrap, and the top bit is
        /// cleared at the end. len bytes are read, so len must not exceed bin.Length; a len of 0
        /// gives 5381.
        /// </summary>
        public static uint hashBinary(byte[] bin, uint len) {
            uint hash = 5381;
            for (int i = 0; i < len; ++i) {
                hash += (hash << 5) + bin[i];
            }
            return hash & 0x7FFFFFFF;
        }

        /// <summary>
        /// XORs size bytes of buffer with a keystream made only from key, so running it twice with
        /// the same key and size gives the input back. Whole 8-byte words are processed first, each
        /// using one of s_TempBuff entries 512 to 639, picked by the low 7 bits of key2. buffer is
        /// replaced by a new array of exactly size bytes, and true is returned.
        /// </summary>
        public static bool makeMap(ref byte[] buffer, uint size, uint key) {
            initStringHashBuffer();

            ulong key1 = 17216961135462248174UL;
            ulong key2 = (ulong)(key ^ 0xEEE51C56) << 32;
            key2 |= ~(key ^ 0xEEE51C56UL);

            ulong[] newBuffer = new ulong[size];
            byte[] newBuffer2 = new byte[size];
            System.Buffer.BlockCopy(buffer, 0, newBuffer, 0, (int)size);
            //拷贝到newBuffer， 按uint ulong计算
            uint blockCount = size >> 3;
            uint byteCount = size & 7;

            ulong tempData;
            uint k = 0;
            // 每块uint 8个字节用加法，然后异或
            while (blockCount-- != 0) {
                key1 += s_TempBuff[512 + (key2 & 0x7F)];
                tempData = newBuffer[k] ^ (key2 + key1);
                key2 = (~key2 << 42) + 0x1111111111111111UL | (key2 >> 22);
                key1 = (key1 << 10) + key1 + 3;
                newBuffer[k++] = tempData;
            }
            System.Buffer.BlockCopy(newBuffer, 0, newBuffer2, 0, (int)size);
            //拷贝回buffer2， 按byte方式处理， 把buffer的所有数据异或到buffer2里面，实际上异或了key2
            k = 0;
            // The size & 7 leftover count XORs bytes from the start of the result with key2's
            // bytes taken in descending order. For size 11, one word is processed, and then bytes
            // 0, 1 and 2 take key2's bytes 2, 1 and 0.
            while (byteCount-- != 0) {
                newBuffer2[k++] ^= System.BitConverter.GetBytes(key2)[byteCount];
            }
            buffer = newBuffer2;
            return true;
        }
        static ulong[] s_TempBuff = new ulong[256 * 5 / 2];
    }

    /// <summary>
    /// Orders keys by name1 and then name2. name is not compared, so two strings whose type 1 and
    /// type 2 hashes both match share one key.
    /// </summary>
    struct my_less : IComparer<StrHashKeyType> {
        public int Compare(StrHashKeyType l, StrHashKeyType r) {
            if (l.name1 != r.name1) {
                return l.name1 > r.name1 ? 1 : -1;
            }
            if (l.name2 != r.name2) {
                return l.name2 > r.name2 ? 1 : -1;
            }
            return 0;
        }
    }
    class StrHashMap<T> : SortedDictionary<StrHashKeyType, T> {
        public StrHashMap() : base(new my_less()) { }
        /// <summary>
        /// A missing string yields default(T), and setting an existing key keeps its first value,
        /// so assignment never overwrites.
        /// </summary>
        public T this[string str] {
            get {
                StrHashKeyType key = strToKeyType(str);
                if (ContainsKey(key)) {
                    return this[key];
                }
                return default(T);
            }
            set {
                StrHashKeyType key = strToKeyType(str);
                if (!ContainsKey(key)) {
                    base.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Getting a missing key through this indexer throws, as the SortedDictionary indexer does.
        /// </summary>
        public new T this[StrHashKeyType key] {
            get {
                return base[key];
            }
            set {
                if (!ContainsKey(key)) {
                    base.Add(key, value);
                }
            }
        }

        public T find(string str) {
            StrHashKeyType key = strToKeyType(str);
            if (ContainsKey(key)) {
                return this[key];
            }
            return default(T);
        }

        public bool erase(string str) {
            StrHashKeyType key = strToKeyType(str);
            if (!ContainsKey(key)) {
                return false;
            }
            return this.Remove(key);
        }

        public StrHashKeyType strToKeyType(string str) {
            StrHashKeyType key;
            StrHashMap<T>.calcHashValue(out key, str);
            return key;
        }

        static void calcHashValue(out StrHashKeyType key, string str) {
            key.name = StringHash.hashString(str, 0);
            key.name1 = StringHash.hashString(str, 1);
            key.name2 = StringHash.hashString(str, 2);
        }

        /// <summary>
        /// Returns the type 0 hash cast to int, which is negative when its top bit is set.
        /// </summary>
        static public int STR2ID(string str) {
            return (int)StringHash.hashString(str, 0);
        }
    }
}
}
