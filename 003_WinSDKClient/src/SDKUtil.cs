/*
 * Provides two helpers: a dictionary merge that adds only the keys the target lacks, and an
 * HMAC-SHA256 function that returns the digest as lowercase hex, or an empty string if hashing
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace WinSDK.Client
{
    public static class SDKExtensionMethod
    {
        /// <summary>
        /// Existing entries win. For example, with source {a:1} and paras {a:2, b:3}, source ends
        /// up as {a:1, b:3}.
        /// </summary>
        public static void PutAll(this Dictionary<string, Object> source, Dictionary<string, Object> paras)
        {
            if (source == null)
            {
                throw new Exception("source is null");
            }
            // A null or empty paras does nothing, whereas a null source throws before this check
            // is reached.
            if (paras == null || paras.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<String, Object> it in paras)
            {
                if (!source.ContainsKey(it.Key))
                    source[it.Key] = it.Value;
            }
        }
    }

    public class HMACSHA256Helper
    {
        public static string sha256_HMAC(string message, string secret)
        {
            string hash = "";
            try
            {
                // A null secret becomes an empty key, so hashing still runs.
                secret = secret == null ? "" : secret;
                // ASCII encoding turns each non-ASCII character into '?', so different non-ASCII
                // keys or messages can produce the same bytes and therefore the same digest.
                ASCIIEncoding enc = new ASCIIEncoding();
                byte[] keyByte = enc.GetBytes(secret);
                byte[] messageBytes = enc.GetBytes(message);

                using (HMACSHA256 hmacsha256 = new HMACSHA256(keyByte))
                {
                    byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < hashmessage.Length; i++)
				    {
					    // Each of the 32 digest bytes becomes two lowercase hex digits, for
					    // example 10 becomes 0a, giving a 64-character string.
					    sb.Append(hashmessage[i].ToString("x2"));
				    }

                    hash = sb.ToString();
                }
            }
            catch (Exception e)
            {
                // Errors such as a null message are logged and swallowed, so the caller receives
                // the initial empty string instead of an exception.
                TRACE.ErrorLn("Error HmacSHA256 ==========="+ e.Message);
            }
            return hash;
        }
    }
}
