// Stand-in for BinaryPatchUtility, the bsdiff/bspatch port that BsManager calls, which no package
// registry serves. Own code of the bsdiff method: Create finds long matches of the new data in the
// old through a suffix array and writes a "BSDIFF40" patch (a 32-byte header, then the control,
// difference and extra blocks, each compressed with SharpZipLib's BZip2); Apply and AsynApply
// rebuild the new data from the old one and such a patch.
using System;
using System.Collections;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;

namespace calrivio.FileSystem
{
    public class BinaryPatchUtility
    {
        private const long HEADER_SIZE = 32;
        private const string SIGNATURE = "BSDIFF40";
        private const int APPLY_STEP_MS = 20;

        /// <summary>
        /// What went wrong in the last Apply or AsynApply; empty when it succeeded.
        /// </summary>
        public static string m_szMessage = "";

        /// <summary>
        /// Writes a patch that turns oldData into newData to output.
        /// </summary>
        public static void Create(byte[] oldData, byte[] newData, Stream output)
        {
            int[] I = SuffixArray(oldData);
            MemoryStream ctrl = new MemoryStream();
            MemoryStream diff = new MemoryStream();
            MemoryStream extra = new MemoryStream();
            byte[] number = new byte[8];

            int oldSize = oldData.Length, newSize = newData.Length;
            int scan = 0, pos = 0, len = 0, lastScan = 0, lastPos = 0, lastOffset = 0;
            while (scan < newSize)
            {
                int oldScore = 0;
                int scsc = scan += len;
                for (; scan < newSize; scan++)
                {
                    len = Search(I, oldData, newData, scan, 0, oldSize, out pos);
                    for (; scsc < scan + len; scsc++)
                    {
                        if (scsc + lastOffset < oldSize && oldData[scsc + lastOffset] == newData[scsc])
                            oldScore++;
                    }
                    if ((len == oldScore && len != 0) || len > oldScore + 8)
                        break;
                    if (scan + lastOffset < oldSize && oldData[scan + lastOffset] == newData[scan])
                        oldScore--;
                }

                if (len == oldScore && scan != newSize)
                    continue;

                // extend the last match forward and the new one backward, then split any overlap
                int s = 0, sf = 0, lenf = 0;
                for (int i = 0; lastScan + i < scan && lastPos + i < oldSize; )
                {
                    if (oldData[lastPos + i] == newData[lastScan + i])
                        s++;
                    i++;
                    if (s * 2 - i > sf * 2 - lenf)
                    {
                        sf = s;
                        lenf = i;
                    }
                }

                int lenb = 0;
                if (scan < newSize)
                {
                    s = 0;
                    int sb = 0;
                    for (int i = 1; scan >= lastScan + i && pos >= i; i++)
                    {
                        if (oldData[pos - i] == newData[scan - i])
                            s++;
                        if (s * 2 - i > sb * 2 - lenb)
                        {
                            sb = s;
                            lenb = i;
                        }
                    }
                }

                if (lastScan + lenf > scan - lenb)
                {
                    int overlap = (lastScan + lenf) - (scan - lenb);
                    s = 0;
                    int ss = 0, lens = 0;
                    for (int i = 0; i < overlap; i++)
                    {
                        if (newData[lastScan + lenf - overlap + i] == oldData[lastPos + lenf - overlap + i])
                            s++;
                        if (newData[scan - lenb + i] == oldData[pos - lenb + i])
                            s--;
                        if (s > ss)
                        {
                            ss = s;
                            lens = i + 1;
                        }
                    }
                    lenf += lens - overlap;
                    lenb -= lens;
                }

                for (int i = 0; i < lenf; i++)
                    diff.WriteByte((byte)(newData[lastScan + i] - oldData[lastPos + i]));
                int extraLen = (scan - lenb) - (lastScan + lenf);
                extra.Write(newData, lastScan + lenf, extraLen);

                WriteInt64(ctrl, number, lenf);
                WriteInt64(ctrl, number, extraLen);
                WriteInt64(ctrl, number, (pos - lenb) - (lastPos + lenf));

                lastScan = scan - lenb;
                lastPos = pos - lenb;
                lastOffset = pos - scan;
            }

            byte[] ctrlBlock = BZip2Block(ctrl);
            byte[] diffBlock = BZip2Block(diff);
            byte[] extraBlock = BZip2Block(extra);

            byte[] signature = System.Text.Encoding.ASCII.GetBytes(SIGNATURE);
            output.Write(signature, 0, signature.Length);
            WriteInt64(output, number, ctrlBlock.Length);
            WriteInt64(output, number, diffBlock.Length);
            WriteInt64(output, number, newSize);
            output.Write(ctrlBlock, 0, ctrlBlock.Length);
            output.Write(diffBlock, 0, diffBlock.Length);
            output.Write(extraBlock, 0, extraBlock.Length);
        }

        /// <summary>
        /// Writes to output the data that the patch opened by openPatchStream makes of input;
        /// m_szMessage tells why when the patch does not fit.
        /// </summary>
        public static void Apply(Stream input, Func<Stream> openPatchStream, Stream output)
        {
            IEnumerator it = AsynApply(input, openPatchStream, output, int.MaxValue);
            while (it.MoveNext())
            {
            }
        }

        /// <summary>
        /// Apply as a coroutine, yielding a WaitForOneFrame after each slice of work.
        /// </summary>
        public static IEnumerator AsynApply(Stream input, Func<Stream> openPatchStream, Stream output)
        {
            return AsynApply(input, openPatchStream, output, APPLY_STEP_MS);
        }

        private static IEnumerator AsynApply(Stream input, Func<Stream> openPatchStream, Stream output, int nMaxTick)
        {
            m_szMessage = "";
            byte[] number = new byte[8];
            long ctrlLen, diffLen, newSize;
            using (Stream header = openPatchStream())
            {
                byte[] head = new byte[HEADER_SIZE];
                if (ReadFully(header, head, 0, head.Length) != head.Length ||
                    System.Text.Encoding.ASCII.GetString(head, 0, 8) != SIGNATURE)
                {
                    m_szMessage = "patch header is not BSDIFF40";
                    yield break;
                }
                ctrlLen = ReadInt64(head, 8);
                diffLen = ReadInt64(head, 16);
                newSize = ReadInt64(head, 24);
                if (ctrlLen < 0 || diffLen < 0 || newSize < 0)
                {
                    m_szMessage = "patch header is corrupt";
                    yield break;
                }
            }

            using (Stream ctrlPatch = openPatchStream())
            using (Stream diffPatch = openPatchStream())
            using (Stream extraPatch = openPatchStream())
            {
                ctrlPatch.Seek(HEADER_SIZE, SeekOrigin.Begin);
                diffPatch.Seek(HEADER_SIZE + ctrlLen, SeekOrigin.Begin);
                extraPatch.Seek(HEADER_SIZE + ctrlLen + diffLen, SeekOrigin.Begin);
                using (BZip2InputStream ctrl = new BZip2InputStream(ctrlPatch))
                using (BZip2InputStream diff = new BZip2InputStream(diffPatch))
                using (BZip2InputStream extra = new BZip2InputStream(extraPatch))
                {
                    ctrl.IsStreamOwner = false;
                    diff.IsStreamOwner = false;
                    extra.IsStreamOwner = false;

                    byte[] newData = new byte[64 * 1024];
                    byte[] oldData = new byte[64 * 1024];
                    long newPos = 0, oldPos = 0;
                    int frameStart = Api.GetTickCount();
                    while (newPos < newSize)
                    {
                        long[] control = new long[3];
                        for (int i = 0; i < 3; i++)
                        {
                            if (ReadFully(ctrl, number, 0, 8) != 8)
                            {
                                m_szMessage = "patch control block is short";
                                yield break;
                            }
                            control[i] = ReadInt64(number, 0);
                        }
                        if (control[0] < 0 || control[1] < 0 || newPos + control[0] + control[1] > newSize)
                        {
                            m_szMessage = "patch control block is corrupt";
                            yield break;
                        }

                        // add the difference block to the old data
                        for (long left = control[0]; left > 0; )
                        {
                            int count = (int)Math.Min(left, newData.Length);
                            if (ReadFully(diff, newData, 0, count) != count)
                            {
                                m_szMessage = "patch difference block is short";
                                yield break;
                            }
                            Array.Clear(oldData, 0, count);
                            if (oldPos >= 0 && oldPos < input.Length)
                            {
                                input.Seek(oldPos, SeekOrigin.Begin);
                                ReadFully(input, oldData, 0, (int)Math.Min(count, input.Length - oldPos));
                            }
                            for (int i = 0; i < count; i++)
                                newData[i] += oldData[i];
                            output.Write(newData, 0, count);
                            newPos += count;
                            oldPos += count;
                            left -= count;
                        }

                        // copy the extra block
                        for (long left = control[1]; left > 0; )
                        {
                            int count = (int)Math.Min(left, newData.Length);
                            if (ReadFully(extra, newData, 0, count) != count)
                            {
                                m_szMessage = "patch extra block is short";
                                yield break;
                            }
                            output.Write(newData, 0, count);
                            newPos += count;
                            left -= count;
                        }

                        oldPos += control[2];
                        if (Api.GetTickCount() - frameStart >= nMaxTick)
                        {
                            yield return new WaitForOneFrame();
                            frameStart = Api.GetTickCount();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Suffix array of data with the empty suffix first: entry i is the start of the i-th
        /// suffix in byte order (prefix doubling with counting sorts).
        /// </summary>
        private static int[] SuffixArray(byte[] data)
        {
            int n = data.Length + 1;
            int[] sa = new int[n];
            int[] rank = new int[n];
            int[] tmp = new int[n];
            int[] key2 = new int[n];
            for (int i = 0; i < n; i++)
                rank[i] = i < data.Length ? data[i] + 1 : 0;
            int classes = 257;
            for (int k = 1; ; k <<= 1)
            {
                for (int i = 0; i < n; i++)
                    key2[i] = i + k < n ? rank[i + k] + 1 : 0;
                // sort by the second key, then stably by the first
                int[] count = new int[Math.Max(classes, n) + 2];
                for (int i = 0; i < n; i++)
                    count[key2[i]]++;
                for (int i = 1; i < count.Length; i++)
                    count[i] += count[i - 1];
                for (int i = n - 1; i >= 0; i--)
                    tmp[--count[key2[i]]] = i;
                Array.Clear(count, 0, count.Length);
                for (int i = 0; i < n; i++)
                    count[rank[i]]++;
                for (int i = 1; i < count.Length; i++)
                    count[i] += count[i - 1];
                for (int i = n - 1; i >= 0; i--)
                    sa[--count[rank[tmp[i]]]] = tmp[i];

                tmp[sa[0]] = 0;
                classes = 1;
                for (int i = 1; i < n; i++)
                {
                    if (rank[sa[i]] != rank[sa[i - 1]] || key2[sa[i]] != key2[sa[i - 1]])
                        classes++;
                    tmp[sa[i]] = classes - 1;
                }
                int[] swap = rank;
                rank = tmp;
                tmp = swap;
                if (classes == n)
                    break;
            }
            return sa;
        }

        /// <summary>
        /// Longest match of newData from newStart among the old suffixes I[start..end]; pos is
        /// where it starts in oldData.
        /// </summary>
        private static int Search(int[] I, byte[] oldData, byte[] newData, int newStart, int start, int end, out int pos)
        {
            while (end - start >= 2)
            {
                int mid = start + (end - start) / 2;
                if (Compare(oldData, I[mid], newData, newStart) < 0)
                    start = mid;
                else
                    end = mid;
            }
            int x = MatchLength(oldData, I[start], newData, newStart);
            int y = MatchLength(oldData, I[end], newData, newStart);
            if (x > y)
            {
                pos = I[start];
                return x;
            }
            pos = I[end];
            return y;
        }

        private static int Compare(byte[] oldData, int oldStart, byte[] newData, int newStart)
        {
            int length = Math.Min(oldData.Length - oldStart, newData.Length - newStart);
            for (int i = 0; i < length; i++)
            {
                if (oldData[oldStart + i] != newData[newStart + i])
                    return oldData[oldStart + i] < newData[newStart + i] ? -1 : 1;
            }
            return 0;
        }

        private static int MatchLength(byte[] oldData, int oldStart, byte[] newData, int newStart)
        {
            int i = 0;
            while (oldStart + i < oldData.Length && newStart + i < newData.Length && oldData[oldStart + i] == newData[newStart + i])
                i++;
            return i;
        }

        private static byte[] BZip2Block(MemoryStream data)
        {
            data.Seek(0, SeekOrigin.Begin);
            MemoryStream packed = new MemoryStream();
            BZip2.Compress(data, packed, false, 9);
            return packed.ToArray();
        }

        /// <summary>
        /// Sign and magnitude, little-endian, as the patch format stores its numbers.
        /// </summary>
        private static void WriteInt64(Stream stream, byte[] buffer, long value)
        {
            ulong magnitude = (ulong)(value < 0 ? -value : value);
            for (int i = 0; i < 8; i++)
                buffer[i] = (byte)(magnitude >> (8 * i));
            if (value < 0)
                buffer[7] |= 0x80;
            stream.Write(buffer, 0, 8);
        }

        private static long ReadInt64(byte[] buffer, int offset)
        {
            long value = buffer[offset + 7] & 0x7F;
            for (int i = 6; i >= 0; i--)
                value = (value << 8) | buffer[offset + i];
            return (buffer[offset + 7] & 0x80) != 0 ? -value : value;
        }

        private static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int read = stream.Read(buffer, offset + total, count - total);
                if (read <= 0)
                    break;
                total += read;
            }
            return total;
        }
    }
}
