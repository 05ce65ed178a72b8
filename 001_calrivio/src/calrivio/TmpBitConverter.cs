/*
 * Static BitConverter-style helpers that fill one shared NumByteArray and return it. Every call
 * returns the same instance and overwrites its bytes, so a caller must read Data and Length before
 * the next call.
 */
using System;

namespace calrivio
{
    public static class TmpBitConverter
    {
        static NumByteArray m_array = new NumByteArray();

        public static NumByteArray GetBytes(Int16 value)
        {
            m_array.SetData(value);
            return m_array;
        }

        public static NumByteArray GetBytes(Int32 value)
        {
            m_array.SetData(value);
            return m_array;
        }

        public static NumByteArray GetBytes(Int64 value)
        {
            m_array.SetData(value);
            return m_array;
        }

        public static NumByteArray GetBytes(float value)
        {
            m_array.SetData(value);
            return m_array;
        }

        public static NumByteArray GetBytes(double value)
        {
            m_array.SetData(value);
            return m_array;
        }

        /// <summary>
        /// In an unchecked context the cast keeps the bit pattern, so 0xFFFF becomes -1 and yields
        /// bytes FF FF; the other unsigned overloads below work the same way.
        /// </summary>
        [CLSCompliant(false)]
        public static NumByteArray GetBytes(UInt16 value)
        {
            return GetBytes((Int16)value);
        }

        [CLSCompliant(false)]
        public static NumByteArray GetBytes(UInt32 value)
        {
            return GetBytes((Int32)value);
        }

        [CLSCompliant(false)]
        public static NumByteArray GetBytes(UInt64 value)
        {
            return GetBytes((Int64)value);
        }
    }
}
