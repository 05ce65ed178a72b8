/*
 * Declares the contracts an LZMA coder is driven through: property IDs for configuring a coder, a
 * progress sink that receives input and output byte counts, a coder that moves data from one
 * stream to another either in one call or stepwise through an enumerator, and setters for a list
 * of coder properties or for raw decoder property bytes.
 */
using System;
using System.Collections;
using System.IO;

namespace SevenZip
{
    public enum CoderPropID
    {
        DefaultProp = 0,
        DictionarySize = 1,
        UsedMemorySize = 2,
        Order = 3,
        BlockSize = 4,
        PosStateBits = 5,
        LitContextBits = 6,
        LitPosBits = 7,
        NumFastBytes = 8,
        MatchFinder = 9,
        MatchFinderCycles = 10,
        NumPasses = 11,
        Algorithm = 12,
        NumThreads = 13,
        EndMarker = 14
    };
	
	public interface ICodeProgress
	{
		void SetProgress(Int64 inSize, Int64 outSize);
	};

    public interface ICoder
    {
        void Code(System.IO.Stream inStream, System.IO.Stream outStream, Int64 inSize, Int64 outSize, ICodeProgress progress);
        IEnumerator AsynCode(System.IO.Stream inStream, System.IO.Stream outStream,
                                  Int64 inSize, Int64 outSize, SevenZip.ICodeProgress progress, int nMaxTick);
    }

    public interface ISetCoderProperties
    {
        void SetCoderProperties(CoderPropID[] propIDs, object[] properties);
    };

    /// <summary>
    /// 对lzma解码进行属性设置
    /// </summary>
	public interface ISetDecoderProperties
	{
		void SetDecoderProperties(byte[] properties);
	}
}
