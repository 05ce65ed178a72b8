using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

namespace WinSDK.Common.Def.Utils
{
    /// <summary>
    /// Keeps one [Serializable] object in a file, serialized and DES-encrypted under a text key
    /// (its first 8 UTF-8 bytes, zero-padded).
    /// </summary>
    public static class EncryptToFileUtil
    {
        public static void WriteSerializeDataToFile(string path, string key, object data)
        {
            using (MemoryStream plain = new MemoryStream())
            {
                // Serialized in memory first, so an object that fails to serialize leaves the
                // existing file untouched.
                new BinaryFormatter().Serialize(plain, data);
                using (DES des = createDes(key))
                using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
                using (CryptoStream crypto = new CryptoStream(file, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] bytes = plain.ToArray();
                    // Disposing the CryptoStream writes the final padded block. It is disposed
                    // before the file, as the using order requires.
                    crypto.Write(bytes, 0, bytes.Length);
                }
            }
        }

        /// <summary>
        /// The object kept in the file; default(T) for a missing or empty file.
        /// </summary>
        public static T ReadSerializeDataFromFile<T>(string path, string key)
        {
            // A file written under another key, or a damaged file, fails to decrypt or deserialize
            // and throws.
            if (!File.Exists(path) || new FileInfo(path).Length == 0)
            {
                return default(T);
            }
            using (DES des = createDes(key))
            using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (CryptoStream crypto = new CryptoStream(file, des.CreateDecryptor(), CryptoStreamMode.Read))
            {
                return (T)new BinaryFormatter().Deserialize(crypto);
            }
        }

        private static DES createDes(string key)
        {
            // Only the first 8 UTF-8 bytes count. "abc" gives 61 62 63 followed by five zero
            // bytes, and keys that agree in their first 8 bytes open the same files.
            byte[] keyBytes = new byte[8];
            byte[] text = Encoding.UTF8.GetBytes(key ?? "");
            Array.Copy(text, keyBytes, Math.Min(text.Length, keyBytes.Length));
            DES des = DES.Create();
            des.Key = keyBytes;
            // The IV is the key itself. Changing either one makes files already written
            // unreadable.
            des.IV = keyBytes;
            return des;
        }
    }
}
