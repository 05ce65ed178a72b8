// Stand-in for the miniLZO library (LZO1X-1 compressor, LZO1X decompressor) that LZOPacker
// calls; no registry serves it in managed form. Own code, writing and reading the LZO1X stream
// format: literal runs, M1-M4 matches and the 0x11 0x00 0x00 end marker.
using System;

namespace calrivio
{
    public static class MiniLZO
    {
        private const int M2_MAX_LEN = 8;
        private const int M3_MAX_LEN = 33;
        private const int M4_MAX_LEN = 9;
        private const int M2_MAX_OFFSET = 0x0800;
        private const int M3_MAX_OFFSET = 0x4000;
        private const byte M3_MARKER = 32;
        private const byte M4_MARKER = 16;
        private const int D_BITS = 14;
        private const int BLOCK_SIZE = 49152;

        /// <summary>
        /// Compresses src with LZO1X-1; dst gets exactly the compressed bytes.
        /// </summary>
        public static void Compress(byte[] src, out byte[] dst)
        {
            int inLen = src.Length;
            byte[] outBuf = new byte[inLen + inLen / 16 + 64 + 3];
            int op = 0;
            int ip = 0;
            int l = inLen;
            int t = 0;
            int[] dict = new int[1 << D_BITS];

            while (l > 20)
            {
                int ll = Math.Min(l, BLOCK_SIZE);
                Array.Clear(dict, 0, dict.Length);
                t = CompressCore(src, ip, ll, outBuf, ref op, t, dict);
                ip += ll;
                l -= ll;
            }
            t += l;

            if (t > 0)
            {
                int ii = inLen - t;
                if (op == 0 && t <= 238)
                    outBuf[op++] = (byte)(17 + t);
                else if (t <= 3)
                    outBuf[op - 2] |= (byte)t;
                else
                    op = LiteralHeader(outBuf, op, t);
                Array.Copy(src, ii, outBuf, op, t);
                op += t;
            }

            outBuf[op++] = M4_MARKER | 1;
            outBuf[op++] = 0;
            outBuf[op++] = 0;

            dst = new byte[op];
            Array.Copy(outBuf, dst, op);
        }

        /// <summary>
        /// Decompresses len bytes of src from off into dst; dstLen gets the decompressed size.
        /// </summary>
        public static void Decompress(byte[] src, int off, int len, byte[] dst, ref uint dstLen)
        {
            int ip = off;
            int ipEnd = off + len;
            int op = 0;
            int t;
            int mPos;
            int state;

            t = src[ip];
            if (t > 17)
            {
                ip++;
                t -= 17;
                if (t < 4)
                {
                    state = 2;
                }
                else
                {
                    Array.Copy(src, ip, dst, op, t);
                    op += t;
                    ip += t;
                    state = 1;
                }
            }
            else
            {
                state = 0;
            }

            while (true)
            {
                if (state == 0)
                {
                    t = src[ip++];
                    if (t < 16)
                    {
                        // literal run
                        if (t == 0)
                            t = RunLength(src, ref ip, 15);
                        t += 3;
                        Array.Copy(src, ip, dst, op, t);
                        op += t;
                        ip += t;
                        state = 1;
                    }
                    else
                    {
                        state = 3;
                    }
                }
                if (state == 1)
                {
                    // first instruction after a literal run of four or more bytes
                    t = src[ip++];
                    if (t < 16)
                    {
                        mPos = op - (1 + M2_MAX_OFFSET) - (t >> 2) - (src[ip++] << 2);
                        dst[op++] = dst[mPos++];
                        dst[op++] = dst[mPos++];
                        dst[op++] = dst[mPos];
                        t = src[ip - 2] & 3;
                        if (t == 0)
                        {
                            state = 0;
                            continue;
                        }
                        state = 2;
                    }
                    else
                    {
                        state = 3;
                    }
                }
                if (state == 2)
                {
                    // one to three literals after a match
                    Array.Copy(src, ip, dst, op, t);
                    op += t;
                    ip += t;
                    t = src[ip++];
                    state = 3;
                }

                // a match, its tag in t
                if (t >= 64)
                {
                    mPos = op - 1 - ((t >> 2) & 7) - (src[ip++] << 3);
                    t = (t >> 5) - 1;
                }
                else if (t >= 32)
                {
                    t &= 31;
                    if (t == 0)
                        t = RunLength(src, ref ip, 31);
                    mPos = op - 1 - ((src[ip] >> 2) + (src[ip + 1] << 6));
                    ip += 2;
                }
                else if (t >= 16)
                {
                    mPos = op - ((t & 8) << 11);
                    t &= 7;
                    if (t == 0)
                        t = RunLength(src, ref ip, 7);
                    mPos -= (src[ip] >> 2) + (src[ip + 1] << 6);
                    ip += 2;
                    if (mPos == op)
                        break;
                    mPos -= 0x4000;
                }
                else
                {
                    mPos = op - 1 - (t >> 2) - (src[ip++] << 2);
                    t = 0;
                }

                // Both checks below throw, where the C miniLZO decompressor returns an error code
                // instead (LZO_E_LOOKBEHIND_OVERRUN from the checked variant,
                // LZO_E_INPUT_NOT_CONSUMED).
                if (mPos < 0)
                    throw new InvalidOperationException("MiniLZO: match before the start of the output");
                // t + 2 bytes, copied one by one since the match may overlap its own output
                for (int n = t + 2; n > 0; n--)
                    dst[op++] = dst[mPos++];

                t = src[ip - 2] & 3;
                state = t == 0 ? 0 : 2;
            }

            if (ip != ipEnd)
                throw new InvalidOperationException("MiniLZO: input not consumed exactly");
            dstLen = (uint)op;
        }

        /// <summary>
        /// A length written as a zero tag: each further zero byte adds 255, then the first
        /// non-zero byte and bias.
        /// </summary>
        private static int RunLength(byte[] src, ref int ip, int bias)
        {
            int t = 0;
            while (src[ip] == 0)
            {
                t += 255;
                ip++;
            }
            return t + bias + src[ip++];
        }

        private static int LiteralHeader(byte[] outBuf, int op, int t)
        {
            if (t <= 18)
            {
                outBuf[op++] = (byte)(t - 3);
            }
            else
            {
                int tt = t - 18;
                outBuf[op++] = 0;
                while (tt > 255)
                {
                    tt -= 255;
                    outBuf[op++] = 0;
                }
                outBuf[op++] = (byte)tt;
            }
            return op;
        }

        private static uint Get32(byte[] b, int p)
        {
            return (uint)(b[p] | (b[p + 1] << 8) | (b[p + 2] << 16) | (b[p + 3] << 24));
        }

        // Compresses in[start, start+inLen) after ti literals left over from the block before;
        // returns the literals left over at its end.
        private static int CompressCore(byte[] src, int start, int inLen, byte[] outBuf, ref int op, int ti, int[] dict)
        {
            int inEnd = start + inLen;
            int ipEnd = start + inLen - 20;
            int ip = start;
            int ii = start;
            int mPos;

            ip += ti < 4 ? 4 - ti : 0;
            ip += 1 + ((ip - ii) >> 5);
            while (true)
            {
                if (ip >= ipEnd)
                    break;
                uint dv = Get32(src, ip);
                int dindex = (int)((0x1824429du * dv) >> (32 - D_BITS)) & ((1 << D_BITS) - 1);
                mPos = start + dict[dindex];
                dict[dindex] = ip - start;
                if (dv != Get32(src, mPos))
                {
                    ip += 1 + ((ip - ii) >> 5);
                    continue;
                }

                ii -= ti;
                ti = 0;
                int t = ip - ii;
                if (t != 0)
                {
                    if (t <= 3)
                        outBuf[op - 2] |= (byte)t;
                    else
                        op = LiteralHeader(outBuf, op, t);
                    Array.Copy(src, ii, outBuf, op, t);
                    op += t;
                }

                int mLen = 4;
                while (ip + mLen < ipEnd && src[ip + mLen] == src[mPos + mLen])
                    mLen++;

                int mOff = ip - mPos;
                ip += mLen;
                ii = ip;
                if (mLen <= M2_MAX_LEN && mOff <= M2_MAX_OFFSET)
                {
                    mOff -= 1;
                    outBuf[op++] = (byte)(((mLen - 1) << 5) | ((mOff & 7) << 2));
                    outBuf[op++] = (byte)(mOff >> 3);
                }
                else if (mOff <= M3_MAX_OFFSET)
                {
                    mOff -= 1;
                    if (mLen <= M3_MAX_LEN)
                    {
                        outBuf[op++] = (byte)(M3_MARKER | (mLen - 2));
                    }
                    else
                    {
                        mLen -= M3_MAX_LEN;
                        outBuf[op++] = M3_MARKER;
                        while (mLen > 255)
                        {
                            mLen -= 255;
                            outBuf[op++] = 0;
                        }
                        outBuf[op++] = (byte)mLen;
                    }
                    outBuf[op++] = (byte)(mOff << 2);
                    outBuf[op++] = (byte)(mOff >> 6);
                }
                else
                {
                    mOff -= 0x4000;
                    if (mLen <= M4_MAX_LEN)
                    {
                        outBuf[op++] = (byte)(M4_MARKER | ((mOff >> 11) & 8) | (mLen - 2));
                    }
                    else
                    {
                        mLen -= M4_MAX_LEN;
                        outBuf[op++] = (byte)(M4_MARKER | ((mOff >> 11) & 8));
                        while (mLen > 255)
                        {
                            mLen -= 255;
                            outBuf[op++] = 0;
                        }
                        outBuf[op++] = (byte)mLen;
                    }
                    outBuf[op++] = (byte)(mOff << 2);
                    outBuf[op++] = (byte)(mOff >> 6);
                }
            }
            return inEnd - (ii - ti);
        }
    }
}
