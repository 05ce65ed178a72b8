using System.IO;
using System.Text;

namespace calrivio
{
    /// <summary>
    /// File helpers: static existence, delete and move, the open flags, and an instance that
    /// appends UTF-8 text to one file.
    /// </summary>
    public class CFile
    {
        /// <summary>
        /// Open flags as CFileEX.Open reads them: access in the low bits, existence in 0x100/0x200.
        /// </summary>
        public const uint READ = 0x1;
        public const uint WRITE = 0x2;
        public const uint READ_WRITE = READ | WRITE;
        public const uint TYPE_OPEN_EXISTING = 0x100;
        public const uint TYPE_CREATE_ALWAYS = 0x200;

        private StreamWriter m_writer = null;

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        public static void Delete(string path)
        {
            if (File.Exists(path))
                File.Delete(path);
        }

        /// <summary>
        /// Moves a file; an existing destination is replaced.
        /// </summary>
        public static void Move(string src, string dst)
        {
            if (!File.Exists(src))
                return;
            if (File.Exists(dst))
                File.Delete(dst);
            File.Move(src, dst);
        }

        /// <summary>
        /// Opens dir + fileName for appending, creating the folder and the file as needed.
        /// </summary>
        public bool Start(string fileName, string dir)
        {
            CloseStreamWriter();
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            m_writer = new StreamWriter(dir + fileName, true, new UTF8Encoding(false));
            return true;
        }

        public void WriteFile(string text)
        {
            if (m_writer == null || string.IsNullOrEmpty(text))
                return;
            m_writer.Write(text);
            m_writer.Flush();
        }

        public void CloseStreamWriter()
        {
            if (m_writer != null)
            {
                m_writer.Close();
                m_writer = null;
            }
        }

        public void Destroy()
        {
            CloseStreamWriter();
        }
    }
}
