/*
 * Provides helpers for file identifiers and text encoding. GetFileID normalises a path and hashes
 * it with BKDRHash, which gives a 31-bit number. _URLEncode and PathEncode both turn '<' and '>'
 * into '[' and ']' and then escape the UTF-8 bytes of the text. They differ only in the escape
 * prefix and in which characters pass through unchanged.
 */
using System;
using System.Text;

namespace calrivio.FileSystem
{
    class Utility
    {
        /// <summary>
        /// Maps a value from 0 to 15 to its uppercase hex digit; the encoders index it with the
        /// high and low halves of a byte.
        /// </summary>
        private static char[] hex = {										// 用于将16进制换成 16进制的 10-15
                '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
        };
        static char c;

        /// <summary>
        /// Uppercases the path and appends "|", the character count and a NUL before hashing, so
        /// "a/b" hashes the bytes of "A/B|3\0". Paths that differ only in letter case therefore get
        /// the same ID.
        /// </summary>
        public static UInt32 GetFileID(string szPath)		// 获取文件ID
        {
            string szPathU = szPath.ToUpper();
            string szMagicPath = string.Format("{0}|{1}\0", szPathU, szPathU.Length);

            byte[] pData = new byte[512];

            pData = Encoding.UTF8.GetBytes(szMagicPath);
            return BKDRHash(pData);
        }
        /// <summary>
        /// Computes hash = hash * 131 + byte over every byte, wrapping modulo 2^32 in UInt32. For
        /// the bytes {1, 2}, hash becomes 1 and then 131 + 2 = 133. An empty array gives 0.
        /// </summary>
        public static UInt32 BKDRHash(byte[] str)
        {
            UInt32 seed = 131; // 31 131 1313 13131 131313 etc..
            UInt32 hash = 0;

            int i = 0;
            while (i < str.Length)
            {
                hash = hash * seed + str[i];
                i++;
            }
            // Clears the top bit, so the result always lies between 0 and 0x7FFFFFFF.
            return hash & (0x7fffffff);
        }

        /// <summary>
        /// Only digits and : / \ ? &amp; . pass through; ASCII whitespace becomes %20 and every
        /// other byte, letters included, becomes %XX. For example "a b" becomes "%61%20%62".
        /// </summary>
        public static string _URLEncode(string pszUrl)		// URL编码
        {
            if (pszUrl == string.Empty)
                return string.Empty;

            string szFilter = "";

            int i = 0;
            char c;

            string szUrl = pszUrl;
            while (szUrl != string.Empty && i < szUrl.Length)
            {
                c = szUrl[i];
                if (szUrl[i] == '<')
                    c = '[';
                if (szUrl[i] == '>')
                    c = ']';

                szFilter += c;
                i++;
            }

            Encoding en1 = Encoding.UTF8;
            Byte[] bs_utf8 = en1.GetBytes(szFilter);

            int nBLen = bs_utf8.Length;
            string szChangeTemp = "";

            for (int j = 0; j < nBLen; j++)
            {
                c = (char)bs_utf8[j];

                if ( Char.IsDigit(c) || c == ':' || c == '/' || c == '\\' || c == '?' || c == '&' ||
                     c == '.')
                {
                    szChangeTemp += c;
                }
                else if (c < 0x80 && Char.IsWhiteSpace(c))
                {
                    szChangeTemp += "%20";
                }
                else 
                {
                    szChangeTemp += '%';
                    // The value c comes from a single byte, so it is below 256 and both c / 16 and
                    // c % 16 stay within 0 to 15.
                    szChangeTemp += hex[c / 16];
                    szChangeTemp += hex[c % 16];
                }

            }
            bs_utf8 = null;

            return szChangeTemp;
        }

        /// <summary>
        /// Works like _URLEncode except that '_' also passes through and '.' replaces '%' as the
        /// escape prefix. For example "a_b c" becomes ".61_.62.20.63".
        /// </summary>
        public static string PathEncode(string pszUrl)		// URL编码
        {
            if (pszUrl == string.Empty)
                return string.Empty;

            string szFilter = "";

            int i = 0;
            char c;

            string szUrl = pszUrl;
            while (szUrl != string.Empty && i < szUrl.Length)
            {
                c = szUrl[i];
                if (szUrl[i] == '<')
                    c = '[';
                if (szUrl[i] == '>')
                    c = ']';

                szFilter += c;
                i++;
            }

            Encoding en1 = Encoding.UTF8;
            Byte[] bs_utf8 = en1.GetBytes(szFilter);

            int nBLen = bs_utf8.Length;
            string szChangeTemp = "";

            for (int j = 0; j < nBLen; j++)
            {
                c = (char)bs_utf8[j];

                if (Char.IsDigit(c) || c == ':' || c == '/' || c == '\\' || c == '?' || c == '&' || 
                    c == '.' || c == '_')
                {
                    szChangeTemp += c;
                }
                else if (c < 0x80 && Char.IsWhiteSpace(c))
                {
                    szChangeTemp += ".20";
                }
                else
                {
                    szChangeTemp += '.';
                    szChangeTemp += hex[c / 16];
                    szChangeTemp += hex[c % 16];
                }
            }
            bs_utf8 = null;

            return szChangeTemp;
        }
    }
}
