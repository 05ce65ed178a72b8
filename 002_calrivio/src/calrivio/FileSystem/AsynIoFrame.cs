/*
 * Sets up the asynchronous file layer once per process by creating the shared reactor. It also
 * hands out file wrappers that callers must open themselves.
 */
using calrivio.Common;

namespace calrivio.FileSystem
{
    public class CAsyncIoBuffer
    {
        public int      len;
        public byte[]   buf;

        public CAsyncIoBuffer()
        {
        }
    };

    public class AsynIoFrame
    {
        #region AsynIoFrame.Define
        /// <summary>
        /// Number of buffer slots each IO result preallocates; SetBuffer ignores requests for more
        /// than this.
        /// </summary>
        public static int MAX_ASYN_IO_BUFF_COUNT = 128;
        public static bool g_bInitialize = false;
        #endregion

        public static bool
            Initialize()
        {
            if (g_bInitialize)
                return true;

            Singleton<CReactor>.Instance.Create();
            g_bInitialize = true;
            return true;
        }

        public static bool
            UnInitialize()
        {
            // Only the flag is cleared; nothing is done to the reactor.
            if (g_bInitialize)
                g_bInitialize = false;
            return true;
        }

        public static calrivio.Common.IAsyncFile
            CreateAsyncFile()
        {
            return new CAsyncFileWrapper();
        }
    }

}
