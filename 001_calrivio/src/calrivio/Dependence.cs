/*
 * Reports free disk space for the drive holding the work directory through the Windows
 * GetDiskFreeSpaceEx call; the class is reached as the shared Singleton instance.
 */
using System;
using System.Runtime.InteropServices;

namespace calrivio
{
    public class Dependence : Singleton<Dependence>
    {
        private const int LOWMEMORY = 1024 * 1024 * 600;

        [DllImport("kernel32", EntryPoint = "GetDiskFreeSpaceEx")]
        public static extern bool GetDiskFreeSpaceEx(string Path,
            out long bytesAvail, out long bytesOnDisk, out long freeBytesOnDisk);

        //检查磁盘剩余大小
        public long GetDiskFreeSpace()
        {
            long bytesAvail = -1;

            long bytesOnDisk;
            long freeBytesOnDisk;

            CPath SpacePath = new CPath(Api.GetWorkDir(), true, 0, 0);
            CPath.ToggleFullPath(ref SpacePath);
            string Path = SpacePath.str;
            // Keeps the text before the first slash, such as a drive letter with colon, as the
            // root to query; a path with no slash returns 0 without calling Windows.
            int DivPos = Path.IndexOf("/");
            if (DivPos < 0)
            {
                return 0;
            }
            Path = Path.Substring(0, DivPos);
            GetDiskFreeSpaceEx(Path, out bytesAvail,
                out bytesOnDisk, out freeBytesOnDisk);
            return bytesAvail;
        }

        //检查内存状态
        public bool GetMemoryStatus()
        {
            return false;
        }

        public float GetiOSVersion()
        {
            return 0f;
        }
    }
}
