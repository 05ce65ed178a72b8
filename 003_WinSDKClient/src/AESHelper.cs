/*
 * Wraps Rijndael encryption for strings and byte arrays. The string overloads turn UTF-8 text into
 * bytes and return Base64, or do the reverse, and hand off to the string-key byte overloads. Those
 * build a zero-filled key array of KeySizes bytes and a 16-byte IV from the same key bytes. They
 * then call the byte-key overloads, which run one TransformFinalBlock.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class AESHelper
{
    /// <summary>
    /// Two-argument calls bind here rather than to the overload with optional parameters, because
    /// C# prefers the candidate that needs no defaults; this path uses a 16-byte key, ECB and
    /// PKCS7.
    /// </summary>
    public static string Encrypt(string text, string keyString)
    {
        byte[] cipherBytes = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(Encrypt(cipherBytes, keyString, 16, CipherMode.ECB, PaddingMode.PKCS7));
    }
    public static string Decrypt(string text, string keyString)
    {
       // The key is padded with '\0' or cut to 32 characters here, but the byte overload it calls
       // still keeps only the first 16 characters, because 16 is passed as the key size.
       if (keyString.Length != 32)
       {
            keyString = keyString.PadRight(32, '\0');
            keyString = keyString.Substring(0, 32);
        }

        byte[] encryptedBytes = Convert.FromBase64String(text);
        return Encoding.UTF8.GetString(Decrypt(encryptedBytes, keyString,16, CipherMode.ECB, PaddingMode.PKCS7));
    }
    public static string Encrypt(string text, string keyString, int KeySizes = 16, CipherMode cm = CipherMode.ECB, PaddingMode pm = PaddingMode.PKCS7)
    {
        byte[] cipherBytes = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(Encrypt(cipherBytes, keyString, KeySizes, cm, pm));
    }
    public static string Decrypt(string text, string keyString, int KeySizes = 16, CipherMode cm = CipherMode.ECB, PaddingMode pm = PaddingMode.PKCS7)
    {
        byte[] encryptedBytes = Convert.FromBase64String(text);
        return Encoding.UTF8.GetString(Decrypt(encryptedBytes, keyString,KeySizes, cm, pm));
    }
    public static byte[] Encrypt(byte[] plainBytes, string keyString, int KeySizes=16, CipherMode cm = CipherMode.ECB, PaddingMode pm = PaddingMode.PKCS7)
    {
        // Truncation counts characters, not bytes, so the UTF-8 bytes must fit in KeySizes or
        // Array.Copy throws. Example: KeySizes 16 and key "abc" give a kb of 16 bytes, three from
        // the key and thirteen zeros, and a vb with the same content.
        if (keyString.Length > KeySizes) keyString = keyString.Substring(0, KeySizes);
        byte[] key = Encoding.UTF8.GetBytes(keyString);
        byte[] kb = new byte[KeySizes];
        Array.Copy(key, kb, key.Length);
        // The IV is always 16 bytes, which matches Rijndael's default 128-bit block; with a
        // 32-byte key only its first 16 bytes are copied.
        byte[] vb = new byte[16];
        Array.Copy(key, vb, key.Length > 16 ? 16 : key.Length);
        return Encrypt(plainBytes, kb, vb, cm, pm);
    }
    public static byte[] Decrypt(byte[] encryptedBytes, string keyString, int KeySizes=16, CipherMode cm = CipherMode.ECB, PaddingMode pm = PaddingMode.PKCS7)
    {
        if (keyString.Length > KeySizes) keyString = keyString.Substring(0, KeySizes);
        byte[] key = Encoding.UTF8.GetBytes(keyString);
        byte[] kb = new byte[KeySizes];
        Array.Copy(key, kb, key.Length);
        byte[] vb = new byte[16];
        Array.Copy(key, vb, key.Length > 16 ? 16 : key.Length);
        return Decrypt(encryptedBytes, kb, vb, cm, pm);
    }
    public static byte[] Encrypt(byte[] plainBytes, byte[] Key, byte[] Iv, CipherMode cipher, PaddingMode padding)
    {
        using (Rijndael rj = Rijndael.Create())
        {
            rj.Mode = cipher;
            rj.Padding = padding;
            // KeySize follows the array length, so KeySizes must be 16, 24 or 32 to give a 128,
            // 192 or 256-bit key.
            rj.KeySize = Key.Length * 8;
            using (ICryptoTransform encryptor = rj.CreateEncryptor(Key, Iv))
            {
                return encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
            }
        }
    }
    public static byte[] Decrypt(byte[] encryptedBytes, byte[] Key, byte[] Iv, CipherMode cipher, PaddingMode padding)
    {
        using (Rijndael rj = Rijndael.Create())
        {
            rj.Mode = cipher;
            rj.Padding = padding;
            rj.KeySize = Key.Length*8;
            using (ICryptoTransform decryptor = rj.CreateDecryptor(Key, Iv))
            {
                return decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
            }
        }
    }
}
