using System.Security.Cryptography;
using System.Text;

namespace WinSDK.Common.Def.Utils
{
    public static class DigestUtils
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes of the text, as 32 lowercase hex digits.
        /// </summary>
        public static string getMD5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
