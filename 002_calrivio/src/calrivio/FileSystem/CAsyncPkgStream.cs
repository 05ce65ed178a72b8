/*
 * Fetches one block of a package file through a shared async file and hands its payload to a
 * decode thread. A caller first supplies the block description with setBlock and the async file
 * with setAsynFile. Request then reads the BlockInfo header plus cSize bytes starting at fOffset.
 * OnReadSuccess checks the header's size against the block description; on a match it queues the
 * payload on the CDecodeThread singleton with the sink and userdata, so decoding and the sink
 * callback happen there. On a mismatch, or through OnReadFailed, the sink instead gets OnRequest
 * with a null stream.
 */
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using calrivio.Common;

namespace calrivio.FileSystem
{
    public class CAsyncPkgStream : CStream
    {
        /// <summary>
        /// This is supplied from outside by setAsynFile, and neither Close nor Release touches it,
        /// so this class never releases it.
        /// </summary>
        IAsyncFile m_asynfile;
        /// <summary>
        /// This is a copy of the block record. fOffset and cSize drive the read, while fSize, flags
        /// and seek are passed on to the decoder.
        /// </summary>
        PkgBlock m_block;
        MemoryStream m_stream;
        IAsyncStreamSink m_sink;
        /// <summary>
        /// Stored by Request because OnReadSuccess and OnReadFailed take no userdata argument and
        /// must forward this value.
        /// </summary>
        object m_userdata;

        public CAsyncPkgStream() { }
        public CAsyncPkgStream(string path) : base(path) { }

        public void setBlock(ref PkgBlock b) { m_block = b; }
        public void setAsynFile(IAsyncFile af)
        {
            m_asynfile = af;
        }

        /// <summary>
        /// Static, so it counts size mismatches across every instance of the class.
        /// </summary>
        static int sMsgbox = 0;
        public void OnReadSuccess(byte[] data, int len)
        {
            BlockInfo block = (BlockInfo)Api.BytesToStruct(data, new BlockInfo());
            // The header's size field includes the header itself, so the payload size is size
            // minus the struct size. For example, with a 16-byte BlockInfo and cSize 1000, a
            // header size of 1016 passes the check below.
            int dsize = (int)block.size - Marshal.SizeOf(block);
            // On a mismatch nothing is queued, and the sink is told the read failed.
            if (m_block.cSize != dsize)
            {
                Help_Update.WarningLn("Data error, size:" + block.size + ",actual size:" + len + "," + m_path.str);
                block.size = (uint)len;
                dsize = len - Marshal.SizeOf(block);
                sMsgbox++;
                OnReadFailed();
            }
            else
            {
                // Copies everything after the header and queues it with the block's sizes, flags
                // and seek. m_userdata is a boxed int; the default null is passed as 0.
                byte[] buffer = new byte[data.Length - Marshal.SizeOf(block)];
                System.Buffer.BlockCopy(data, Marshal.SizeOf(block), buffer, 0, data.Length - Marshal.SizeOf(block));
                Singleton<CDecodeThread>.Instance.AddDecompress(m_sink, buffer, (int)m_block.cSize, (int)m_block.fSize, m_block.flags, m_block.seek, (int)(m_userdata ?? 0));
            }
        }

        public void OnReadFailed()
        {
            // The sink is saved before Close sets m_sink to null, then told of the failure with a
            // null stream.
            IAsyncStreamSink sink = m_sink;
            Close();
            if (sink != null)
            {
                sink.OnRequest(null, m_userdata);
            }
        }

        /// <summary>
        /// Returns true at once if a stream already exists and false when no async file was set.
        /// Otherwise it returns whether the read could be queued.
        /// </summary>
        public bool Request(IAsyncStreamSink sink, object userdata = null)
        {
            if (m_stream != null)
            {
                return true;
            }

            if (m_asynfile == null)
            {
                return false;
            }

            m_sink = sink;
            m_userdata = userdata;
            // Reads the BlockInfo header and the cSize payload in one request, passing this object
            // as the last argument to the async file's Read.
            return m_asynfile.Read(m_block.fOffset, (int)(m_block.cSize + System.Runtime.InteropServices.Marshal.SizeOf(new BlockInfo())), this);
        }

        public override bool Open(uint flags = 273)
        {
            return false;
        }

        /// <summary>
        /// Only the stream and the sink are dropped; the async file and the block stay, so Request
        /// can be issued again.
        /// </summary>
        public override bool Close()
        {
            if (m_stream != null)
            {
                m_stream.Close();
                m_stream.Dispose();
                m_stream = null;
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
            return true;
        }

        public override bool Save(string Path, string newName)
        {
            if (m_stream == null)
                return false;
            // GetBuffer hands over the whole internal array, which can be longer than Length.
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
            if (m_stream == null)
                return -1;
            return m_stream.Read(buffer, offset, count);
        }

        public override int Read<T>(ref T sValue)
        {
            // Fills a struct of type T from the next Marshal.SizeOf(T) bytes by way of unmanaged
            // memory. If fewer bytes remain, the tail stays zero, and the return value is the
            // number of bytes actually read. A zero-size type returns 0 without touching the
            // stream.
            int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
            if (iSize == 0)
            {
                return 0;
            }
            if (m_stream == null)
                return -1;
            object obj = null;
            System.IntPtr pointer2 = System.Runtime.InteropServices.Marshal.AllocHGlobal(iSize);
            byte[] bytes = new byte[iSize];
            int needread = m_stream.Read(bytes, 0, iSize);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, pointer2, iSize);
                obj = System.Runtime.InteropServices.Marshal.PtrToStructure(pointer2, typeof(T));
            }
            finally
            {
                // Freed in finally so the unmanaged block is returned even if PtrToStructure
                // throws.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pointer2);
            }

            if (obj != null)
            {
                sValue = (T)obj;
            }
            return needread;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_stream == null)
                return;
            m_stream.Write(buffer, offset, count);
        }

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
        }

        /// read string

        public override bool ReadString(out string str, ref int length)
        {
            if (length == 0)
            {
                str = "";
                return false;
            }
            // A null stream or a position at the end gives false and an empty string. Otherwise at
            // most length - 1 bytes are read, ending at a CR; for length 3 and input "xyz" the
            // result is "xy" with length set to 2.
            if (m_stream == null || m_stream.Position >= m_stream.Length)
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
                            // A CR followed by anything other than LF steps back one byte, so that
                            // byte begins the next line.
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
                if (iCount >= (length - 1))	// Last one must been '\0'
                {
                    break;
                }
            }
            // After UTF-8 decoding, TrimEnd removes this terminator and any zero bytes left unused
            // at the end of temp.
            temp[iCount] = 0;
            length = iCount;
            string ret = System.Text.Encoding.UTF8.GetString(temp);
            str = ret.TrimEnd('\0');
            return true;
        }
    }
}
