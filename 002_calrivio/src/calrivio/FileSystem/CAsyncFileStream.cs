/*
 * Reads a whole file with one asynchronous request and passes its bytes, undecoded, to the shared
 * CDecodeThread queue for the sink. Request starts the read. HandleReadSuccess wraps the data and
 * queues it with flags 0, then Release closes everything, so this object holds nothing once the
 * bytes are queued. A failed read calls the sink's OnRequest with a null stream.
 */
using System.Collections;
using System.IO;
using calrivio.Common;

namespace calrivio.FileSystem
{
    public class CAsyncFileStream : CStream, IAsyncFileHandler
    {
        IAsyncFile m_asynfile;
        MemoryStream m_stream;
        IAsyncStreamSink m_sink;

        public CAsyncFileStream() { }
        public CAsyncFileStream(string path) : base(path) { }

        public bool Request(IAsyncStreamSink sink, object userdata = null)
        {
            // Returns true at once while a read is pending or data is loaded, without replacing
            // the sink.
            if (m_asynfile != null || m_stream != null)
            {
                return true;
            }
            m_sink = sink;

            FileInfo file = new FileInfo(m_path.str);
            int length = (int)file.Length;
            // An empty file fails the request at once, so the sink is never called back.
            if (length == 0)
                return false;

            m_asynfile = AsynIoFrame.CreateAsyncFile();
            if (m_asynfile == null)
                return false;
            bool ret = m_asynfile.Open(m_path.str, EMOpenMode.READ, this);
            if (!ret)
            {
                m_asynfile = null;
                return false;
            }
            // One read from offset 0 covers the whole file.
            ret = m_asynfile.Read(0, length, userdata);
            if (!ret)
            {
                m_asynfile = null;
                return false;
            }
            return true;
        }

        public void HandleReadSuccess(IAsyncFile file, ulong pos, byte[] data, int len, object userdata)
        {
            // m_stream is set only briefly, since Release below disposes it; the same data array
            // goes to AddDecompress.
            m_stream = new MemoryStream(data);
            if (m_sink != null)
            {
                // Compressed and full size are both len, with flags 0 and seek 0, so the bytes are
                // queued as they are. userdata is a boxed int; the default null is passed as 0.
                Singleton<CDecodeThread>.Instance.AddDecompress(m_sink, data, len, len, 0, 0, (int)(userdata ?? 0));
            }
            Release();
        }

        public void HandleWriteSuccess(IAsyncFile file, ulong pos, int len, object userdata) { }
        public void HandleReadFailed(IAsyncFile file, uint err, ulong pos, int expect_bytes, object userdata)
        {
            // Saved before Close, which clears m_sink; OnRequest with null tells the sink the read
            // failed.
            IAsyncStreamSink sink = m_sink;
            Close();
            if (sink != null)
            {
                sink.OnRequest(null, userdata);
            }
            Release();
        }

        public void HandleWriteFailed(IAsyncFile file, uint err, ulong pos, int len, object userdata)
        { }

        public override bool Open(uint flags = 273)
        {
            return false;
        }

        public override bool Close()
        {
            // Frees the stream and the async file and drops the sink. It always returns true, so
            // repeated calls do nothing further.
            if (m_stream != null)
            {
                m_stream.Dispose();
                m_stream.Close();
                m_stream = null;
            }
            if (m_asynfile != null)
            {
                m_asynfile.Release();
                m_asynfile = null;
            }
            m_sink = null;
            return true;
        }

        public override bool IsOpen()
        {
            if (m_stream == null)
                return false;
            else
                return true;
        }

        public override bool IsExist()
        {
            // The file counts as existing if data is loaded, otherwise if the path is nonempty and
            // CFile finds it.
            if (IsOpen()) return true;
            else if (m_path.str == string.Empty) return false;
            else return CFile.Exists(m_path.str);
        }

        public override bool Save(string Path, string newName)
        {
            if (m_stream == null)
                return false;
            CMemoryStream other = new CMemoryStream(m_stream.GetBuffer());
            return other.Save(Path, newName);
        }

        public override IEnumerator AsynSave(string Path, string newName)
        {
            yield break;
        }

        public override bool Save(string Path, string newName, uint encodeFlags)
        {
            return true;
        }

        public override IEnumerator AsynSave(string Path, string newName, uint encodeFlags)
        {
            yield break;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // -1 means no data is loaded, which is distinct from 0 at the end of the stream.
            if (m_stream == null)
                return -1;
            return m_stream.Read(buffer, offset, count);
        }

        public override int Read<T>(ref T sValue)
        {
            return 0;	// not support
        }

        public override void Write(byte[] buffer, int offset, int count)
        { }

        public override int Seek(int offset, SeekOrigin loc)
        {
            if (m_stream == null)
                return -1;
            return (int)m_stream.Seek(offset, loc);
        }

        public override bool SeekToBegin()
        {
            if (m_stream == null)
                return false;
            m_stream.Seek(0, SeekOrigin.Begin);
            return true;
        }

        public override bool SeekToEnd()
        {
            if (m_stream == null)
                return false;
            m_stream.Seek(0, SeekOrigin.End);
            return true;
        }

        public override uint Length
        {
            get
            {
                if (m_stream == null)
                    return 0;
                return (uint)m_stream.Length;
            }
        }

        public override void SetLength(uint value)
        {
            if (m_stream == null)
                return;

            m_stream.SetLength(value);
        }

        public override void Release()
        {
            Close();
        }

        /// read string

        public override bool ReadString(out string str, ref int length)
        {
            // Reads one line of up to length - 1 bytes. CR ends the line and a following LF is
            // consumed; any other byte after CR is left for the next call, and LF alone is
            // ordinary data. It needs loaded data, because m_stream is dereferenced without a null
            // check.
            if (length == 0)
            {
                str = "";
                return false;
            }
            if (m_stream.Position >= m_stream.Length)
            {
                str = "";
                return false;
            }
            byte[] temp = new byte[length];
            byte[] temp1 = new byte[1];
            int iCount = 0;
            while (Read(temp1, 0, 1) > 0)
            {
                if (temp1[0] == 13)	// Enter
                {
                    if (Read(temp1, 0, 1) == 1)	// skip 0x0a
                    {
                        if (temp1[0] != 10)
                        {
                            Seek(-1, SeekOrigin.Current);	// Seek back
                        }
                        break;
                    }
                    else
                    {
                        break; ;
                    }
                }
                temp[iCount++] = temp1[0];
                // Example: data "hi\r\nyo" with length 10 gives "hi", sets length to 2, and leaves
                // the position at 'y'.
                if (iCount >= (length - 1))	// Last one must been '\0'
                {
                    break;
                }
            }
            temp[iCount] = 0;
            length = iCount;
            string ret = System.Text.Encoding.UTF8.GetString(temp);
            // Trailing zero bytes, including the unused tail of temp, are trimmed.
            str = ret.TrimEnd('\0');
            return true;
        }
    }
}
