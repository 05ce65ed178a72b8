/*
 * Implements CStream over an in-memory System.IO.MemoryStream, created either empty or around a
 * supplied byte array. Open, IsOpen and IsExist report true unconditionally, so the stream can be
 * used from construction until Close or Release drops the inner stream; after that, reads, seeks
 * and Length fall back to -1, false or 0. Save writes the buffered bytes to a disk file through
 * CFileStream and creates the parent directories first. ReadString and Read<T> follow the same
 * byte-level rules as the file-backed stream.
 */
using System;
using System.IO; 
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using calrivio.Common;

namespace calrivio.FileSystem
{
	public class CMemoryStream : CStream
	{
		//..................................................
		MemoryStream m_sysms = null;
		//..................................................
		public CMemoryStream()
        {
            m_sysms = new MemoryStream();
        }
		/// <summary>
		/// MemoryStream(byte[]) uses the caller's array as its storage, so writes change that array
		/// and the stream cannot grow beyond its length.
		/// </summary>
		public CMemoryStream(byte[] data)
        {
            m_sysms = new MemoryStream(data);
        }

        /// <summary>
        /// There is nothing to open, because the buffer exists from construction; flags are ignored
        /// and the call always succeeds.
        /// </summary>
        public override bool Open(uint flags = CFile.TYPE_OPEN_EXISTING | CFile.READ_WRITE)
        {
            return true;
        }
        public override bool Close()
        {
            if (m_sysms == null) return false;

            m_sysms.Close();
            m_sysms.Dispose();
            m_sysms = null;
            return true;
        }
        /// <summary>
        /// Reports true even after Close, so it cannot be used to detect a released stream.
        /// </summary>
        public override bool IsOpen()
        { 
            return true;
        }

        public override bool IsExist()
        {
            return true;
        }
        //把流中数据保存到硬盘文件中
        public override bool Save(string Path, string newName)
        {
            //流存在才能写
            if (m_sysms != null)
            {
                // Path and newName are joined without adding a separator, just as in the file
                // stream's Save.
                string filefullname = Path + newName;
                //创建路径
                CPath pathTmp = new CPath(filefullname);
                string pathString = pathTmp.getParentDir();
                // Directories are created only when the combined name has a parent part; a bare
                // file name skips this step.
                if (pathString != string.Empty)
                {
                    CPath.CreateDirectoryRecursive(pathString);
                }
                //建立新的数据
                if (CFile.Exists(filefullname))
                {
                    CFile.Delete(filefullname);
                }
                CFileStream fileStream = new CFileStream(filefullname);
                bool bOpen = fileStream.Open(calrivio.FileSystem.CFile.TYPE_CREATE_ALWAYS | calrivio.FileSystem.CFile.WRITE);
                // ToArray copies the whole buffer regardless of the current position, so Save
                // writes every byte.
                byte[] buff = this.m_sysms.ToArray();

                // Success is judged by comparing the file length before and after the write with
                // the buffer length; e.g. a 100-byte buffer written into the new empty file must
                // give 0 and then 100.
                int startPos = (int)fileStream.Length;
                fileStream.Write(buff, 0, (int)this.m_sysms.Length);
                int endPos = (int)fileStream.Length;

                bool bWrite = (endPos - startPos) == (int)this.m_sysms.Length;

                bool bClose =  fileStream.Close();
                // The result needs both a successful open and a matching length; the close result
                // in bClose does not count toward it.
                bool bSave = (bOpen && bWrite) ? bWrite : false;
                fileStream.Close();
                
                if (bSave)  return true;
            }

            return false;
        }
        public override IEnumerator AsynSave(string Path, string newName)
        {
            yield break;
        }
		//把流中数据保存到硬盘文件中，并且加密
        public override bool Save(string Path, string newName, uint encodeFlags)
        {
            return false;
        }

        public override IEnumerator AsynSave(string Path, string newName, uint encodeFlags)
        {
            yield break;
        }
        //节点流的内部读写
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (m_sysms == null) return -1;
            return m_sysms.Read(buffer, offset, count);
        }

        /// <summary>
        /// Same marshaling as in the file stream: reads sizeof(T) bytes from the current position,
        /// reinterprets them as T, and leaves sValue unchanged if no object results.
        /// </summary>
        public override int Read<T>(ref T sValue)
        {
            int size = Marshal.SizeOf(typeof(T));
            if (size == 0)
                return 0;

            object tObject = null;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            byte[] arr = new byte[size];

            int ret = m_sysms.Read(arr, 0, size);

            try
            {
                Marshal.Copy(arr, 0, buffer, size);
                tObject = Marshal.PtrToStructure(buffer, typeof(T));
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            if (tObject != null)
                sValue = (T)tObject; 
            return ret;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_sysms == null) return;
            m_sysms.Write(buffer, offset, count);
        }

        public override int Seek(int offset, SeekOrigin loc)
        {
            if (m_sysms == null) return -1;
            return (int)m_sysms.Seek(offset, loc);
        }

        public override bool SeekToBegin()
        {
            if (m_sysms == null) return false;
            m_sysms.Seek(0, SeekOrigin.Begin);
            return true;
        }

        public override bool SeekToEnd()
        {
            if (m_sysms == null) return false;
            m_sysms.Seek(0, System.IO.SeekOrigin.End);
            return true;
        }
		public override uint Length
		{
			get 
			{ 
				if(m_sysms == null) return 0;
				return (uint)m_sysms.Length;
			}
		}

		public override void SetLength(uint value)
		{
			if( m_sysms == null ) return;
			m_sysms.SetLength( value );
		}

		public override void Release()
		{
			Close();
		}

		
        /// <summary>
        /// Line reading as in the file stream: up to length - 1 bytes, stopping after a CR (an LF
        /// right after it is consumed), with length set to the bytes kept; e.g. "ab\r\ncd" with
        /// length 10 returns "ab", sets length to 2 and leaves the position at "c".
        /// </summary>
        public override bool ReadString(out string str, ref int length)
        {
			if (length == 0)
            {
                str = "";
                return false;
            }
			
            // Returns false without reading once the position is at or past the end, which lets a
            // caller end a line-reading loop.
            if ((int)m_sysms.Position >= (int)m_sysms.Length)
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

				// Keeps one slot free in buf for the zero written after the loop.
				if( isCount >= length - 1 )
                    break;
            }

			buf[isCount] = 0;
            
			length = isCount;
			
            str = System.Text.Encoding.UTF8.GetString(buf);
			
            str = str.TrimEnd(new char[] { '\0' });


            return true;
        }
	}
}
