using System.IO;

namespace calrivio.Common
{
    /// <summary>
    /// Checksums of files on disk, as text to compare with the ones a version list names.
    /// </summary>
    public class HashHelper
    {
        /// <summary>
        /// The CRC-32 of a file as eight upper-case hex digits.
        /// </summary>
        public static string ComputeCRC32(string szPath)
        {
            using (FileStream fs = new FileStream(szPath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                byte[] buffer = new byte[64 * 1024];
                uint crc = 0;
                int read;
                while ((read = fs.Read(buffer, 0, buffer.Length)) > 0)
                    crc = Force.Crc32.Crc32Algorithm.Append(crc, buffer, 0, read);
                return crc.ToString("X8");
            }
        }
    }
}
