/*
 * Decode and decompress request records whose fields follow the parameters of
 * IDecodeMnanger.AddDecode and AddDecompress. The decompress record keeps no compressed length.
 * Since these are structs, a copy shares the same byte array and sink.
 */
using System;

namespace calrivio
{
    namespace FileSystem
    {
        struct DECODE_REQ
        {
            public String name;
            public Common.IMicroClientSink sink;
            public uint userdata_1;
            public uint userdata_2;
            public byte[] pContent;

            public bool bSave;
            public bool bDecode;
        }

        struct DECOMPRESS_REQ
        {
            public Common.IAsyncStreamSink  sink;
            public int          userdata;
            public UInt32       flag;
            public byte[]       pContent;
            public UInt32       fLen;
            public UInt32       seek;
        }

    }
}
