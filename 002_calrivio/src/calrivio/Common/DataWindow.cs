/*
 * Describes a download's progress with CDownloadInfo and handles byte spans with range. A range is
 * the half-open interval [pos, pos+length), and a length equal to nlength makes it run to the end.
 * Callers can order ranges, test membership, containment and overlap, and compare them by value.
 * The + operator takes the covered part of a second range out of the first and changes that first
 * range in place.
 */
using System;

namespace calrivio.Common
{
    /// <summary>
    /// Holds values only and has no logic, so nothing keeps nCompleteBytes below nTotalBytes or
    /// nActiveSource below nTotalSource.
    /// </summary>
    public class CDownloadInfo
    {
        public byte[]               TaskHash;           // 下载对象Hash值，根据HashVerify.nMode，用来表述下载对象的信息；
	    public ulong                nTotalBytes;         // 下载总字节
        public ulong                nCompleteBytes;       // 完成下载的字节
        public int                  nTotalSource;        // 所有可下载来源
        public int                  nActiveSource;       // 当前正在下载数据的所有可下载来源
        public DownloadTaskState    nState;              // 当前任务的状态
        public string                szErrorMsg;         // 错误信息
        public uint                 nP2SBytes;           // P2Source byte
	    public uint                 nP2PBytes;	     // P2P peer byte
    }

    public class range
    {
        /// <summary>
        /// end() and is_full_range compare against this field, so assigning a new value to it
        /// changes which ranges count as open-ended.
        /// </summary>
        public static ulong nlength = 0xffffffffffffffff;

        private static range full_range()
        {
            return new range(0, nlength);
        }
        private static range zero_range()
        {
            return new range(0, 0);
        }

        private ulong _pos = 0;
        private ulong _length = 0;

        /// <summary>
        /// With no arguments this builds the open-ended range that starts at 0.
        /// </summary>
        public range(ulong pos = 0, ulong length = 0xffffffffffffffff)
        {
            _pos = pos;
            _length = length;
        }

        public ulong pos()
        {
            return _pos;
        }

        public void set_pos(ulong pos)
        {
            _pos = pos;
        }

        public ulong length()
        {
            return _length;

        }

        public void set_length(ulong length)
        {
            _length = length;
        }


        public void set(ulong pos, ulong length)
        {
            _pos = pos;
            _length = length;
        }

        private void dec_pos(ulong offset)
        {
            _pos -= offset;
            _length += offset;
        }

        private void inc_pos(ulong offset)
        {
            _pos += offset;
            _length -= offset;
        }

        /// <summary>
        /// With the sentinel length, end() returns the sentinel and ignores pos; otherwise pos 10
        /// and length 5 give 15.
        /// </summary>
        public ulong end()
        {
            if (_length == nlength)
                return _length;

            return _pos + _length;
        }

        /// <summary>
        /// The interval is half-open: for [10,15), 14 is inside and 15 is not.
        /// </summary>
        public bool is_in(ulong pos)
        {

            return (pos >= _pos && pos < end());

        }
        /// <summary>
        /// An open-ended r ends at the sentinel, so only another open-ended range can contain it.
        /// </summary>
        public bool is_contain(range r)
        {

            return (r.pos() >= _pos && (r.end() <= end()));

        }

        public bool is_full_range()
        {
            return (_pos == 0 && _length == nlength);
        }


        /// <summary>
        /// Orders ranges by pos and then by length, so [5,3) &lt; [5,4) &lt; [6,1); any null
        /// operand gives false.
        /// </summary>
        public static bool operator <(range r1, range r2)
        {
            if (object.ReferenceEquals(r1, null) || object.ReferenceEquals(r2, null))
            {
                return false;
            }
            else if (r1.pos() < r2.pos())
            {
                return true;
            }
            else if (r1.pos() == r2.pos())
            {
                if (r1.length() < r2.length())
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        public static bool operator >(range r1, range r2)
        {
            if (object.ReferenceEquals(r1, null) || object.ReferenceEquals(r2, null))
            {
                return false;
            }

            return r2 < r1;
        }

        /// <summary>
        /// Removes from r1 the part that r2 covers, writes the result into r1 and returns that same
        /// object; both ranges are read through end(), so an open-ended r2 removes everything from
        /// its pos onward.
        /// </summary>
        public static range operator +(range r1, range r2)
        {
            if (object.ReferenceEquals(r1, null) || object.ReferenceEquals(r2, null))
            {
                return null;
            }

            if (r2._pos >= r1.pos())//r2在r1的右边
            {
                // r2 reaches at least to r1's end; for r1 [0,10) and r2 [5,20) this leaves [0,5),
                // and a disjoint r2 at [15,20) leaves r1 as it was.
                if (r1.end() <= r2.end())
                {
                    // What is left is the part of r1 before r2, if any.
                    r1.set_length(Math.Min(r1.end(), r2.pos()) - r1.pos());
                }
                else
                {
                    // r2 ends inside r1, and only the tail after r2 is kept: r1 [0,20) with r2
                    // [5,10) becomes [10,20).
                    r1.set_length(r1.end() - r2.end());
                    r1.set_pos(r2.end());
                }
            }
            else
            { //r2在r1的左边
                // r2 starts before r1; r1 [10,20) with r2 [5,15) becomes [15,20), and r2 [0,5)
                // leaves r1 as it was.
                if (r1.end() > r2.pos())
                {
                    if (r1.end() > r2.end())
                    {
                        // What is left is the part of r1 after r2.
                        ulong tail = Math.Max(r2.end(), r1.pos());
                        r1.set_length(r1.end() - tail);
                        r1.set_pos(tail);
                    }
                    else
                    {
                        // r2 covers r1 completely, so r1 keeps its pos and its length becomes
                        // zero.
                        r1.set_length(0);
                    }
                }
            }

            return r1;
        }

        public static range operator -(range r1, range r2)
        {
            if (object.ReferenceEquals(r1, null) || object.ReferenceEquals(r2, null))
            {
                return null;
            }

            return null;

        }

        public static range intersection(range r1, range r2)
        {

            return null;
        }


        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else
            {
                range r = (range)obj;
                return (_pos == r.pos() && _length == r.length());

            }
        }

        /// <summary>
        /// Two nulls are equal; otherwise this calls Equals on r1.
        /// </summary>
        public static bool operator== (range r1, range r2)
        {
            if (object.ReferenceEquals(r1, null))
                return object.ReferenceEquals(r2, null);
            return r1.Equals(r2);

        }

        public static bool operator!= (range r1, range r2)
        {
            return !(r1 == r2);

        }

        /// <summary>
        /// Tests for a non-empty overlap under half-open ends, so [0,5) and [5,8) count as not
        /// relevant.
        /// </summary>
        public bool is_relevant(range r)
        {
            if (object.ReferenceEquals(r, null))
            {
                return false;
            }

            if (r.end() <= _pos || end() <= r.pos())
                return false;
            
            return true;
        }

        /// <summary>
        /// The output shows pos, length and end, for example "[10,5,15) ", and ends with a space.
        /// </summary>
        public string to_string()
        {
            string str = String.Format("[{0},{1},{2}) ", _pos, _length, end());

            return str;

        }
    
    }

}
