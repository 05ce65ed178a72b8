/*
 * Loads a whole file asynchronously and exposes its contents as a read-only in-memory stream,
 * undoing an optional encryption and compression layer first. Request opens the file through
 * AsynIoFrame with this object as the completion handler and asks for all of it in one read.
 * HandleReadSuccess either decodes a payload that starts with an EncodeFileStreamHeader or wraps
 * the raw bytes unchanged, then calls the sink's OnDecode and OnRequest and releases itself.
 * Because Release closes the object, m_stream can only be read during those sink callbacks;
 * afterwards the read, seek and length members return -1, false or 0.
 */
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using calrivio.Common;

namespace calrivio.FileSystem
{
    public class CAsyncEncodeFileStream : CStream, IAsyncFileHandler
    {
        /// <summary>
        /// While either this or m_stream is set, a further Request returns true without starting
        /// another read; Close clears both.
        /// </summary>
        IAsyncFile m_asynfile;
        MemoryStream m_stream;
        IAsyncStreamSink m_sink;

        public CAsyncEncodeFileStream() { }
        public CAsyncEncodeFileStream(string path) : base(path) { }

        /// <summary>
        /// Returns true when a read was queued, or when one is already under way or finished.
        /// Returns false if the async file cannot be created, opened or read; in that case
        /// m_asynfile is cleared.
        /// </summary>
        public bool Request(IAsyncStreamSink sink, object userdata = null)
        {
            if (m_asynfile != null || m_stream != null)
            {
                return true;
            }
            m_sink = sink;

            FileInfo file = new FileInfo(m_path.str);
            // The file length, cast to int, is the size of the single read, so the file has to fit
            // in the int range.
            int length = (int)file.Length;
            m_asynfile = AsynIoFrame.CreateAsyncFile();
            if (m_asynfile == null)
                return false;
            bool ret = m_asynfile.Open(m_path.str, EMOpenMode.READ, this);
            if (!ret)
            {
                m_asynfile = null;
                return false;
            }
            // Reads from offset 0 to the end in one request and passes userdata to this call.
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
            // The header is decoded only when the read holds at least a whole struct and its id
            // and ver match. Any other case falls through to the raw path at the end.
            EncodeFileStreamHeader header = new EncodeFileStreamHeader();

            if (len >= Marshal.SizeOf(header))
            {
                header = (EncodeFileStreamHeader)Api.BytesToStruct(data, header);
                if (header.id == 72 && header.ver == 1)
                {
                    // The flags hold two 4-bit fields: bits 8-11 are the compression value and
                    // bits 12-15 the encryption value. For flags 0x1300 these come out as 3 and 1,
                    // so both branches below run.
                    uint flags = header.flags;
                    uint fsize = header.fsize;
                    int lens = len - Marshal.SizeOf(header);
                    m_stream = new MemoryStream();
                    // m_stream is sized from the header's fsize before anything is copied.
                    m_stream.SetLength(fsize);

                    MemoryStream memstream = new MemoryStream();

                    // Without compression, the payload after the header is copied straight into
                    // m_stream's buffer. With compression, it goes into memstream, which is sized
                    // to the payload.
                    byte[] buffer = m_stream.GetBuffer();

                    if ((flags & 0x0F00) != 0)
                    {
                        memstream.SetLength(lens);
                        buffer = memstream.GetBuffer();
                    }

                    System.Buffer.BlockCopy(data, Marshal.SizeOf(header), buffer, 0, lens);

                    if ((flags & 0xF000) != 0)
                    {
                        // The key is a hash of KEY_BLOCK_BUFFER. decrypt works in place on the
                        // chosen stream's buffer and receives the encryption nibble as its last
                        // argument.
                        uint key = StringHash.hashString(EMPkgStruct_Def.KEY_BLOCK_BUFFER, 3);
                        if ((flags & 0x0F00) != 0)
                        {
                            byte[] name = memstream.GetBuffer();
                            Encrypt.decrypt(ref name, (uint)memstream.Length, key, (flags & 0xF000) >> 12);
                            memstream.Write(name, 0, (int)memstream.Length);
                            memstream.Seek(0, SeekOrigin.Begin);
                            memstream.Flush();
                        }
                        else
                        {
                            byte[] name = m_stream.GetBuffer();
                            Encrypt.decrypt(ref name, (uint)m_stream.Length, key, (flags & 0xF000) >> 12);
                            m_stream.Write(name, 0, (int)m_stream.Length);
                            m_stream.Flush();
                        }
                    }

                    // decompress
                    if ((flags & 0x0F00) != 0)
                    {
                        Compress com = new Compress();
                        // Runs only when the compression nibble is nonzero and passes it as the
                        // last argument, for example 3 when flags is 0x1300.
                        com.Decompress(m_stream, memstream, (flags & 0x0F00) >> 8);
                    }
                    m_stream.Seek(0, SeekOrigin.Begin);

                    memstream.Close();
                    memstream.Dispose();

                    // The sink gets OnDecode and then OnRequest with this stream. Release right
                    // after closes it, so the sink must take what it needs during these calls.
                    if (m_sink != null)
                    {
                        m_sink.OnDecode(this, userdata);
                        m_sink.OnRequest(this, userdata);
                    }
                    Release();
                    return;
                }
            }

            // This is the plain path. A read that is too short, or a header whose id or ver does
            // not match, is handed on exactly as read by wrapping the data array.
            m_stream = new MemoryStream(data);
            if (m_sink != null)
            {
                m_sink.OnDecode(this, userdata);
                m_sink.OnRequest(this, userdata);
            }
            Release();
        }

        public void HandleWriteSuccess(IAsyncFile file, ulong pos, int len, object userdata) { }
        public void HandleReadFailed(IAsyncFile file, uint err, ulong pos, int expect_bytes, object userdata)
        {
            // The sink is saved first because Close sets m_sink to null. It is then told of the
            // failure through OnRequest with a null stream.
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
            // Content only appears through Request, so opening directly always fails.
            return false;
        }

        /// <summary>
        /// Disposes the decoded stream, releases the async file and drops the sink, which puts the
        /// object back in the state Request expects.
        /// </summary>
        public override bool Close()
        {
            if (m_stream != null)
            {
                m_stream.Close();
                m_stream.Dispose();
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

        /// <summary>
        /// An open stream counts as existing. Otherwise an empty path gives false, and any other
        /// path is checked on disk.
        /// </summary>
        public override bool IsExist()
        {
            if (IsOpen()) return true;
            else if (m_path.str == string.Empty) return false;
            else return CFile.Exists(m_path.str);
        }

        public override bool Save(string Path, string newName)
        {
            if (m_stream == null)
                return false;
            // ToArray copies only the first Length bytes into a CMemoryStream, which does the
            // actual saving.
            CMemoryStream other = new CMemoryStream(m_stream.ToArray());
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
            // Reads one line of at most length - 1 bytes, stopping at a CR and consuming a
            // following LF; a lone LF is kept as data. For length 4 and input "abcdef" it reads
            // "abc", stops at iCount 3 and sets length to 3. For "ab\r\nc" it returns "ab" and
            // leaves the position at "c".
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
                            // A CR followed by anything other than LF steps back one byte, so that
                            // byte starts the next line.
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
            // After UTF-8 decoding, TrimEnd strips this terminator along with any unused zero
            // bytes at the end of temp.
            temp[iCount] = 0;
            length = iCount;
            string ret = System.Text.Encoding.UTF8.GetString(temp);
            str = ret.TrimEnd('\0');
            return true;
        }
    }
}
