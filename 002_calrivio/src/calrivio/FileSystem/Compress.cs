/*
 * Compresses and decompresses MemoryStreams with one of three codecs chosen by a mask: 0 copies
 * bytes unchanged, 1 uses LZMA and 2 uses BZip2. The constructor builds a table indexed by mask.
 * Each row holds a compressing delegate, a decompressing delegate and an enumerator-based routine.
 * Docompress, Decompress and AsynDecompress reject a null stream or a mask of 3 or more, then
 * dispatch through that table. The two decompress paths hold the instance's CMutex while the coder
 * runs. The enumerator path reports its outcome through m_bRet, which GetRet reads afterwards,
 * since an iterator cannot return a value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using calrivio;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
namespace calrivio.FileSystem
{
    public class Compress
    {
        /// <summary>
        /// Number of property bytes that compress_lzma writes first and that both LZMA decoders
        /// read back from the start of the input.
        /// </summary>
        int LZMA_PROP_SIZE = 5;
        public Compress()
        {
            // Row index equals mask; in rows 1 and 2 the Asyncompress slot holds the decompressing
            // coroutine, and that is what AsynDecompress runs.
            g_compressFuncTable = new CompressFunsTable[3] {
             new CompressFunsTable() {mask = 0, compress = new COMPRESS_FUNS( emptyCompress ), Asyncompress = new ASYNCOMPRESS_FUNS( AsynemptyCompress ), decompress = new COMPRESS_FUNS( emptyCompress )},
             new CompressFunsTable() {mask = 1, compress = new COMPRESS_FUNS( compress_lzma ), Asyncompress = new ASYNCOMPRESS_FUNS( Asyndecompress_lzma ), decompress = new COMPRESS_FUNS( decompress_lzma )},
             new CompressFunsTable() {mask = 2, compress = new COMPRESS_FUNS( compress_zlib ), Asyncompress = new ASYNCOMPRESS_FUNS( Asyndecompress_zlib ), decompress = new COMPRESS_FUNS( decompress_zlib ) }
         };

            s_mutex = new CMutex();
        }
        public bool Docompress(MemoryStream outBuffer, MemoryStream inBuffer, uint mask)
        {
            if (outBuffer == null || inBuffer == null || mask >= 3)
                return false;

            // The coders read the whole input from its start and write at the output's position.
            COMPRESS_FUNS funs = g_compressFuncTable[mask].compress;
            if (funs != null)
            {
                inBuffer.Seek(0, SeekOrigin.Begin);
                return funs(outBuffer, inBuffer);
            }
            // A row with no compress delegate reports success without writing output.
            return true;
        }

        public bool Decompress(MemoryStream outBuffer, MemoryStream inBuffer, uint mask)
        {
            if (outBuffer == null || inBuffer == null || mask >= 3)
                return false;

            COMPRESS_FUNS funs = g_compressFuncTable[mask].decompress;
            if (funs != null)
            {
                // The finally block releases the lock even if the coder throws; a false result
                // from the coder falls through to return false.
                s_mutex.Lock();
                try
                {
                    bool ret = funs(outBuffer, inBuffer);
                    if (ret)
                    {
                        return true;
                    }
                }
                finally
                {
                    s_mutex.Unlock();
                }
            }
            return false;
        }
        public IEnumerator AsynDecompress(MemoryStream outBuffer, MemoryStream inBuffer, uint mask,int nMaxTick)
        {
            if (outBuffer == null || inBuffer == null || mask >= 3)
            {
                m_bRet = false;
                yield break;
            }

            ASYNCOMPRESS_FUNS funs = g_compressFuncTable[mask].Asyncompress;
            if (funs != null)
            {
                // The lock stays held across the yield until the nested enumerator completes; if
                // the row has no routine, m_bRet keeps its previous value.
                s_mutex.Lock();
                yield return new WaitForIEnumerator(funs(outBuffer, inBuffer, nMaxTick));
                s_mutex.Unlock();
                m_bRet = true;
            }
            yield break;
        }

        //////////////////////////////////////
        private bool emptyCompress(MemoryStream outBuffer, MemoryStream inBuffer)
        {
            // Copies the smaller of the two lengths: with a 10-byte input and a 4-byte outBuffer,
            // 4 bytes from the input's start are written at outBuffer's position, and an empty
            // outBuffer gets nothing.
            uint size = inBuffer.Length < outBuffer.Length ? (uint)inBuffer.Length : (uint)outBuffer.Length;
            byte[] data = new byte[size];
            // GetBuffer throws if the MemoryStream was created without an exposable buffer.
            Buffer.BlockCopy(inBuffer.GetBuffer(), 0, data, 0, (int)size);
            outBuffer.Write(data, 0, (int)size);
            return true;
        }

        IEnumerator AsynemptyCompress(MemoryStream outBuffer, MemoryStream inBuffer, int nMaxTick)
        {
            uint size = inBuffer.Length < outBuffer.Length ? (uint)inBuffer.Length : (uint)outBuffer.Length;
            byte[] data = new byte[size];
            Buffer.BlockCopy(inBuffer.GetBuffer(), 0, data, 0, (int)size);
            outBuffer.Write(data, 0, (int)size);
            m_bRet = true;
            yield break;
        }

        ////////////////////////////////////
        private bool compress_zlib(MemoryStream outBuffer, MemoryStream inBuffer)
        {
            // Level 9 is the largest BZip2 block size; both streams stay open for the caller.
            BZip2.Compress(inBuffer, outBuffer, false, 9);
            return true;
        }
        private bool decompress_zlib(MemoryStream outBuffer, MemoryStream inBuffer)
        {
            // Reads from inBuffer's current position, because Decompress does not rewind it as
            // Docompress does.
            BZip2.Decompress(inBuffer, outBuffer, false);
            return true;
        }

        IEnumerator Asyndecompress_zlib(MemoryStream outBuffer, MemoryStream inBuffer,int nMaxTick)
        {
            // The whole BZip2 decode runs before the first yield, so the enumerator finishes in a
            // single step.
            BZip2.Decompress(inBuffer, outBuffer, false);
            m_bRet = true;
            yield break;
        }
        ///////////////////////////////////
        private bool compress_lzma(MemoryStream outBuffer, MemoryStream inBuffer)
        {
            // Each ID takes the value at the same index in properties; EndMarker true makes the
            // encoder close the stream with a marker.
            SevenZip.CoderPropID[] propIDs = 
				{
					SevenZip.CoderPropID.DictionarySize,
					SevenZip.CoderPropID.PosStateBits,
					SevenZip.CoderPropID.LitContextBits,
					SevenZip.CoderPropID.LitPosBits,
					SevenZip.CoderPropID.Algorithm,
					SevenZip.CoderPropID.NumFastBytes,
					SevenZip.CoderPropID.MatchFinder,
					SevenZip.CoderPropID.EndMarker
				};
            object[] properties = 
				{
                    23,
					2,
					3,
					2,
					1,
					32,
					"bt4",
					true
				};
            if (outBuffer == null || inBuffer == null)
                return false;

            // The output is the property bytes followed directly by the coded data with no length
            // field, which is the layout decompress_lzma expects.
            SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();
            encoder.SetCoderProperties(propIDs, properties);
            // Write the encoder properties
            encoder.WriteCoderProperties(outBuffer);
            // Encode the file
            encoder.Code(inBuffer, outBuffer, -1, -1, null);
            return true;
        }

        IEnumerator Asyndecompress_lzma(MemoryStream outBuffer, MemoryStream inBuffer, int nMaxTick)
        {
            if (outBuffer == null || inBuffer == null)
            {
                m_bRet = false;
                yield break;
            }

            SevenZip.Compression.LZMA.Decoder encoder = new SevenZip.Compression.LZMA.Decoder();
            Byte[] properties = new Byte[LZMA_PROP_SIZE];
            // Takes the first LZMA_PROP_SIZE bytes of the underlying buffer whatever the stream
            // position; an input shorter than that makes Array.Copy throw.
            Array.Copy(inBuffer.GetBuffer(), properties, LZMA_PROP_SIZE);
            encoder.SetDecoderProperties(properties);

            // Skips the property header so that decoding starts at the compressed data.
            inBuffer.Seek(LZMA_PROP_SIZE, SeekOrigin.Begin);
            // Decode the file
            yield return new WaitForIEnumerator( encoder.AsynCode(inBuffer, outBuffer, inBuffer.Length, outBuffer.Length, null, nMaxTick));
            m_bRet = true;
            yield break;
        }
        private bool decompress_lzma(MemoryStream outBuffer, MemoryStream inBuffer)
        {
            if (outBuffer == null || inBuffer == null)
                return false;

            SevenZip.Compression.LZMA.Decoder encoder = new SevenZip.Compression.LZMA.Decoder();
            Byte[] properties = new Byte[LZMA_PROP_SIZE];
            Array.Copy(inBuffer.GetBuffer(), properties, LZMA_PROP_SIZE);
            encoder.SetDecoderProperties(properties);

            // Decoding starts after the header, and the coder receives inBuffer.Length and
            // outBuffer's current length as its input and output sizes.
            inBuffer.Seek(LZMA_PROP_SIZE, SeekOrigin.Begin);
            // Decode the file
            encoder.Code(inBuffer, outBuffer, inBuffer.Length, outBuffer.Length, null);
            return true;
        }

        /// <summary>
        /// Only the coroutines write m_bRet, so the synchronous Docompress and Decompress leave it
        /// unchanged.
        /// </summary>
        public bool GetRet()
        {
            return m_bRet;
        }

        //////////////////////////////////////////
        CompressFunsTable[] g_compressFuncTable;
        /// <summary>
        /// This is an instance field, so it orders only the calls made on the same Compress object.
        /// </summary>
        CMutex s_mutex;
        bool m_bRet;
    };
}
