// Stand-in for the LZMA coder of the 7-Zip LZMA SDK (SevenZip.Compression.LZMA.Encoder and
// Decoder), which no package registry serves. It implements the SDK interfaces that
// 002_calrivio/src/SevenZip declares, the project's AsynCode among them, and hands the data work
// to SharpCompress's LZMA streams. The data is plain LZMA: a 5-byte properties header written by
// WriteCoderProperties, then the coded stream. Of the coder properties it takes the dictionary
// size, the number of fast bytes and the end marker; literal and position bits are SharpCompress's
// (lc 3, lp 0, pb 2), and the header says so to any decoder.
using System;
using System.Collections;
using System.IO;
using calrivio;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    /// <summary>
    /// Compresses a stream to raw LZMA data; the properties header is written apart, by
    /// WriteCoderProperties.
    /// </summary>
    public class Encoder : ICoder, ISetCoderProperties, IWriteCoderProperties
    {
        private int m_nDictionarySize = 1 << 22;
        private int m_nNumFastBytes = 32;
        private bool m_bEndMarker = false;

        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length && i < properties.Length; i++)
            {
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize:
                        m_nDictionarySize = (int)properties[i];
                        break;
                    case CoderPropID.NumFastBytes:
                        m_nNumFastBytes = (int)properties[i];
                        break;
                    case CoderPropID.EndMarker:
                        m_bEndMarker = (bool)properties[i];
                        break;
                }
            }
        }

        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream lzma = new LzmaStream(GetProperties(), false, Stream.Null))
            {
                byte[] props = lzma.Properties;
                outStream.Write(props, 0, props.Length);
            }
        }

        public void Code(Stream inStream, Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress)
        {
            IEnumerator it = AsynCode(inStream, outStream, inSize, outSize, progress, int.MaxValue);
            while (it.MoveNext())
            {
            }
        }

        /// <summary>
        /// Codes inSize bytes (-1: to the end of inStream), yielding a WaitForOneFrame whenever
        /// nMaxTick milliseconds have passed in the current frame.
        /// </summary>
        public IEnumerator AsynCode(Stream inStream, Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress, int nMaxTick)
        {
            long outStart = outStream.CanSeek ? outStream.Position : 0;
            using (LzmaStream lzma = new LzmaStream(GetProperties(), false, outStream))
            {
                IEnumerator it = Pump.Copy(inStream, lzma, inSize, nMaxTick, total =>
                {
                    if (progress != null)
                        progress.SetProgress(total, outStream.CanSeek ? outStream.Position - outStart : -1);
                });
                while (it.MoveNext())
                    yield return it.Current;
            }
        }

        private LzmaEncoderProperties GetProperties()
        {
            return new LzmaEncoderProperties(m_bEndMarker, m_nDictionarySize, m_nNumFastBytes);
        }
    }

    /// <summary>
    /// Decodes raw LZMA data after SetDecoderProperties has been given its 5-byte header. As in the
    /// SDK, the output length is what ends the data; inSize is not needed.
    /// </summary>
    public class Decoder : ICoder, ISetDecoderProperties
    {
        private byte[] m_properties = null;

        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
                throw new ArgumentException("LZMA properties need 5 bytes");
            m_properties = (byte[])properties.Clone();
        }

        public void Code(Stream inStream, Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress)
        {
            IEnumerator it = AsynCode(inStream, outStream, inSize, outSize, progress, int.MaxValue);
            while (it.MoveNext())
            {
            }
        }

        /// <summary>
        /// Decodes until outSize bytes are written (-1: until the end marker), yielding a
        /// WaitForOneFrame whenever nMaxTick milliseconds have passed in the current frame.
        /// </summary>
        public IEnumerator AsynCode(Stream inStream, Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress, int nMaxTick)
        {
            long inStart = inStream.CanSeek ? inStream.Position : 0;
            LzmaStream lzma = new LzmaStream(m_properties, inStream, -1, outSize);
            IEnumerator it = Pump.Copy(lzma, outStream, outSize, nMaxTick, total =>
            {
                if (progress != null)
                    progress.SetProgress(inStream.CanSeek ? inStream.Position - inStart : -1, total);
            });
            while (it.MoveNext())
                yield return it.Current;
        }
    }

    /// <summary>
    /// The chunked copy both coders run: size bytes (-1: to the end of from) in 64 KB chunks,
    /// telling progress the bytes copied so far after each, and yielding a WaitForOneFrame
    /// whenever nMaxTick milliseconds have passed in the current frame.
    /// </summary>
    internal static class Pump
    {
        private const int CHUNK_SIZE = 64 * 1024;

        public static IEnumerator Copy(Stream from, Stream to, long size, int nMaxTick, Action<long> progress)
        {
            long total = 0;
            byte[] buffer = new byte[CHUNK_SIZE];
            int frameStart = Api.GetTickCount();
            while (size < 0 || total < size)
            {
                int want = size < 0 ? buffer.Length : (int)Math.Min(buffer.Length, size - total);
                int read = from.Read(buffer, 0, want);
                if (read <= 0)
                    break;
                to.Write(buffer, 0, read);
                total += read;
                progress(total);
                if (Api.GetTickCount() - frameStart >= nMaxTick)
                {
                    yield return new WaitForOneFrame();
                    frameStart = Api.GetTickCount();
                }
            }
        }
    }
}
