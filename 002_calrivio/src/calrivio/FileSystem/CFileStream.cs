/*
 * Wraps a System.IO.FileStream as a CStream, opened lazily from the path held in m_path and used
 * through the CStream read, write and seek operations. Open must succeed before reads, writes and
 * seeks have any effect; while the inner stream is null those calls return -1, false or 0, or do
 * nothing. Save copies the whole file to another path, opening the stream just for the copy if
 * needed, and afterwards restores either the earlier position or the closed state. ReadString
 * reads one CR-terminated line byte by byte and decodes it as UTF-8.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using calrivio.Common;

namespace calrivio.FileSystem
{
	public class CFileStream : CStream
	{
		/// <summary>
		/// The underlying stream; null means closed, and IsOpen and every null guard in this class
		/// test only this field.
		/// </summary>
		private FileStream m_sysfs = null;
        private uint m_FileStart;
        private long m_FileLength;
        private uint m_FilePos;
        private bool m_bRet;

        public CFileStream()
		{
		}
        /// <summary>
        /// Only stores the path; no file is touched until Open.
        /// </summary>
        public CFileStream(string name)
        {
            m_path.str = name;
        }
		//------------------------------------------------------------

        public FileStream Sysfs
        {
            get { return m_sysfs; }
            set { m_sysfs = value; }
        }
		
		/// <summary>
		/// Returns true at once if already open, so a second call keeps the current position
		/// instead of rewinding.
		/// </summary>
		override public bool Open(uint flags=CFile.TYPE_OPEN_EXISTING|CFile.READ_WRITE)
		{
			if(IsOpen())return true;
			if( m_path == null || m_path.str.Length <= 0 )
			{
				return false;
			}
			m_sysfs = CFileEX.Open(m_path.str, flags);

			if(m_sysfs==null)
			{
				return false;
			}

            // m_FileLength is read from the file on disk only while it is still zero, so the first
            // successful Open caches it and later Close/Open cycles keep that value.
            if (m_FileLength == 0)
            {
                FileInfo fileInfo = new FileInfo(m_path.str);
                m_FileLength = fileInfo.Length;
            }

			// A fresh open always starts at offset zero.
			SeekToBegin();
			return true;
		}

        /// <summary>
        /// Returns false when already closed, so callers can tell whether there was anything to
        /// close.
        /// </summary>
        override public bool Close()
        {
            if (m_sysfs == null) return false;

            m_sysfs.Close();
            m_sysfs.Dispose();

            m_sysfs = null;
            return true;
        }

        //文件是否打开，流存在就认为流就是打开的
        override public bool IsOpen()
        {
            return m_sysfs != null;
		}

        //文件是否存在，流存在就认为文件是存在的
        override public bool IsExist()
        {
            if (IsOpen()) return true;
            if (m_path.str == string.Empty) return false;
            return CFile.Exists(m_path.str);
        }

		//文件流的外部储存
		public override bool Save(string Path, string newName)
		{
			// Path and newName are joined as-is, so Path must already end with a separator, e.g.
			// "out/" + "a.bin" gives "out/a.bin".
			if (newName == string.Empty) return false;
			
			string tmp = Path + newName;
			int curPos = 0, curLength =0 ;
			byte[] buf = null;
			bool isOpen = IsOpen();

			// The destination is opened first; if that fails, the source stream is left as it was.
			FileStream fsWrite = CFileEX.Open(tmp, CFile.TYPE_CREATE_ALWAYS|CFile.WRITE);
			if (fsWrite == null) return false;

			if (isOpen)
			{
                // Remember the caller's position, because the copy seeks to the start and must be
                // undone afterwards.
                curPos = (int)m_sysfs.Position;
			}
			else{ if (!Open(CFile.TYPE_OPEN_EXISTING|CFile.READ_WRITE)) goto fail_end; }
			
			curLength =(int) Length;
			if(curLength > 0)
			{
				// The whole file is buffered in one array before it is written out.
				buf = new byte[curLength];
				if(!SeekToBegin()) goto fail_end;
				Read(buf, 0, curLength);
				fsWrite.Write(buf, 0, curLength);
			}
			
			fsWrite.Close();
						
			// Restore the caller's view: reposition if the stream was open before, otherwise close
			// the stream that was opened only for this copy.
			if (isOpen)
			{
				Seek(curPos, SeekOrigin.Begin);
			}
			else
			{
				Close();
			}
			
			return true;

		// Closes the stream only if this method opened it; a stream the caller had open stays
		// open.
		fail_end:
			if(!isOpen && IsOpen())
			{
				Close();
			}

			fsWrite.Close();
			
			return false;
        }

        public override IEnumerator AsynSave(string Path, string newName)
        {
            yield break;
        }

		public override bool Save(string Path, string newName, uint encodeFlags)
		{
			return false;
		}

        public override IEnumerator AsynSave(string Path, string newName, uint encodeFlags)
        {
            yield break;
        }
		//文件流的内部读写
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (m_sysfs == null) return -1;
            return m_sysfs.Read(buffer, offset, count);
        }

        public override int Read<T>(ref T sValue)
        {
            // Marshal.SizeOf gives the unmanaged layout size of T; the raw bytes are copied into
            // unmanaged memory and reinterpreted there as a T.
            int size = Marshal.SizeOf(typeof(T));
            if (size == 0)
                return 0;

            object tObject = null;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            byte[] arr = new byte[size];

            int ret = m_sysfs.Read(arr, 0, size);

            try
            {
                Marshal.Copy(arr, 0, buffer, size);
                tObject = Marshal.PtrToStructure(buffer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            // sValue stays unchanged when no object was produced; the return value is the number
            // of bytes actually read, which can be less than size near the end of the file.
            if (tObject != null)
                sValue = (T)tObject; 
            return ret;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_sysfs == null) return ;
            m_sysfs.Write(buffer, offset, count);
        }

        public override int Seek(int offset, SeekOrigin loc)
        {
            if (m_sysfs == null) return -1;
            return (int)m_sysfs.Seek(offset, loc);
        }

        public override bool SeekToBegin()
        {
            if (m_sysfs == null) return false;
            m_sysfs.Seek(0, SeekOrigin.Begin);
            return true;
        }

        public override bool SeekToEnd()
        {
            if (m_sysfs == null) return false;
            m_sysfs.Seek(0, SeekOrigin.End);
            return true;
        }

		public override uint Length
		{
			get
            {
                if (m_sysfs == null) return 0;
                return (uint)m_sysfs.Length;
			}
		}

		public override void SetLength(uint value)
		{
			if (m_sysfs == null) return ;
            m_sysfs.SetLength(value);
		}

		public override void Release()
		{
			Close();
		}
		
        /// <summary>
        /// Reads at most length - 1 bytes and stops at a carriage return; e.g. length 5 on "abcdef"
        /// yields "abcd" and sets length to 4.
        /// </summary>
        public override bool ReadString(out string str, ref int length)
        {
            if (length == 0)
            {
                str = "";
                return false;
            }
            if (m_sysfs.Position >= m_sysfs.Length)
            {
                str = "";
                return false;
            }
            byte[] buf = new byte[length];
            byte[] tmp = new byte[1];
            int isCount = 0;
            int readBytes;

            while ((readBytes = Read(tmp, 0, 1)) > 0)
            {
                // A CR ends the line; a following LF is consumed, and any other byte is pushed
                // back by seeking one step back so the next call sees it.
                if (tmp[0] == '\r')
                {
                    if (Read(tmp, 0, 1) == 1)
                    {
                        if (tmp[0] != '\n')
                        {
                            Seek(-1, SeekOrigin.Current);
                        }
                    }
                    break;
                }

                buf[isCount++] = tmp[0];

                if (isCount >= length - 1)
                    break;
            }

            // This index is always inside buf because the loop stops at length - 1 bytes; the
            // trailing zeros are trimmed after decoding.
            buf[isCount] = 0;

            length = isCount;

            str = System.Text.Encoding.UTF8.GetString(buf);
            str = str.TrimEnd(new char[] { '\0' });

            return true;
        }
	}

}
