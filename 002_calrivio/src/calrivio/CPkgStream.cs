/*
 * Serves one file entry of a package as an in-memory stream. SetStreamInfo binds a package stream
 * and an entry's PkgBlock descriptor. Open, or its coroutine form AsynOpen, then follows the
 * entry's chain of BlockInfo-headed blocks, decrypts and decompresses according to the entry
 * flags, and leaves the decoded bytes in m_memStream at position 0. Read, Seek, ReadString and the
 * Save/AsynSave family all work on that buffer, so Open must succeed before they return data. The
 * coroutine methods report their outcome through m_bRet, which callers read back with GetRet.
 */
namespace calrivio {
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using calrivio.Common;
using System;

namespace FileSystem {
    public class CPkgStream : CStream {
        public const uint E_PBF_ExistFile = 0x1;
        /// <summary>
        /// Bits 8 to 11 of an entry's flags hold the compression algorithm. For flags 0x2301,
        /// (flags &amp; 0x0F00) &gt;&gt; 8 is 3.
        /// </summary>
        private const uint PKG_FILE_COMPRESSALGUM = 0x0F00;
        /// <summary>
        /// Bits 12 to 15 hold the cipher. For flags 0x2301, (flags &amp; 0xF000) &gt;&gt; 12 is 2.
        /// </summary>
        private const uint PKG_FILE_ENCRYPTALGUM = 0xF000;
        /// <summary>
        /// Open mode for reading; passed as the default argument of Open and AsynOpen.
        /// </summary>
        private const uint F_RDWR = 0x111;
        /// <summary>
        /// Mode given to CFileStream.Open by the save methods to create and write the output file.
        /// </summary>
        private const uint F_CREATE_WR = 0x202;

        private CStream m_stream = null;
        /// <summary>
        /// Descriptor of the bound entry: flags, offset of its first block, compressed size cSize,
        /// decoded size fSize, and the seek value handed to decryption.
        /// </summary>
        private PkgBlock m_block;
        /// <summary>
        /// Header of the entry's first block, read and validated by Open and AsynOpen before the
        /// chain is walked.
        /// </summary>
        private BlockInfo m_blkInfo;
        /// <summary>
        /// Holds the decoded file. Close sets it to null, and SetStreamInfo creates a fresh one
        /// only when rebinding an open stream.
        /// </summary>
        private MemoryStream m_memStream = null;
        /// <summary>
        /// Result of the last AsynOpen or AsynSave, since a coroutine cannot return a bool.
        /// </summary>
        private bool m_bRet = false;
        /// <summary>
        /// Lower bound in milliseconds for the tick handed to asynchronous decompression.
        /// </summary>
        private int m_MinTick = 20;//线程最小间隔
        private int m_TargetFrame = 22;///< 目标帧率,必须比机器的上限小1左右
        public CPkgStream() {
            m_memStream = new MemoryStream();
            m_bRet = false;
        }
        public CPkgStream(string name) {
            m_path.str = name;
            m_memStream = new MemoryStream();
            m_bRet = false;
        }
        /// <summary>
        /// Validates the descriptor before storing it. The entry must exist and must start past the
        /// package header. An uncompressed entry's cSize must equal its fSize.
        /// </summary>
        public override bool SetStreamInfo(CStream stream, ref PkgBlock block) {
            if (stream == null) {
                return false;
            }
            if ((block.flags & E_PBF_ExistFile) == 0) {
                return false;
            }
            if (block.fOffset < Marshal.SizeOf(typeof(PkgHeader))) {
                return false;
            }
            bool bl = (block.flags & PKG_FILE_COMPRESSALGUM) != 0 ?
                (block.cSize >= 0) : (block.cSize == block.fSize);
            if (!bl) {
                return false;
            }
            // Rebinding an open stream closes it first and starts a new buffer for the next Open.
            if (IsOpen()) {
                Close();
                m_memStream = new MemoryStream();
            }
            m_stream = stream;
            m_block = block;
            return true;
        }
        /// <summary>
        /// Decodes synchronously. The validation here repeats SetStreamInfo, but it also rejects a
        /// compressed entry whose cSize is 0.
        /// </summary>
        public override bool Open(uint flags = F_RDWR) {
            if (m_stream == null) {
                return false;
            }
            if ((m_block.flags & E_PBF_ExistFile) == 0) {
                return false;
            }
            if (m_block.fOffset < Api.Size(typeof(PkgHeader))) {
                return false;
            }
            if (!((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0 ?
                m_block.cSize != 0 : m_block.cSize == m_block.fSize)) {
                return false;
            }
            // Sizes the output to the decoded length up front. Uncompressed data is copied
            // straight into this buffer.
            m_memStream.SetLength(m_block.fSize);
            MemoryStream cacheStream = new MemoryStream();
            // Only the first block header is read here, to validate it. The loop below seeks back
            // to fOffset and reads it again, so the first block's payload is copied too.
            m_stream.Seek((int)m_block.fOffset, SeekOrigin.Begin);
            m_stream.Read(ref m_blkInfo);
            // A first block must not have a predecessor, and its size includes its own header.
            if (m_blkInfo.prevPos != 0 || m_blkInfo.size < Api.Size(typeof(BlockInfo))) {
                return false;
            }
            if (m_blkInfo.size - Api.Size(typeof(BlockInfo)) > m_block.cSize) {
                return false;
            }
            // With a next block, the first payload must be strictly shorter than cSize. Without
            // one, it must equal cSize.
            if (!(m_blkInfo.nextPos > 0 ? (m_blkInfo.size - Api.Size(typeof(BlockInfo)) < m_block.cSize) : (m_blkInfo.size - Api.Size(typeof(BlockInfo)) == m_block.cSize))) {
                return false;
            }
            // A single block's size mismatch is only logged when the difference stays within 256
            // bytes. A chained entry's first block carries only part of cSize, so it is not checked.
            if (m_blkInfo.nextPos == 0 && !(m_blkInfo.size == Marshal.SizeOf(m_blkInfo) + m_block.cSize)) {
                Help_Update.WarningLn("Data error, size:" + m_blkInfo.size + ",actual size:" + (Marshal.SizeOf(m_blkInfo) + m_block.cSize) + "," + m_path.str);
                // Failure compares the header-inclusive size to cSize directly. Any gap up to 256
                // is logged above and then accepted.
                if (Math.Abs(m_blkInfo.size - m_block.cSize) > 256) {
                    return false;
                }
            }
            int offset = (int)m_block.fOffset;
            BlockInfo blkInfo = m_blkInfo;
            byte[] buffer = m_memStream.GetBuffer();
            int pos = 0;
            // Compressed data is gathered in cacheStream, sized to cSize, and decoded into
            // m_memStream later.
            if ((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0) {
                cacheStream.SetLength(m_block.cSize);
                buffer = cacheStream.GetBuffer();
            }
            // Each block copies its own payload length; the buffer grows for a longer block.
            byte[] tempbuf = new byte[blkInfo.size - Marshal.SizeOf(blkInfo)];
            // Follows nextPos until it is 0, appending payloads in order. Example with cSize 1000:
            // a block of header+600 fills bytes 0 to 599, and a next block of header+400 fills
            // bytes 600 to 999.
            while (offset > 0) {
                m_stream.Seek(offset, SeekOrigin.Begin);
                m_stream.Read(ref blkInfo);
                long blkDataLen = blkInfo.size - Marshal.SizeOf(blkInfo);
                // Stop if a block's length is negative, if an empty block still points onward, or
                // if this block's length would overrun the buffer.
                if (blkDataLen < 0 || (blkDataLen == 0 && blkInfo.nextPos != 0) ||
                    blkDataLen > buffer.Length - pos) {
                    return false;
                }
                if (tempbuf.Length < blkDataLen) tempbuf = new byte[blkDataLen];
                m_stream.Read(tempbuf, 0, (int)blkDataLen);
                System.Buffer.BlockCopy(tempbuf, 0, buffer, pos, (int)blkDataLen);
                pos += (int)blkDataLen;
                offset = (int)blkInfo.nextPos;
            }
            // Decryption happens in place on whichever buffer holds the gathered bytes. It uses
            // the cipher id from bits 12 to 15 and the entry's seek value.
            if ((m_block.flags & PKG_FILE_ENCRYPTALGUM) > 0) {
                // 对加密处理
                if ((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0) {
                    // 如果压缩先解密放到 cacheStream中
                    byte[] decryptBuff = cacheStream.GetBuffer();
                    Encrypt.decrypt(ref decryptBuff, (uint)cacheStream.Length, m_block.seek, (m_block.flags & PKG_FILE_ENCRYPTALGUM) >> 12);
                    cacheStream.Write(decryptBuff, 0, (int)cacheStream.Length);
                    cacheStream.Flush();
                    cacheStream.Seek(0, SeekOrigin.Begin);
                } else {
                    // 否则直接在m_memStream中解密
                    byte[] decryptBuff = m_memStream.GetBuffer();
                    Encrypt.decrypt(ref decryptBuff, (uint)m_memStream.Length, m_block.seek, (m_block.flags & PKG_FILE_ENCRYPTALGUM) >> 12);
                    m_memStream.Write(decryptBuff, 0, (int)m_memStream.Length);
                    m_memStream.Flush();
                }
            }
            // Decompression runs after decryption. It receives m_memStream first and cacheStream
            // second, the same output-first order AsynSave uses with Docompress.
            if ((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0) {
                Compress compress = new Compress();
                compress.Decompress(m_memStream, cacheStream, (m_block.flags & PKG_FILE_COMPRESSALGUM) >> 8);
                m_memStream.Flush();
            }
            // Rewinds so reads start at the first decoded byte. cacheStream is only scratch space
            // and is released here.
            m_memStream.Seek(0, SeekOrigin.Begin);
            cacheStream.Close();
            cacheStream.Dispose();
            return true;
        }
        /// <summary>
        /// Runs the same steps as Open as a coroutine. Each failure sets m_bRet to false and ends,
        /// and success sets it to true at the very end, so GetRet is meaningful only after the
        /// coroutine finishes.
        /// </summary>
        public override IEnumerator AsynOpen(uint flags = F_RDWR) {
            if (m_stream == null) {
                m_bRet = false;
                yield break;
            }
            if ((m_block.flags & E_PBF_ExistFile) == 0) {
                m_bRet = false;
                yield break;
            }
            if (m_block.fOffset < Api.Size(typeof(PkgHeader))) {
                m_bRet = false;
                yield break;
            }
            if (!((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0 ?
                m_block.cSize != 0 : m_block.cSize == m_block.fSize)) {
                m_bRet = false;
                yield break;
            }
            m_memStream.SetLength(m_block.fSize);
            MemoryStream cacheStream = new MemoryStream();
            m_stream.Seek((int)m_block.fOffset, SeekOrigin.Begin);
            m_stream.Read(ref m_blkInfo);
            if (m_blkInfo.prevPos != 0 || m_blkInfo.size < Api.Size(typeof(BlockInfo))) {
                m_bRet = false;
                yield break;
            }
            if (m_blkInfo.size - Api.Size(typeof(BlockInfo)) > m_block.cSize) {
                m_bRet = false;
                yield break;
            }
            if (!(m_blkInfo.nextPos > 0 ? (m_blkInfo.size - Api.Size(typeof(BlockInfo)) < m_block.cSize) : (m_blkInfo.size - Api.Size(typeof(BlockInfo)) == m_block.cSize))) {
                m_bRet = false;
                yield break;
            }
            if (m_blkInfo.nextPos == 0 && !(m_blkInfo.size == Marshal.SizeOf(m_blkInfo) + m_block.cSize)) {
                Help_Update.WarningLn("Data error, size:" + m_blkInfo.size + ",actual size:" + (Marshal.SizeOf(m_blkInfo) + m_block.cSize) + "," + m_path.str);

                if (Math.Abs(m_blkInfo.size - m_block.cSize) > 256) {
                    m_bRet = false;
                    yield break;
                }
            }
            int offset = (int)m_block.fOffset;
            BlockInfo blkInfo = m_blkInfo;
            byte[] buffer = m_memStream.GetBuffer();
            int pos = 0;
            if ((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0) {
                cacheStream.SetLength(m_block.cSize);
                buffer = cacheStream.GetBuffer();
            }
            // As in Open, every block copies its own payload length.
            byte[] tempbuf = new byte[blkInfo.size - Marshal.SizeOf(blkInfo)];
            while (offset > 0) {
                m_stream.Seek(offset, SeekOrigin.Begin);
                m_stream.Read(ref blkInfo);
                long blkDataLen = blkInfo.size - Marshal.SizeOf(blkInfo);
                if (blkDataLen < 0 || (blkDataLen == 0 && blkInfo.nextPos != 0) ||
                    blkDataLen > buffer.Length - pos) {
                    m_bRet = false;
                    yield break;
                }
                if (tempbuf.Length < blkDataLen) tempbuf = new byte[blkDataLen];
                m_stream.Read(tempbuf, 0, (int)blkDataLen);
                System.Buffer.BlockCopy(tempbuf, 0, buffer, pos, (int)blkDataLen);
                pos += (int)blkDataLen;
                offset = (int)blkInfo.nextPos;
            }
            if ((m_block.flags & PKG_FILE_ENCRYPTALGUM) > 0) {
                // 对加密处理
                if ((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0) {
                    // 如果压缩先解密放到 cacheStream中
                    byte[] decryptBuff = cacheStream.GetBuffer();
                    Encrypt.decrypt(ref decryptBuff, (uint)cacheStream.Length, m_block.seek, (m_block.flags & PKG_FILE_ENCRYPTALGUM) >> 12);
                    cacheStream.Write(decryptBuff, 0, (int)cacheStream.Length);
                    cacheStream.Flush();
                    cacheStream.Seek(0, SeekOrigin.Begin);
                } else {
                    // 否则直接在m_memStream中解密
                    byte[] decryptBuff = m_memStream.GetBuffer();
                    Encrypt.decrypt(ref decryptBuff, (uint)m_memStream.Length, m_block.seek, (m_block.flags & PKG_FILE_ENCRYPTALGUM) >> 12);
                    m_memStream.Write(decryptBuff, 0, (int)m_memStream.Length);
                    m_memStream.Flush();
                }
            }
            if ((m_block.flags & PKG_FILE_COMPRESSALGUM) > 0) {
                Compress compress = new Compress();

                float fps = CoroutineManager.Instance.GetFps();
                // Tick is the spare frame time in ms, at least m_MinTick. At 60 fps, (1/22 −
                // 1/60)·1000 ≈ 28.8 gives 28. At 30 fps it is about 12.1, so 20 is used. At 22 fps
                // or lower, including 0 where 1/fps is infinite, it is also 20.
                int newTick = (int)Math.Max(m_MinTick, (1d / m_TargetFrame - 1d / fps) * 1000);
                yield return new WaitForIEnumerator(compress.AsynDecompress(m_memStream, cacheStream, (m_block.flags & PKG_FILE_COMPRESSALGUM) >> 8, newTick));

                m_memStream.Flush();
            }
            m_memStream.Seek(0, SeekOrigin.Begin);
            cacheStream.Close();
            cacheStream.Dispose();
            m_bRet = true;
        }
        /// <summary>
        /// Drops the reference to the package stream without closing it, and discards the decoded
        /// buffer.
        /// </summary>
        public override bool Close() {
            // The package stream belongs to the package that handed it over, which closes it.
            m_stream = null;
            if (m_memStream != null) {
                m_memStream.Close();
                m_memStream.Dispose();
                m_memStream = null;
            }
            return true;
        }
        /// <summary>
        /// Checks m_stream first; after Close both references are null, so the short-circuit avoids
        /// touching m_memStream.
        /// </summary>
        public override bool IsOpen() {
            return m_stream != null && (m_stream.IsOpen() && m_memStream.GetBuffer() != null);
        }
        /// <summary>
        /// Always reports existence; the entry's validity is checked only by SetStreamInfo and
        /// Open.
        /// </summary>
        public override bool IsExist() {
            return true;
        }
        /// <summary>
        /// Writes the whole decoded buffer from its start, regardless of the current read position,
        /// to Path concatenated with Name. Any existing file is deleted first.
        /// </summary>
        public override bool Save(string Path, string Name) {
            if (!IsOpen()) return false;
            string szFileName = string.Format("{0}{1}", Path, Name);
            CPath p = new CPath(szFileName, true, 0, 0);
            string parentDir = p.getParentDir();
            if (parentDir != string.Empty) {
                if (!CPath.CreateDirectoryRecursive(parentDir)) {
                    Help_Update.WarningLn("CPkgStream Save:CreateDirectoryRecursive:" + parentDir);
                }
            }
            if (CFile.Exists(szFileName)) {
                CFile.Delete(szFileName);
            }
            CFileStream fs = new CFileStream(szFileName);
            bool ret = false;
            try {
                ret = fs.Open(F_CREATE_WR);
            } catch (Exception e) {
                Help_Update.WarningLn(e.Message);
            }
            int nLenBefore = (int)fs.Length;
            fs.Write(m_memStream.GetBuffer(), 0, (int)m_memStream.Length);
            int nLenAfter = (int)fs.Length;
            // Success needs the open to have succeeded and the file to have grown by exactly the
            // decoded length.
            bool retCopy = nLenAfter - nLenBefore == m_memStream.Length;
            bool retClose = fs.Close();
            bool retSave = ret ? retCopy : false;
            fs.Close();
            return retSave;
        }
        /// <summary>
        /// Reads from the decoded buffer, returning 0 once Close has run.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) {
            if (m_memStream == null) return 0;
            return m_memStream.Read(buffer, offset, count);
        }
        /// <summary>
        /// Struct reads are not served by this stream. It always returns 0 and leaves the position
        /// unchanged.
        /// </summary>
        public override int Read<T>(ref T sValue) {
            return 0;
        }
        public override void Write(byte[] buffer, int offset, int count) {
            if (m_memStream == null) return;
            m_memStream.Write(buffer, offset, count);
        }
        public override int Seek(int offset, SeekOrigin loc) {
            if (m_memStream == null) return 0;
            return (int)m_memStream.Seek(offset, loc);
        }
        public override bool SeekToBegin() {
            Seek(0, SeekOrigin.Begin);
            return true;
        }
        public override bool SeekToEnd() {
            Seek(0, SeekOrigin.End);
            return true;
        }
        /// <summary>
        /// Reports the descriptor's fSize, not m_memStream's length. SetLength changes only that
        /// recorded size, which the next Open uses to size its buffer.
        /// </summary>
        public override uint Length { get { return m_block.fSize; } }
        public override void SetLength(uint value) { m_block.fSize = value; }

        public override void Release() {
            Close();
        }
        /// <summary>
        /// Reads one line ended by CR, consuming a following LF if present. A lone LF is kept as
        /// data. length is the capacity including the terminator and returns the byte count. For
        /// bytes "ab\r\ncd" and length 10, str is "ab", length becomes 2, and the position lands on
        /// 'c'.
        /// </summary>
        public override bool ReadString(out string str, ref int length) {
            if (length == 0) {
                str = "";
                return false;
            }

            // At end of data it still returns true, with an empty string; only length 0 returns
            // false.
            if (m_memStream.Position >= m_memStream.Length) {
                str = "";
                return true;
            }

            byte[] value = new byte[length];
            byte[] buffer = new byte[1];
            int idx = 0;

            while (Read(buffer, 0, 1) > 0) {
                if (buffer[0] == 13) {
                    byte[] newLineChar = new byte[1];
                    if (Read(newLineChar, 0, 1) > 0) {
                        if (newLineChar[0] != 10) {
                            Seek(-1, SeekOrigin.Current);
                        }
                    }
                    break;
                } else {
                    value[idx++] = buffer[0];
                    // Stops one byte short of length so value[idx] below stays in range. With
                    // length 5, at most 4 bytes are read.
                    if (idx >= length - 1)    //预留byte大小给'\0'
                        break;
                }
            }

            value[idx] = 0;     //writer 'end of string flag'
            length = idx;

            // convert to string, trim trailing '\0' chars
            string text = System.Text.Encoding.UTF8.GetString(value);
            char[] trims = new char[1];
            str = text.TrimEnd(trims);

            return true;
        }
        /// <summary>
        /// Returns the outcome of the last AsynOpen or AsynSave coroutine.
        /// </summary>
        public override bool GetRet() {
            return m_bRet;
        }

        /// <summary>
        /// AsynSave with encodeFlags, run to its end at once.
        /// </summary>
        public override bool Save(string Path, string newName, uint encodeFlags) {
            if ((encodeFlags & (PKG_FILE_COMPRESSALGUM | PKG_FILE_ENCRYPTALGUM)) == 0) {
                return Save(Path, newName);
            }
            // Drives the coroutine to completion on the calling thread. Its yielded wait objects
            // are ignored, so the result is in m_bRet when the loop ends.
            IEnumerator it = AsynSave(Path, newName, encodeFlags);
            while (it.MoveNext()) {
            }
            return m_bRet;
        }

        /// <summary>
        /// Plain save as a coroutine that finishes in one step. Unlike Save, it does not check
        /// IsOpen first.
        /// </summary>
        public override IEnumerator AsynSave(string Path, string newName) {

            // Path separators are normalised to '/' before the parent directory is derived.
            string szFileName = string.Format("{0}{1}", Path, newName).Replace("\\", "/");
            CPath p = new CPath(szFileName, true, 0, 0);
            string parentDir = p.getParentDir();
            if (parentDir != string.Empty) {
                if (!CPath.CreateDirectoryRecursive(parentDir)) {
                    Help_Update.WarningLn("CPkgStream AsynSave:CreateDirectoryRecursive:" + parentDir);
                }
            }
            if (CFile.Exists(szFileName)) {
                CFile.Delete(szFileName);
            }
            CFileStream fs = new CFileStream(szFileName);
            bool ret = false;

            ret = fs.Open(F_CREATE_WR);

            int nLenBefore = (int)fs.Length;
            fs.Write(m_memStream.GetBuffer(), 0, (int)m_memStream.Length);
            int nLenAfter = (int)fs.Length;
            bool retCopy = nLenAfter - nLenBefore == m_memStream.Length;
            bool retClose = fs.Close();
            m_bRet = ret ? retCopy : false;

            if (!ret) {
                Help_Update.ErrorLn("CPkgStream AsynSave: Open Fail,szFileName=" + szFileName);
            }
            if (!retCopy) {
                Help_Update.ErrorLn("CPkgStream AsynSave: Write Fail,szFileName=" + szFileName);
            }
            fs.Close();
            yield break;
        }
        /// <summary>
        /// Saves with encodeFlags in the package's own terms: bits 8 to 11 name the compression
        /// and bits 12 to 15 the cipher, as in a block's flags. Without them it is AsynSave; with
        /// them the file is an EncodeFileStreamHeader (id 'H', ver 1, the flags, the decoded size)
        /// followed by the data compressed and then encrypted, which CAsyncEncodeFileStream reads.
        /// </summary>
        public override IEnumerator AsynSave(string Path, string newName, uint encodeFlags) {
            // With neither compression nor cipher bits set, the plain coroutine is delegated to
            // and the file carries no header.
            if ((encodeFlags & (PKG_FILE_COMPRESSALGUM | PKG_FILE_ENCRYPTALGUM)) == 0) {
                yield return new WaitForIEnumerator(AsynSave(Path, newName));
                yield break;
            }
            string szFileName = string.Format("{0}{1}", Path, newName).Replace("\\", "/");
            if (CFile.Exists(szFileName)) {
                CFile.Delete(szFileName);
            }
            uint encryptFlags = (encodeFlags & PKG_FILE_ENCRYPTALGUM) >> 12;    //加解密配置
            uint compressFlags = (encodeFlags & PKG_FILE_COMPRESSALGUM) >> 8;   //压缩配置
            MemoryStream cacheStream = new MemoryStream();
            CPath p = new CPath(szFileName, true, 0, 0);
            string parentDir = p.getParentDir();
            if (parentDir != string.Empty) {
                if (!CPath.CreateDirectoryRecursive(parentDir)) {
                    Help_Update.WarningLn("CPkgStream AsynSave:CreateDirectoryRecursive:" + parentDir);
                }
            }
            // Copies exactly Length bytes, since GetBuffer can return an array longer than the
            // data.
            byte[] data = new byte[m_memStream.Length];
            System.Buffer.BlockCopy(m_memStream.GetBuffer(), 0, data, 0, data.Length);
            if (compressFlags > 0) {
                Compress compress = new Compress();
                MemoryStream zipStream = new MemoryStream();
                // Docompress takes the output stream first, and its result replaces data. One
                // frame is yielded after compressing.
                if (!compress.Docompress(zipStream, new MemoryStream(data, 0, data.Length, false, true), compressFlags)) {
                    Help_Update.ErrorLn("CPkgStream AsynSave: Compress Fail,szFileName=" + szFileName);
                    m_bRet = false;
                    yield break;
                }
                data = zipStream.ToArray();
                yield return new WaitForOneFrame();
            }
            // Encryption runs after compression with a key hashed from KEY_BLOCK_BUFFER. Empty
            // data is left as is.
            if (encryptFlags > 0 && data.Length > 0) {
                Encrypt.encrypt(ref data, (uint)data.Length, StringHash.hashString(EMPkgStruct_Def.KEY_BLOCK_BUFFER, 3), encryptFlags);
            }
            EncodeFileStreamHeader fileStreamHeader = new EncodeFileStreamHeader();
            fileStreamHeader.id = (uint)EMCodeFile.EncodeFileID;
            fileStreamHeader.ver = (uint)EMCodeFile.EncodeFileVer;
            fileStreamHeader.flags = encodeFlags;
            // The header records the decoded length, not the stored one, so a reader can size its
            // output before decoding.
            fileStreamHeader.fsize = (uint)m_memStream.Length;
            byte[] header = Api.StructToBytes(fileStreamHeader);
            cacheStream.Write(header, 0, header.Length);
            cacheStream.Write(data, 0, data.Length);

            CFileStream fs = new CFileStream(szFileName);
            bool ret = false;
            ret = fs.Open(F_CREATE_WR);
            int nLenBefore = (int)fs.Length;
            // cacheStream always holds at least the header here, so the written length is the
            // header plus the encoded data.
            long nWriteLen = cacheStream.Length > 0 ? cacheStream.Length : m_memStream.Length;
            if (cacheStream.Length > 0)
                fs.Write(cacheStream.GetBuffer(), 0, (int)cacheStream.Length);
            else
                fs.Write(m_memStream.GetBuffer(), 0, (int)m_memStream.Length);
            int nLenAfter = (int)fs.Length;
            bool retCopy = nLenAfter - nLenBefore == nWriteLen;
            bool retClose = fs.Close();
            m_bRet = ret ? retCopy : false;

            if (!ret) {
                Help_Update.ErrorLn("CPkgStream AsynSave: Open Fail,szFileName=" + szFileName);
            }
            if (!retCopy) {
                Help_Update.ErrorLn("CPkgStream AsynSave: Write Fail,szFileName=" + szFileName);
            }
            fs.Close();
        }
    }
}
}
