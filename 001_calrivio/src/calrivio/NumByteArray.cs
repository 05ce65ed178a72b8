/*
 * Reusable holder for the bytes of one numeric value. Each SetData overload writes the value into
 * a fixed 10-byte array and records how many bytes are valid. Integer overloads write the least
 * significant byte first by shifting, so the result does not depend on machine byte order. The
 * float and double overloads copy the value's memory as it lies, so they follow the machine's byte
 * order.
 */
using System;

namespace calrivio
{
    public class NumByteArray
    {
        /// <summary>
        /// Ten bytes covers the widest value, which is 8 bytes; bytes past Length keep whatever an
        /// earlier call left.
        /// </summary>
        private byte[] m_r = new byte[10];
        private int m_l = 0;
        /// <summary>
        /// 返回当前数值的字节长度
        /// </summary>
        public int Length
        {
            get
            {
                return m_l;
            }
        }
        /// <summary>
        /// 返回存储当前数值数据的字节数组
        /// </summary>
        public byte[] Data
        {
            // Returns the internal array itself, not a copy; only the first Length bytes are
            // valid.
            get
            {
                return m_r;
            }
        }

        public void SetData(Int16 value)
        {
            m_l = 2;
            for (int i = 0; i < m_l; i++)
            {
                // For example, 0x1234 gives 0x34 and then 0x12.
                m_r[i] = (byte)(value>>(i*8));
            }
        }

        public void SetData(Int32 value)
        {
            m_l = 4;
            for (int i = 0; i < m_l; i++)
            {
                m_r[i] = (byte)(value >> (i * 8));
            }
        }

        public void SetData(Int64 value)
        {
            m_l = 8;
            for (int i = 0; i < m_l; i++)
            {
                m_r[i] = (byte)(value >> (i * 8));
            }
        }

        public unsafe void SetData(float value)
        {
            m_l = 4;
            // Requires compiling with unsafe code enabled; reads the float's four bytes in place.
            byte* bValue = (byte*)&value;
            for (int i = 0; i < m_l; i++)
            {
                m_r[i] = bValue[i];
            }
        }

        public unsafe void SetData(double value)
        {
            m_l = 8;
            byte* bValue = (byte*)&value;
            for (int i = 0; i < m_l; i++)
            {
                m_r[i] = bValue[i];
            }
        }
    }
}
