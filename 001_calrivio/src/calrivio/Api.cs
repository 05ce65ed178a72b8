using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace calrivio
{
    /// <summary>
    /// Platform facade: paths, clock, translation, struct marshalling and the running update
    /// engine, as the library and its host reach them.
    /// </summary>
    public static class Api
    {
        private static object m_updateEngine = null;

        /// <summary>
        /// Translates a text through the catalog; a text the catalog lacks comes back unchanged.
        /// </summary>
        public static string _GT(string text)
        {
            return GettextCatalog.Instance.gettext_ucs2(text);
        }

        /// <summary>
        /// Same as _GT, for texts shown to the player by the update engine.
        /// </summary>
        public static string _NGT(string text)
        {
            return _GT(text);
        }

        /// <summary>
        /// Milliseconds since the system started, wrapping as a 32-bit int does.
        /// </summary>
        public static int GetTickCount()
        {
            return Environment.TickCount;
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long currentTimeMillis()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
        }

        /// <summary>
        /// Current Unix time as text, in milliseconds when bMillisecond is set, else in seconds.
        /// </summary>
        public static string CurrentTimeStamp(bool bMillisecond)
        {
            long ms = currentTimeMillis();
            return (bMillisecond ? ms : ms / 1000).ToString();
        }

        /// <summary>
        /// Local time of a Unix time stamp, given in milliseconds when bMillisecond is set, else
        /// in seconds.
        /// </summary>
        public static DateTime StampToDateTime(long stamp, bool bMillisecond)
        {
            DateTime dt1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime utc = bMillisecond ? dt1970.AddMilliseconds(stamp) : dt1970.AddSeconds(stamp);
            return utc.ToLocalTime();
        }

        /// <summary>
        /// The writable work directory (the current directory), ending with a separator.
        /// </summary>
        public static string GetWorkDir()
        {
            string dir = Directory.GetCurrentDirectory();
            if (!dir.EndsWith("/") && !dir.EndsWith("\\"))
                dir += "/";
            return dir;
        }

        /// <summary>
        /// The folder for the user's files such as logs, ending with a separator.
        /// </summary>
        public static string GetApplicationUserPath()
        {
            return GetWorkDir() + "log/";
        }

        public static void SetUpdateEngine(object engine)
        {
            m_updateEngine = engine;
        }

        public static object GetUpdateEngine()
        {
            return m_updateEngine;
        }

        /// <summary>
        /// Marshalled size of a type.
        /// </summary>
        public static int Size(Type type)
        {
            return Marshal.SizeOf(type);
        }

        /// <summary>
        /// The marshalled bytes of a struct.
        /// </summary>
        public static byte[] StructToBytes(object obj)
        {
            int size = Marshal.SizeOf(obj);
            byte[] bytes = new byte[size];
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(obj, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        /// <summary>
        /// A struct of obj's type filled from the leading bytes; null when there are too few.
        /// </summary>
        public static object BytesToStruct(byte[] bytes, object obj)
        {
            Type type = obj.GetType();
            int size = Marshal.SizeOf(type);
            if (bytes == null || bytes.Length < size)
                return null;
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.Copy(bytes, 0, ptr, size);
                return Marshal.PtrToStructure(ptr, type);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// The XML file at path, parsed; null when it is missing or not well-formed.
        /// </summary>
        public static XMLNode GetXmlReaderByPath(string path)
        {
            if (!File.Exists(path))
                return null;
            return new XmlParser().Parse(File.ReadAllText(path, Encoding.UTF8));
        }

        /// <summary>
        /// Same as GetXmlReaderByPath for a path that AppendFilePrefix made into a file URL.
        /// </summary>
        public static XMLNode GetXmlReaderByPathEx(string path)
        {
            if (path.StartsWith("file://"))
                path = new Uri(path).LocalPath;
            return GetXmlReaderByPath(path);
        }

        /// <summary>
        /// Parses XML text, or the file a path names.
        /// </summary>
        public static XMLNode GetXmlReader(string pathOrText)
        {
            if (pathOrText.TrimStart('\uFEFF', ' ', '\t', '\r', '\n').StartsWith("<"))
                return new XmlParser().Parse(pathOrText);
            return GetXmlReaderByPathEx(pathOrText);
        }

        /// <summary>
        /// The file URL of a path of the shipped, read-only files.
        /// </summary>
        public static string AppendFilePrefix(string path)
        {
            if (path.StartsWith("file://"))
                return path;
            return "file://" + (path.StartsWith("/") ? "" : "/") + path.Replace('\\', '/');
        }

        /// <summary>
        /// The bytes a hex text spells, nBytes of them at most, one char per byte.
        /// </summary>
        public static string HexString2BinString(string hex, int nBytes)
        {
            StringBuilder sb = new StringBuilder(nBytes);
            for (int i = 0; i < nBytes && i * 2 + 1 < hex.Length; i++)
                sb.Append((char)Convert.ToByte(hex.Substring(i * 2, 2), 16));
            return sb.ToString();
        }

        /// <summary>
        /// Appends the non-empty pieces of str between separators to list.
        /// </summary>
        public static void split(ref List<string> list, string str, string separator)
        {
            if (list == null)
                list = new List<string>();
            if (string.IsNullOrEmpty(str))
                return;
            foreach (string s in str.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries))
                list.Add(s);
        }
    }
}
