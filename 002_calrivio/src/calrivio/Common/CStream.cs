/*
 * Abstract base for the program's streams. Each instance carries a CPath marked as a file, and
 * subclasses supply reading, writing, seeking, saving and existence checks over it. The open,
 * close, result and stream-info hooks are virtual, and their defaults return false, so a subclass
 * that does not override them reports failure. AsynOpen yields nothing by default. Changing the
 * path through SetPath closes an open stream first.
 */
using System.Collections;

namespace calrivio.Common
{
    public abstract class CStream
    {
        protected CPath m_path; // stream path with child object name

        /// string stream path
        protected CStream()
        {
            m_path = new CPath();
            m_path.isFile(true);
        }
        protected CStream(string path)
        {
            m_path = new CPath();
            m_path.isFile(true);
            m_path.str = path;
        }

        public CPath GetPath()
        {
            return this.m_path;
        }

        /// set stream path
        public bool SetPath(string path)
        {
            // Closing first keeps an open stream from going on with data from the old path. A null
            // path leaves the current path in place, and the method still returns true.
            if (this.IsOpen())
            {
                this.Close();
            }
            if (path != null) m_path.str = path;
            return true;
        }

        /// open stream and get stream length
        public virtual bool Open(uint flags = 273)
        {
            return false;
        }

        public virtual IEnumerator AsynOpen(uint flags = 273)
        {
            yield break;
        }

        public virtual bool Close()
        {
            return false;
        }

        public virtual bool GetRet()
        {
            return false;
        }

        /// <summary>
        /// Returns false unless a subclass overrides it; block is passed by ref, so an override may
        /// write to it.
        /// </summary>
        public virtual bool SetStreamInfo(CStream stream, ref PkgBlock block)
        {
            return false;
        }

        public abstract bool IsOpen();
        public abstract bool IsExist();

        public abstract bool Save(string Path, string newName);
        public abstract IEnumerator AsynSave(string Path, string newName);
        public abstract bool Save(string Path, string newName, uint encodeFlags);
        public abstract IEnumerator AsynSave(string Path, string newName, uint encodeFlags);
        public abstract int Read(byte[] buffer, int offset, int count);
        public abstract int Read<T>(ref T sValue) where T : struct;
        public abstract bool ReadString(out string str, ref int length);
        public abstract void Write(byte[] buffer, int offset, int count);
        public abstract int Seek(int offset, System.IO.SeekOrigin loc);
        public abstract bool SeekToBegin();
        public abstract bool SeekToEnd();
        public abstract uint Length { get; }
        public abstract void SetLength(uint value);
        public abstract void Release();
    }
}
