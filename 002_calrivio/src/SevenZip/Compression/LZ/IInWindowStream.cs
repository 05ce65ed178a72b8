/*
 * Contract for a byte window over an input stream: bytes are read by index, match lengths are
 * measured, and a stream can be attached and released.
 */
using System;

namespace SevenZip.Compression.LZ
{
	internal interface IInWindowStream
	{
		void SetStream(System.IO.Stream inStream);
		void Init();
		void ReleaseStream();
		Byte GetIndexByte(Int32 index);
		UInt32 GetMatchLen(Int32 index, UInt32 distance, UInt32 limit);
		UInt32 GetNumAvailableBytes();
	};
}
