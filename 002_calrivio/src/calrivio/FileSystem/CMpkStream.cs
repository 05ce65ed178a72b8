/*
 * Loads one file entry out of a package stream into memory and writes changed content back to
 * disk. SetStreamInfo binds the parent CStream and the entry's PkgBlock. Open or AsynOpen then
 * follows the chain of BlockInfo-headed blocks from block.fOffset and joins their payloads. If the
 * entry's flags ask for it, the joined bytes are decrypted and decompressed into m_memStream.
 * Read, Write, Seek and ReadString all work on that memory copy. Save and both AsynSave overloads
 * write it out through .new, .old and .temp side files and BsManager, and replace the target only
 * when no error is reported. The coroutine variants report their outcome through m_bRet, which
 * GetRet returns.
 */
using System.IO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using calrivio.Common;
using calrivio.Thread;
using calrivio.UpdateEngine;

namespace calrivio.FileSystem
{
    /// <summary>
    /// A CStream whose content is a MemoryStream holding one decoded package entry. m_stream is the
    /// package it reads from and m_block is the entry's descriptor.
    /// </summary>
    public class CMpkStream : CStream
    {
        /// <summary>
        /// Leaves the stream unbound; SetStreamInfo must supply the parent stream and the entry
        /// before Open can succeed.
        /// </summary>
        public CMpkStream()
        {
            m_memStream = new MemoryStream();
			m_bRet = false;
        }

        /// <summary>
        /// The name goes into m_path.str, which appears in the size warning logged by Open and
        /// AsynOpen.
        /// </summary>
        public CMpkStream(string name)
        {
            m_path.str = name;
            m_memStream = new MemoryStream();
			m_bRet = false;
        }

        /// <summary>
        /// Checks the entry before binding it: the parent must be non-null, the ISFILE flag set,
        /// and the data offset past the package header. An uncompressed entry needs cSize equal to
        /// fSize, so fSize 100 with cSize 90 is rejected. For a compressed entry any cSize of zero
        /// or more passes here, which is looser than Open's cSize != 0.
        /// </summary>
        public override bool SetStreamInfo(CStream stream, ref PkgBlock block)
        {
            if (stream == null)
                return false;

            // is a file
            if ((block.flags & PkgConst.PB_FLAG_ISFILE) == 0)
                return false;

            // data in difference position
            if ((uint)block.fOffset < Marshal.SizeOf(typeof(PkgHeader)))
                return false;

            // compressed size[0, filesize], decompress[filesize, 0]
            bool bSameSize = (((block.flags & PkgConst.PB_FLAG_ZIP_MASK) != 0)
                ? (block.cSize >= 0)
                : (block.cSize == block.fSize));
            if (!bSameSize)
                return false;

            // Close also closes the previously bound parent stream and nulls m_memStream, which is
            // why the next line recreates it before the new parent and block are stored.
            if (IsOpen()) Close();
            if (m_memStream == null) m_memStream = new MemoryStream();
            m_stream = stream;
            m_block = block;

            return true;
        }

        /// <summary>
        /// Repeats the SetStreamInfo checks against the stored block, then copies the block chain
        /// into a buffer, optionally decrypts and decompresses it, and rewinds m_memStream. It
        /// returns false on the first check that fails.
        /// </summary>
        public override bool Open(uint flags = 0x111)
        {
            if (m_stream == null)
                return false;

            // is a file
            if ((m_block.flags & PkgConst.PB_FLAG_ISFILE) == 0)
                return false;

            // data in difference position
            if ((uint)m_block.fOffset < Api.Size(typeof(PkgHeader)))
                return false;

            // compressed size[0, filesize], decompress[filesize, 0]
            bool bSameSize = ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) > 0 ? (m_block.cSize != 0)
                : (m_block.cSize == m_block.fSize));
            if (!bSameSize)
                return false;

            // Sizing m_memStream to fSize makes GetBuffer return an array of at least fSize bytes,
            // so uncompressed payloads can be copied straight into it.
            m_memStream.SetLength(m_block.fSize);

            // Scratch stream that receives the still-compressed bytes when the zip flag is set.
            MemoryStream memCmpStream = new MemoryStream();

            // the beginning of data
            m_stream.Seek((int)m_block.fOffset, SeekOrigin.Begin);
            // Reads the header of the first block, which sits at fOffset, into m_blkInfo for the
            // checks below.
            m_stream.Read(ref m_blkInfo);

            // check first data block
            if ((m_blkInfo.prevPos != 0)
                || ((uint)m_blkInfo.size < Api.Size(typeof(BlockInfo))))
            {
                // The first block must have no previous block and be at least as large as its own
                // BlockInfo header.
                return false;
            }
            // check other data blocks with next positon info
            if (((uint)m_blkInfo.size - Api.Size(typeof(BlockInfo)) > m_block.cSize)
                || (m_blkInfo.nextPos > 0
                    ? ((uint)m_blkInfo.size - Api.Size(typeof(BlockInfo)) >= m_block.cSize)
                    : ((uint)m_blkInfo.size - Api.Size(typeof(BlockInfo)) != m_block.cSize)))
            {
                // With payload = size minus header size: a payload larger than cSize fails. A
                // block that links onward must carry strictly less than cSize, and a final block
                // must carry exactly cSize. For example, with cSize 1000, a single block with a
                // 1000-byte payload and nextPos 0 passes, while the same block with nextPos set
                // fails.
                return false;
            }

            // check all data blocks
            if (m_blkInfo.nextPos == 0 && m_blkInfo.size != Marshal.SizeOf(m_blkInfo) + m_block.cSize)
            {
                // Logs when a single-block entry's size differs from header plus cSize. Loading
                // only stops if size and cSize differ by more than 256; for example, size 1040
                // against cSize 1000 continues.
                Help_Update.WarningLn("Data error, size:" + m_blkInfo.size + ",actual size:"
                    + (Marshal.SizeOf(m_blkInfo) + m_block.cSize) + "," + m_path.str);
                if (Math.Abs(m_blkInfo.size - m_block.cSize)>256)
                {
                    return false;
                }
            }

            // Starting at fOffset makes the first pass re-read the first header. The loop then
            // follows nextPos until it reaches 0.
            int nPos = (int)m_block.fOffset;
            BlockInfo blkInfo = m_blkInfo;
            // Payloads are written straight into the buffer of the stream the next stage reads:
            // m_memStream's own array for plain data, or memCmpStream's array (sized to cSize)
            // when compressed.
            byte[] cmpBuffer = m_memStream.GetBuffer();
            int nReadBytes = 0;
            if ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) != 0)
            {
                memCmpStream.SetLength(m_block.cSize);
                cmpBuffer = memCmpStream.GetBuffer();
            }

            // Reusable scratch array sized to the first block's payload; it is enlarged below when
            // a later block is bigger.
            byte[] blkBuffer = new byte[blkInfo.size - Marshal.SizeOf(blkInfo)];
            while (nPos > 0)
            {
                m_stream.Seek(nPos, SeekOrigin.Begin);
                m_stream.Read(ref blkInfo);
                int blkLength = (int)blkInfo.size - Marshal.SizeOf(blkInfo);
                // Stops before Buffer.BlockCopy could write past cmpBuffer or past cSize in total,
                // and before an empty or negative block could leave the position stuck.
                if (!IsChainBlockValid(blkInfo, nReadBytes, blkLength, cmpBuffer.Length))
                {
                    return false;
                }
                if (blkBuffer.Length < blkLength) blkBuffer = new byte[blkLength];
                m_stream.Read(blkBuffer,0,blkLength);
                // append buffer
                Buffer.BlockCopy(blkBuffer, 0, cmpBuffer,
                    nReadBytes, blkLength);

                // nReadBytes is the offset for the next block. Two blocks carrying 400 and 600
                // bytes with cSize 1000 fill bytes 0 to 399, then 400 to 999.
                nReadBytes += (int)blkInfo.size - Marshal.SizeOf(blkInfo);

                nPos = (int)blkInfo.nextPos;
            }

            // decrypt data
            if ((m_block.flags & PkgConst.PB_FLAG_CIPHER_MASK) != 0)
            {
                // Decrypts whichever buffer holds the joined bytes: the compressed scratch stream
                // when zipped, otherwise m_memStream. The cipher kind is the cipher flag bits
                // shifted down by 12, and the entry's seek value is passed along.
                if ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) != 0)
                {
                    byte[] tempBuffer = memCmpStream.GetBuffer();
                    Encrypt.decrypt(ref tempBuffer, (uint)memCmpStream.Length,
                        m_block.seek, (m_block.flags & PkgConst.PB_FLAG_CIPHER_MASK) >> 12);
                    memCmpStream.Write(tempBuffer, 0, tempBuffer.Length);
                    memCmpStream.Flush();
                }
                else
                {
                    byte[] tempBuffer = m_memStream.GetBuffer();
                    Encrypt.decrypt(ref tempBuffer, (uint)m_memStream.Length,
                        m_block.seek, (m_block.flags & PkgConst.PB_FLAG_CIPHER_MASK) >> 12);
                    m_memStream.Write(tempBuffer, 0, tempBuffer.Length);
                    m_memStream.Flush();
                }
            }

            // decompress data
            if ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) > 0)
            {
				// The compression kind is the zip flag bits shifted down by 8. m_memStream is
				// passed first and the joined compressed stream second.
				Compress decompress = new Compress();
                decompress.Decompress(m_memStream, memCmpStream,
                (m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) >> 8);
				
                m_memStream.Flush();
            }

            // Rewinds so the first Read returns the start of the decoded file.
            m_memStream.Seek(0, SeekOrigin.Begin);

			
            // The scratch stream is only needed during loading, so it is released here before
            // reporting success.
            memCmpStream.Close();
			memCmpStream.Dispose();
            return true;
        }

        /// <summary>
        /// Coroutine form of Open with the same checks and steps. Each failure sets m_bRet to false
        /// and ends the enumerator; the only yield is during decompression. Callers read GetRet
        /// once the enumerator has finished.
        /// </summary>
        public override IEnumerator AsynOpen(uint flags = 0x111)
        {
            if (m_stream == null)
            {
				m_bRet = false;
                yield break;
            }

            // is a file
            if ((m_block.flags & PkgConst.PB_FLAG_ISFILE) == 0)
            {
				m_bRet = false;
                yield break;
            }

            // data in difference position
            if ((uint)m_block.fOffset < Api.Size(typeof(PkgHeader)))
            {
				m_bRet = false;
                yield break;
            }

            // compressed size[0, filesize], decompress[filesize, 0]
            bool bSameSize = ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) > 0 ? (m_block.cSize != 0)
                : (m_block.cSize == m_block.fSize));
            if (!bSameSize)
            {
				m_bRet = false;
                yield break;
            }

            m_memStream.SetLength(m_block.fSize);

            MemoryStream memCmpStream = new MemoryStream();

            // the beginning of data
            m_stream.Seek((int)m_block.fOffset, SeekOrigin.Begin);
            m_stream.Read(ref m_blkInfo);

            // check first data block
            if ((m_blkInfo.prevPos != 0)
                || ((uint)m_blkInfo.size < Api.Size(typeof(BlockInfo))))
            {
				m_bRet = false;
                yield break;
            }
            // check other data blocks with next positon info
            if (((uint)m_blkInfo.size - Api.Size(typeof(BlockInfo)) > m_block.cSize)
                || (m_blkInfo.nextPos > 0
                    ? ((uint)m_blkInfo.size - Api.Size(typeof(BlockInfo)) >= m_block.cSize)
                    : ((uint)m_blkInfo.size - Api.Size(typeof(BlockInfo)) != m_block.cSize)))
            {
				m_bRet = false;
                yield break;
            }

            // check all data blocks
            if (m_blkInfo.nextPos == 0 && m_blkInfo.size != Marshal.SizeOf(m_blkInfo) + m_block.cSize)
            {
                Help_Update.WarningLn("Data error, size:" + m_blkInfo.size + ",actual size:"
                    + (Marshal.SizeOf(m_blkInfo) + m_block.cSize) + "," + m_path.str);
                if (Math.Abs(m_blkInfo.size - m_block.cSize)>256)
                {
					m_bRet = false;
                    yield break;

                }
            }

            int nPos = (int)m_block.fOffset;
            BlockInfo blkInfo = m_blkInfo;
            byte[] cmpBuffer = m_memStream.GetBuffer();
            int nReadBytes = 0;
            if ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) != 0)
            {
                memCmpStream.SetLength(m_block.cSize);
                cmpBuffer = memCmpStream.GetBuffer();
            }

            byte[] blkBuffer = new byte[blkInfo.size - Marshal.SizeOf(blkInfo)];
            while (nPos > 0)
            {
                m_stream.Seek(nPos, SeekOrigin.Begin);
                m_stream.Read(ref blkInfo);
                int blkLength = (int)blkInfo.size - Marshal.SizeOf(blkInfo);
                if (!IsChainBlockValid(blkInfo, nReadBytes, blkLength, cmpBuffer.Length))
                {
					m_bRet = false;
                    yield break;
                }
                if (blkBuffer.Length < blkLength) blkBuffer = new byte[blkLength];
                m_stream.Read(blkBuffer,0,blkLength);
                // append buffer
                Buffer.BlockCopy(blkBuffer, 0, cmpBuffer,
                    nReadBytes, blkLength);

                nReadBytes += (int)blkInfo.size - Marshal.SizeOf(blkInfo);

                nPos = (int)blkInfo.nextPos;
            }

            // decrypt data
            if ((m_block.flags & PkgConst.PB_FLAG_CIPHER_MASK) != 0)
            {
                if ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) != 0)
                {
                    byte[] tempBuffer = memCmpStream.GetBuffer();
                    Encrypt.decrypt(ref tempBuffer, (uint)memCmpStream.Length,
                        m_block.seek, (m_block.flags & PkgConst.PB_FLAG_CIPHER_MASK) >> 12);
                    memCmpStream.Write(tempBuffer, 0, tempBuffer.Length);
                    memCmpStream.Flush();
                }
                else
                {
                    byte[] tempBuffer = m_memStream.GetBuffer();
                    Encrypt.decrypt(ref tempBuffer, (uint)m_memStream.Length,
                        m_block.seek, (m_block.flags & PkgConst.PB_FLAG_CIPHER_MASK) >> 12);
                    m_memStream.Write(tempBuffer, 0, tempBuffer.Length);
                    m_memStream.Flush();
                }
            }

            // decompress data
            if ((m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) > 0)
            {
                    // The frame rate comes from the update engine and sets how long decompression
                    // pauses between steps.
                    float fps = ((CUpdateEngine)Api.GetUpdateEngine()).GetFps();
                    
                    // Delay in ms is the larger of m_MinTick and (1/m_TargetFrame − 1/fps)·1000.
                    // At 60 fps, (0.04545 − 0.01667)·1000 ≈ 28.8, which truncates to 28. At 30 fps
                    // the result is about 12.1, so the floor of 20 applies. At 22 fps or below, or
                    // at 0 (1/fps becomes infinity), the delay is also 20.
                    int delaytime = (int)Math.Max(m_MinTick, ((double)1 / m_TargetFrame - (double)1 / fps) * 1000);

                    Compress decompress = new Compress();
                    // Waits for AsynDecompress to complete before continuing, passing the computed
                    // delay.
                    yield return new WaitForIEnumerator(decompress.AsynDecompress(m_memStream, memCmpStream,
                        (m_block.flags & PkgConst.PB_FLAG_ZIP_MASK) >> 8,delaytime));

                m_memStream.Flush();
            }

            m_memStream.Seek(0, SeekOrigin.Begin);
			
            memCmpStream.Close();
			memCmpStream.Dispose();
			// This is the only place m_bRet becomes true in AsynOpen.
			m_bRet = true;	
            yield break;
        }

        /// <summary>
        /// Closes the parent package stream as well as the memory copy. Open needs SetStreamInfo
        /// again afterwards, because that is where m_memStream is recreated.
        /// </summary>
        public override bool Close()
        {
            if (m_stream != null)
            {
                m_stream.Close();
                m_stream=null;
            }
            if (m_memStream != null)
            {
                  m_memStream.Close();
                  m_memStream.Dispose();
                m_memStream = null;
            }

            return true;
        }

        /// <summary>
        /// m_memStream is touched only after m_stream is found non-null. SetStreamInfo sets both
        /// fields and Close clears both, which keeps them paired.
        /// </summary>
        public override bool IsOpen()
        {
            return m_stream != null && m_stream.IsOpen()
                && m_memStream.GetBuffer() != null;
        }

        /// <summary>
        /// Reports existence for any instance, bound or not.
        /// </summary>
        public override bool IsExist()
        {
            return true;
        }

        /// <summary>
        /// Backslashes become forward slashes and the target is Path + name by plain concatenation,
        /// so Path needs its own trailing separator. Path "/data/" with "a\\b.txt" gives
        /// "/data/a/b.txt". A failure to create directories only logs a warning.
        /// </summary>
        public override bool Save(string Path,string newName)
        {
            if (!IsOpen())
                return false;
			string filename = newName.Replace("\\","/");
			string relativepath = filename.Substring(filename.IndexOf("/")+1);
            string filenamePath = Path + filename;

            CPath parentPath = new CPath(filenamePath);
            string strParentDir = parentPath.getParentDir();
            if (strParentDir != string.Empty)
            {
                if (!CPath.CreateDirectoryRecursive(strParentDir))
                {
                    Help_Update.WarningLn("CMpkStream Save:CreateDirectoryRecursive:" + strParentDir);
                }
            }			
			bool ret=false;

            int tick = Api.GetTickCount();

            string newFileName = string.Format("{0}.new", filenamePath);
            string tempFileName = string.Format("{0}.temp", filenamePath);

            tick = Api.GetTickCount();
            // The .new file receives the whole array returned by m_memStream.GetBuffer().
            CFile.WriteAllBytes(newFileName, m_memStream.GetBuffer());

            tick = Api.GetTickCount();
            bool bException = false;
            try
            {
                // Hands BsManager.BsPatch the target, the .temp path and the .new path. Both a
                // thrown exception and a non-empty BsManager.GetMessage() count as failure.
                BsManager.BsPatch(filenamePath, tempFileName, newFileName);
            }
            catch (Exception e)
            {
                Help_Update.ErrorLn(string.Format("Save {0} Fail,{1} "
                , filenamePath
                , e.Message));

                bException = true;
            }
            
            if(!string.IsNullOrEmpty(BsManager.GetMessage()))
            {
                Help_Update.ErrorLn(string.Format("Save {0} Fail,{1} "
                , filenamePath
                , BsManager.GetMessage()));

                bException = true;
            }

            // On success the target is deleted and .temp is moved into its place. On failure only
            // .temp is removed, leaving the existing target untouched. The .new file is deleted
            // either way.
            if (!bException)
            {
                CFile.Delete(filenamePath);
                CFile.Move(tempFileName, filenamePath);
                ret=true;
            }
            else
            {
                CFile.Delete(tempFileName);
                ret=false;
            }
            //删除临时文件
            CFile.Delete(newFileName);

            tick = Api.GetTickCount();

			return ret;
        }

        /// <summary>
        /// Copies the existing target to .old, overwriting any earlier .old, then waits on
        /// BsManager.AsynBsPatch with .old, .temp and m_memStream. It applies the same
        /// replace-or-discard rule as Save, always deletes .old, and leaves the outcome in m_bRet.
        /// </summary>
        public override IEnumerator AsynSave(string Path, string newName)
        {
            if (!IsOpen())
            {
                m_bRet = false;
                yield break;
            }
			
			string filename = newName.Replace("\\","/");
			string relativepath = filename.Substring(filename.IndexOf("/")+1);
            string filenamePath = Path + filename;

            CPath parentPath = new CPath(filenamePath);
            string strParentDir = parentPath.getParentDir();
            if (strParentDir != string.Empty)
            {
                if (!CPath.CreateDirectoryRecursive(strParentDir))
                {
                    Help_Update.WarningLn("CMpkStream AsynSave:CreateDirectoryRecursive:" + strParentDir);
                }
            }			
			bool ret=true;

            string oldFileName = string.Format("{0}.old", filenamePath);
            string tempFileName = string.Format("{0}.temp", filenamePath);

            File.Copy(filenamePath, oldFileName, true);
			yield return new WaitForIEnumerator(BsManager.AsynBsPatch(oldFileName, tempFileName, m_memStream));
            if(!string.IsNullOrEmpty(BsManager.GetMessage()))
            {
                Help_Update.ErrorLn(string.Format("Save {0} Fail,{1} "
                , filenamePath
                , BsManager.GetMessage()));

                ret = false;
            }
            if (ret)
            {
                CFile.Delete(filenamePath);
                CFile.Move(tempFileName, filenamePath);
            }
            else
            {
                CFile.Delete(tempFileName);
            }
            CFile.Delete(oldFileName);

			m_bRet = ret;
        }
		/// <summary>
		/// When encodeFlags is non-zero, an encoded copy is built first and handed to the save
		/// helpers. After that, for any flags, the memory content is patched onto the target as in
		/// the other overload. Returning early when not open leaves m_bRet at its previous value.
		/// </summary>
		public override IEnumerator AsynSave(string Path, string newName,uint encodeFlags)
		{
			if (!IsOpen())
                yield break;

		    string filename = newName.Replace("\\","/");
			string relativepath = filename.Substring(filename.IndexOf("/")+1);
            string filenamePath = Path + filename;

			if(encodeFlags != 0)
			{
				//2、压缩
				uint compressflag = ((encodeFlags & 0x0f00) >> 8);
				byte[] MemBytes = m_memStream.GetBuffer();
				uint oldlength = (uint)m_memStream.Length;	
				long CompressLength = 0;
				MemoryStream memCmpStream = new MemoryStream();
					memCmpStream.SetLength(m_memStream.Length);
				    Compress compress = new Compress();
				    // The result is gathered in memCmpStream, and its length becomes the
				    // compressed length stored in the header.
				    yield return new WaitForIEnumerator(compress.AsynCompress((byte)compressflag, m_memStream, memCmpStream));
				    CompressLength = memCmpStream.Length;
					MemBytes = memCmpStream.GetBuffer();
				//压缩后文件长度
				uint compresslength = (uint)CompressLength;

				//3、加密
				uint cipherflag = ((encodeFlags & 0xf000) >> 12);
				// The random seek is drawn between 0 and the uncompressed length and is recorded
				// in the header next to the cipher kind.
				uint cipherSeek = (uint)CRandom.GetInt(0,oldlength);

				ulong position = 0;
				// Larger bodies are handled in 64 KiB chunks. A 150000-byte body gives chunks of
				// 65536, 65536 and 18928 bytes.
				if(memCmpStream.Length > 0x10000)
				{
					do
					{	
						byte[] tempbuffer = null;
						if(memCmpStream.Length-(int)position < 0x10000)
						{
							tempbuffer = new byte[memCmpStream.Length-(int)position];
						}
						else
						{
							tempbuffer = new byte[0x10000];
						}
						memCmpStream.Seek((int)position,SeekOrigin.Begin);
						memCmpStream.Read(tempbuffer, 0, tempbuffer.Length);
						// With no cipher, the chunk is copied into MemBytes, which is already
						// memCmpStream's buffer. The comparison below then finds no change and
						// nothing is rewritten.
						if(cipherflag != 0)
					    {
					        //加密
				            Encrypt.encrypt(ref tempbuffer, (uint)tempbuffer.Length, cipherSeek, (uint)cipherflag);
						}
						else
						{
							//直接拷贝
							Buffer.BlockCopy(tempbuffer, 0, MemBytes, (int)position,tempbuffer.Length);
						}
						//检查Buffer有没有改变，如果没有改变不写
						bool isequal = true;
						// A chunk is written back only when encryption changed at least one byte
						// compared with the buffer.
						for(int i = 0;i < (int)tempbuffer.Length;i++)
						{
							if(tempbuffer[i] != MemBytes[(ulong)i+position])
							{
								isequal = false;
								break;
							}
						}
						if(!isequal)
						{
							memCmpStream.Seek((int)position,SeekOrigin.Begin);
							memCmpStream.Write(tempbuffer,0,tempbuffer.Length);
						}
						position += (ulong)tempbuffer.Length;
						//长度为0终止循环
						
					}while(position < (ulong)memCmpStream.Length);
				}
				else
				{
					// Bodies of 64 KiB or less are handled in one piece, with the same encrypt,
					// compare and write-back steps.
					byte[] tempbuffer = new byte[memCmpStream.Length];
		            Buffer.BlockCopy(MemBytes, 0, tempbuffer, 0, tempbuffer.Length);
				    if(cipherflag != 0)
				    {
				        //加密
				        Encrypt.encrypt(ref tempbuffer, (uint)tempbuffer.Length, cipherSeek, (uint)cipherflag);
				    }
			        //检查Buffer有没有改变，如果没有改变不写
			        bool isequal = true;
			        for(int i = 0;i < (int)tempbuffer.Length;i++)
			        {
			        	if(tempbuffer[i] != MemBytes[(ulong)i+position])
			        	{
			        		isequal = false;
			        		break;
			        	}
			        }
			        if(!isequal)
			        {
		               memCmpStream.Seek(0,SeekOrigin.Begin);
		               memCmpStream.Write(tempbuffer,0,tempbuffer.Length);
					}
				}
		        // Header + body + 8 hash bytes, rounded up to a multiple of 4096; a total of 5000
		        // becomes 8192.
		        uint encodeSize = (((uint)calrivio.Common.EncodeFileStreamHeader.StructSize() +
		                          (uint)memCmpStream.Length+8)+0xfff)&0xfffff000; 
		        calrivio.Common.EncodeFileStreamHeader fileStreamHeader = new calrivio.Common.EncodeFileStreamHeader(
                    (uint)calrivio.Common.FILE_STREAM.PKG_FORMAT, encodeSize, oldlength, compresslength,
                     (byte)compressflag, (byte)cipherflag, cipherSeek);
		        // Rewinds so the body can be read out in full after the header has been written.
		        memCmpStream.Position = 0;
				
				//写文件流
				MemoryStream ms = new MemoryStream();
				// Encoded layout: header first, then the body, then the body hash widened to an
				// 8-byte ulong.
				ms.Write(fileStreamHeader.ToMemoryBlock(), 0, (int)calrivio.Common.EncodeFileStreamHeader.StructSize());
		        calrivio.Common.MemoryBlock bodyBlock = new calrivio.Common.MemoryBlock((int)memCmpStream.Length);
		        memCmpStream.Read(bodyBlock, 0, (int)memCmpStream.Length);
				// The hash is taken over the body after it has been converted to a string through
				// MemoryBlock's conversion.
				uint hashCheck = (uint)calrivio.Common.Algorithm.HashString((string)bodyBlock);
		        ms.Write(bodyBlock, 0, (int)memCmpStream.Length);
				ms.Write(BitConverter.GetBytes((ulong)hashCheck), 0, 8);
				
				
				//调用分类临时解压文件的函数		
	            string tmpFileDir = calrivio.Common.ConfigFile.Instance.dirInfo.FileIncrementsTmpDir;
	            
				// The encoded copy is written under the increments temp directory only when a
				// non-empty directory is configured, creating parent directories as needed.
				if(tmpFileDir.Length > 0)
				{
					CPath tmpfilePath = new CPath(tmpFileDir + filename);
		            string tmpstrParentDir = tmpfilePath.getParentDir();
	            	if (tmpstrParentDir != string.Empty)
		            {
		                if (!CPath.CreateDirectoryRecursive(tmpstrParentDir))
		                {
		                    Help_Update.WarningLn("CMpkStream AsynSave:CreateDirectoryRecursive:" 
		                        + tmpstrParentDir);
		                }
		            }			
		            ms.Seek(0, SeekOrigin.Begin);
		            // Only the first ms.Length bytes of the buffer are written, so unused capacity
		            // is not included.
		            CFile.WriteAllBytes(tmpFileDir + filename,ms.GetBuffer(),0, (int)ms.Length);
				}
				//结束调用分类		       
		        yield return new WaitForIEnumerator(ThreadCallUtility.AsyanSaveFileforSaveType(filename,ms));
				// ms is closed only after AsyanSaveFileforSaveType has finished with it.
				ms.Close();
			}
			
            // Patch stage: the raw memory is written to .new, and tempFileName is then pointed at
            // .new. The patch result therefore lands in .new, and that file replaces the target on
            // success or is deleted on failure.
            bool ret = true;           
            string newFileName = string.Format("{0}.new", filenamePath);
            string tempFileName = string.Format("{0}.temp", filenamePath);

            CPath parentPath = new CPath(filenamePath);
            string strParentDir = parentPath.getParentDir();
            if (strParentDir != string.Empty)
            {
                if (!CPath.CreateDirectoryRecursive(strParentDir))
                {
                    Help_Update.WarningLn("CMpkStream AsynSave:CreateDirectoryRecursive:" + strParentDir);
                }
            }
            CFile.WriteAllBytes(newFileName, m_memStream.GetBuffer());

            int tick = Api.GetTickCount();
            string oldFileName = string.Format("{0}.old", filenamePath);
            tempFileName = newFileName;

            File.Copy(filenamePath, oldFileName, true);
            yield return new WaitForIEnumerator(BsManager.AsynBsPatch(oldFileName, tempFileName, m_memStream));
            if (!string.IsNullOrEmpty(BsManager.GetMessage()))
            {
                Help_Update.ErrorLn(string.Format("Save {0} Fail,{1} "
                , filenamePath
                , BsManager.GetMessage()));

                ret = false;
            }
            if (ret)
            {
                CFile.Delete(filenamePath);
                CFile.Move(tempFileName, filenamePath);
            }
            else
            {
                CFile.Delete(tempFileName);
            }
            CFile.Delete(oldFileName);
            m_bRet = ret;

        }
        /// <summary>
        /// Reads from the decoded copy; returns 0 once Close has dropped it.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (m_memStream == null)
                return 0;

            return m_memStream.Read(buffer, offset, count);
        }

        /// <summary>
        /// Typed reads are not supported here; nothing is read and 0 is returned.
        /// </summary>
        public override int Read<T>(ref T sValue)
        {
            return 0;
        }

        /// <summary>
        /// Changes only the in-memory copy; they reach disk only through Save or AsynSave.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_memStream == null)
                return;

            m_memStream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Returns the new position cast to int.
        /// </summary>
        public override int Seek(int offset, SeekOrigin loc)
        {
            if (m_memStream == null)
                return 0;

            return (int)m_memStream.Seek(offset, loc);
        }

        public override bool SeekToBegin()
        {
            Seek(0, SeekOrigin.Begin);

            return true;
        }

        public override bool SeekToEnd()
        {
            Seek(0, SeekOrigin.End);

            return true;
        }

        /// <summary>
        /// Reports the entry's fSize rather than the memory stream's length, and SetLength changes
        /// only that descriptor field.
        /// </summary>
        public override uint Length
        {
            get { return m_block.fSize; }
        }
        public override void SetLength(uint value)
        {
            m_block.fSize = value;
        }
        /// <summary>
        /// Release is the same as Close, including closing the parent package stream.
        /// </summary>
        public override void Release()
        {
            Close();
        }

        // 多0字节读取操作，多读一个0结束字节
        public override bool ReadString(out string str, ref int length)
        {
            // Reads one line. On input, length is the buffer capacity including a terminating
            // zero, so at most length−1 bytes are kept; on output it is the number kept. A length
            // of 0 returns false with an empty string.
            if (length == 0)
            {
                str = "";
                return false;
            }

            // At end of stream the result is true with an empty string and length unchanged, just
            // as for an empty line.
            if (!(m_memStream.Position < m_memStream.Length))
            {
                str = "";
                return true;
            }

            byte[] readBuffer = new byte[length];
            byte[] pbBuffer = new byte[1];
            int realLength = 0;
            while (Read(pbBuffer, 0, 1) > 0)
            {
                // CR ends the line and a following LF is consumed. Any other byte after CR is
                // pushed back with Seek(-1). A lone LF is kept as text.
                if (pbBuffer[0] == 0x0D)
                {
                    byte[] extraBuffer = new byte[1];
                    if (Read(extraBuffer, 0, 1) > 0)
                    {
                        if (extraBuffer[0] != 0x0A)
                            Seek(-1, SeekOrigin.Current);
                        break;
                    }
                    break;
                }
                readBuffer[realLength++] = pbBuffer[0];

                // With length 5 and input "abcdef", four bytes are kept, giving "abcd" with length
                // 4; the rest stays for the next call.
                if (realLength >= (length - 1))
                    break;
            }
            // The zero terminator and any trailing zero bytes are removed by TrimEnd before the
            // string is returned.
            readBuffer[realLength] = 0;

            length = realLength;

            str = Encoding.UTF8.GetString(readBuffer).TrimEnd('\0');
            return true;
        }
		public override bool GetRet()
		{
			// Outcome of the most recent AsynOpen or AsynSave coroutine.
			return m_bRet;
		}

        // a chained block must carry data, stay within the entry size and fit the target buffer
        private bool IsChainBlockValid(BlockInfo blkInfo, int nReadBytes, int copyLength, int bufferLength)
        {
            // Done in long arithmetic so the subtractions cannot wrap. With cSize 1000 and 400
            // bytes already read, a block carrying 700 bytes fails because only 600 remain.
            long dataSize = (long)blkInfo.size - Marshal.SizeOf(blkInfo);
            return dataSize > 0
                && dataSize <= (long)m_block.cSize - nReadBytes
                && (long)copyLength <= (long)bufferLength - nReadBytes;
        }

        /// <summary>
        /// Parent package stream; Close closes it, so this object owns it once it is bound.
        /// </summary>
        CStream m_stream;

        PkgBlock m_block;

        /// <summary>
        /// Header of the entry's first block, as read by the latest Open or AsynOpen.
        /// </summary>
        BlockInfo m_blkInfo;

        /// <summary>
        /// Decoded file content served by Read, Write and Seek.
        /// </summary>
        MemoryStream m_memStream;

        /// <summary>
        /// Result flag written by the coroutine methods for GetRet.
        /// </summary>
        bool m_bRet;

        /// <summary>
        /// Lower bound, in milliseconds, on the per-step decompression delay in AsynOpen.
        /// </summary>
        int m_MinTick = 20;
               
        /// <summary>
        /// Target frames per second used in AsynOpen's delay formula.
        /// </summary>
        int m_TargetFrame=22;
      
    }
}
