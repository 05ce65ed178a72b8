/*
 * An IFileSystem that only stores and returns an encode flag. Request, Open, Find and Close report
 * true, and Get returns null, whatever name is passed.
 */
using calrivio.Common;
using calrivio.FileSystem;

namespace calrivio.FileSystem
{
    internal class CStdFileSystem : IFileSystem
    {
        private CPath m_path;
        private bool m_isEncode;

        public CStdFileSystem() { }
        public void SetEncode(bool setting)
        {
            m_isEncode = setting;
        }

        public bool IsEncode()
        {
            return m_isEncode;
        }

        public bool Request(string streamName, IAsyncStreamSink sink, object userdata, uint priority)
        {
            return true;
        }

        public bool Open(string streamSysPath)
        {
            return true;
        }

        public bool Find(string streamName)
        {
            return true;
        }

        /// <summary>
        /// Callers get null for every name, so they must handle a missing stream.
        /// </summary>
        public CStream Get(string streamName)
        {
            return null;
        }

        public bool Close()
        {
            return true;
        }

        public void Release()
        {
        }
    }
}
