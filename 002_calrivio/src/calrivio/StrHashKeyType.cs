/*
 * A three-part key of UInt32 values; default struct equality compares all three.
 */
using System;

namespace calrivio
{
    namespace FileSystem
    {
        public struct StrHashKeyType
        {
            public UInt32 name;
            public UInt32 name1;
            public UInt32 name2;
        };
    }
}
